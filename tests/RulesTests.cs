using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void GameDataBytesReadBackAndForeignTypesAreRefused()
    {
        GameData data = new GameData { Currency = 42, nextSpinDate = new System.DateTime(2026, 1, 2) };
        data.levelsScoreDict.Add(3, 700);
        data.skinsAvialibleList.Add(2);
        GameData back = GameData.FromBytes(GameData.ToBytes(data));
        Assert.Equal(42, back.Currency);
        Assert.Equal(700, back.levelsScoreDict[3]);
        Assert.Equal(new List<int> { 2 }, back.skinsAvialibleList);
        Assert.Equal(data.nextSpinDate, back.nextSpinDate);

        MemoryStream ms = new MemoryStream();
#pragma warning disable SYSLIB0011
        new BinaryFormatter().Serialize(ms, new System.Uri("http://localhost/"));
#pragma warning restore SYSLIB0011
        Assert.Throws<SerializationException>(() => GameData.FromBytes(ms.ToArray()));
    }

    [Fact]
    public void ComparerOrdersLeftToRightThenBottomToTop()
    {
        List<Vector2> list = new List<Vector2> { new Vector2(2, 2), new Vector2(1, 2), new Vector2(3, 1), new Vector2(1, 1) };
        list.Sort(new Vector2ComparerLRBT());
        Assert.Equal(new List<Vector2> { new Vector2(1, 1), new Vector2(3, 1), new Vector2(1, 2), new Vector2(2, 2) }, list);
        Assert.Equal(0, new Vector2ComparerLRBT().Compare(new Vector2(1, 1), new Vector2(1, 1)));
    }

    [Fact]
    public void SpeedSetsMoveTimeAndTimeSplitsIntoMinutes()
    {
        Game.Boot();
        GameManager.instance.SetSpeed(4);
        Assert.Equal(0.32f, GameManager.instance.MOVE_TIME, 5);
        GameManager.instance.SetSpeed(5);
        Assert.Equal(0.16f, GameManager.instance.MOVE_TIME, 5);
        Assert.Equal(5, PlayerData.instance.GMSpeed);
        int minutes, seconds;
        GameManager.instance.CalculateTime(125, out minutes, out seconds);
        Assert.Equal((2, 5), (minutes, seconds));
    }

    [Fact]
    public void AverageSecondsGrowWithTheField()
    {
        LevelCoords level = ScriptableObject.CreateInstance<LevelCoords>();
        level.START_FROM_VECTOR = new Vector2(1, 1);
        level.END_AT_VECTOR = new Vector2(8, 6);
        level.CountAverageSeconds();
        Assert.Equal(96, level.averageSecondsToComplete);
    }
}
