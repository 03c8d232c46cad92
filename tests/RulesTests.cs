/*
 * Checks that GameData converts to bytes and back with its counts, collections and dates intact.
 * FromBytes must throw SerializationException when the bytes hold another serialized type. It also
 * checks the order produced by Vector2ComparerLRBT.
 */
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
        // Sorting orders by y first, then by x within a row: (1,1), (3,1), (1,2), (2,2).
        List<Vector2> list = new List<Vector2> { new Vector2(2, 2), new Vector2(1, 2), new Vector2(3, 1), new Vector2(1, 1) };
        list.Sort(new Vector2ComparerLRBT());
        Assert.Equal(new List<Vector2> { new Vector2(1, 1), new Vector2(3, 1), new Vector2(1, 2), new Vector2(2, 2) }, list);
        Assert.Equal(0, new Vector2ComparerLRBT().Compare(new Vector2(1, 1), new Vector2(1, 1)));
    }
}
