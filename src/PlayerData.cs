/*
 * Keeps the player's progress, settings, buffs and unlocks in one persistent singleton, and stores
 * them as a binary GameData file on the device and, optionally, as a Play Games saved game named
 * "MyamlyaSave". At startup Start calls LoadFromDevice, which first writes defaults if no file
 * exists. The loaded values go through SetValuesFromGameData, and LaunchOthers then pushes them
 * into GameManager, SoundManager and the menu, starting Play Games sign-in when useGoogleCloud is
 * set. Saving builds a GameData snapshot with FulfilledGameData. Every cloud read or write is
 * skipped unless userSignedIn is true, and only a successful sign-in callback sets it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System.Linq;
using System;
using UnityEngine;

public class PlayerData : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so this always points at the
    /// surviving object.
    /// </summary>
    public static PlayerData instance;
    public const int RESSURECTION_PRICE = 5;
    public const int TP_PRICE = 15;
    public const int CELL_REMOVE_PRICE = 10;
    /// <summary>
    /// Start opens the Play Games panel when this is still true after loading. SetStartingValues
    /// sets it true, and loads copy it from the saved data.
    /// </summary>
    public bool firstLaunch = true;
    /// <summary>
    /// Gates SaveGame, LoadGame, ReadSaveGame and WriteSaveGame. Only CallbackSignInUser sets it
    /// true, and SignOutUser clears it.
    /// </summary>
    bool userSignedIn = false;
    /// <summary>
    /// Metadata of the saved game opened most recently; CommitUpdate needs it to write back to the
    /// same file.
    /// </summary>
    ISavedGameMetadata currentGame;
    public int Currency;
    public int levelSkips;
    public bool ShowAdds;
    public bool askForAds;
    public bool useGoogleCloud;
    public int GMSpeed;
    public int mobileControlType;
    public float MusicVolume;
    public float SoundVolume;
    public int language;
    public DateTime nextSpinDate;
    public int spinCost;
    public int ressurectionBuffsAmount;
    public int moveSpeedBuffsAmount;
    public int destroyCellBuffsAmount;
    public int teleportBuffsAmount;
    /// <summary>
    /// These collections are handed by reference to GameData when saving and replaced by the loaded
    /// instances when loading, so no copies are made either way.
    /// </summary>
    public List<int> levelsUnlockedList = new List<int>();
    public List<int> levelsCompletedList = new List<int>();
    public Dictionary<int, int> levelsCheatDict = new Dictionary<int, int>();
    public Dictionary<int, int> levelsTimeDict = new Dictionary<int, int>();
    public Dictionary<int, int> levelsStarsDict = new Dictionary<int, int>();
    public Dictionary<int, int> levelsScoreDict = new Dictionary<int, int>();
    public List<int> skinsAvialibleList = new List<int>();
    /// <summary>
    /// The saved-games feature must be enabled in this configuration before Activate, or the
    /// SavedGame client can't be used after sign-in.
    /// </summary>
    private void InitPlayServices()
    {
        PlayGamesClientConfiguration config = new
        PlayGamesClientConfiguration.Builder()
        .EnableSavedGames()
        .Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        if (StatusBar.instance!=null)
            StatusBar.instance.Add("Play services inited");
    }
    /// <summary>
    /// Authentication is asynchronous: the result arrives later in CallbackSignInUser, so
    /// userSignedIn is still false right after this returns.
    /// </summary>
    public void SignInUser()
    {
        if (!userSignedIn)
            PlayGamesPlatform.Instance.Authenticate(CallbackSignInUser);
    }
    public void SignOutUser()
    {
        if (StatusBar.instance != null)
            StatusBar.instance.Add("Signing user out");
        userSignedIn = false;
        PlayGamesPlatform.Instance.SignOut();
    }
    /// <summary>
    /// A failed sign-in leaves userSignedIn false, so every later cloud operation is silently
    /// skipped.
    /// </summary>
    void CallbackSignInUser(bool success)
    {
        if (success)
        {

            userSignedIn = true;
            if (StatusBar.instance != null)
                StatusBar.instance.Add("User signed in");
        }
        else
        {
            if (StatusBar.instance != null)
                StatusBar.instance.Add("User failed to log in");
        }
    }

    /// <summary>
    /// Opens or creates the named saved game, reading from cache or network. On a conflict the
    /// version with the longest play time is kept. When not signed in, the callback is never
    /// invoked, so callers get no result at all.
    /// </summary>
    void ReadSaveGame(string filename, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
    {
        //удачно или нет, загрузка данных
        if (StatusBar.instance != null)
            StatusBar.instance.Add("Reading save file");
        if (userSignedIn)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.OpenWithAutomaticConflictResolution(filename,
                DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime,
                callback);
        }
    }
    /// <summary>
    /// Each commit adds one minute to the recorded play time, for example 30 to 31. A newer commit
    /// therefore always has a longer play time than the version it replaces, which is the version
    /// UseLongestPlaytime keeps on a conflict.
    /// </summary>
    void WriteSaveGame(ISavedGameMetadata game, byte[] savedData,
        Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
    {
        if (userSignedIn)
        {
            if (StatusBar.instance != null)
                StatusBar.instance.Add("Writing save file");
            SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder()
                .WithUpdatedPlayedTime(TimeSpan.FromMinutes(game.TotalTimePlayed.TotalMinutes + 1))
                .WithUpdatedDescription("Saved at: " + DateTime.Now)
                .Build();
            //Method for Write in save
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.CommitUpdate(game, updatedMetadata, savedData, callback);
        }
    }

    /// <summary>
    /// The order is: open the cloud file, and on success keep its metadata and commit the snapshot.
    /// A failed open writes nothing and reports nothing.
    /// </summary>
    public void SaveGame()
    {
        if (userSignedIn)
        {

            Action<SavedGameRequestStatus, ISavedGameMetadata> saveCompleted =
          (status, game) =>
          {
          };
            Action<SavedGameRequestStatus, byte[]> readBinaryCallback =
            (status, data) =>
            {
			};
            // The snapshot is built before the asynchronous open. Scalar values are fixed at call
            // time, while the collections are still the live references.
            GameData data = FulfilledGameData();
            Action<SavedGameRequestStatus, ISavedGameMetadata> updateGame = (status, game) =>
            {
          //READ TO WRITE
          if (status == SavedGameRequestStatus.Success)
                {
                    currentGame = game;
                    // The binary read's callback is empty, so the read result plays no part in
                    // what gets written next.
                    PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, readBinaryCallback);
                    WriteSaveGame(currentGame, GameData.ToBytes(data), saveCompleted);
              }
            };
            ReadSaveGame("MyamlyaSave", updateGame);
        }
    }
    /// <summary>
    /// The cloud load runs open, read bytes, decode, apply, then write to the device. Applying runs
    /// LaunchOthers again, so settings are re-pushed and the music restarts.
    /// </summary>
    public void LoadGame()
    {
        if (userSignedIn)
        {
            Action<SavedGameRequestStatus, byte[]> readBinaryCallback =
        (status, data) =>
        {
            //Callback for all reading save functions reading
            if (StatusBar.instance != null)
                StatusBar.instance.Add("Decoding save file");
            // A failed read leaves every current value unchanged.
            if (status == SavedGameRequestStatus.Success)
            {
                try
                {
                    GameData gameData = GameData.FromBytes(data);
                    //Method READ SAVE VALUE FROM BINARY
                    SetValuesFromGameData(gameData);
                    // Mirrors the cloud data to the local file, so the next LoadFromDevice at
                    // startup sees the same values.
                    SaveToDevice();
                    if (StatusBar.instance != null)
                        StatusBar.instance.Add("Save loaded");
                }
                catch(Exception)
                {
                    if (StatusBar.instance != null)
                        StatusBar.instance.Add("Save loaded");
                    // If the bytes can't be decoded, it falls back to the local file so a value
                    // set is still applied.
                    LoadFromDevice();
                }
            }


        };

            //Открытие данных
            Action<SavedGameRequestStatus, ISavedGameMetadata> FileOpenedCallback =
            (status, game) =>
            {
                if (status == SavedGameRequestStatus.Success)
                {
                    if (StatusBar.instance != null)
                        StatusBar.instance.Add("No save file on device, creating");
                    currentGame = game;
                    PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, readBinaryCallback);

                }
                else
                {
                    if (StatusBar.instance != null)
                        StatusBar.instance.Add("No save file on device, creating");
                }
            };
            ReadSaveGame("MyamlyaSave", FileOpenedCallback);
        }
        else
        {
            if (StatusBar.instance != null)
                StatusBar.instance.Add("USER NOT SIGNED IN");
        }
    }

    /// <summary>
    /// Defaults for a new player. Add appends, so level 1 ends up unlocked even if the list already
    /// has entries.
    /// </summary>
    void SetStartingValues()
    {
        language = 0;
        Currency = 25;
        levelSkips = 2;
        ShowAdds = true;
        askForAds = false;
        useGoogleCloud = false;
        firstLaunch = true;
        nextSpinDate = System.DateTime.Now;
        spinCost = 10;
        GMSpeed = 4;
        // Stored as its int, 2, which is also the settings dropdown index.
        mobileControlType = (int)MobileControlType.Joystick;
        MusicVolume = 0.6f;
        SoundVolume = 0.7f;
        ressurectionBuffsAmount = 3;
        moveSpeedBuffsAmount = 0;
        destroyCellBuffsAmount = 3;
        teleportBuffsAmount = 3;
        levelsUnlockedList.Add(1);
    }
    /// <summary>
    /// Unlocks the level after the highest one unlocked. For example, with {1,2,3} unlocked and 10
    /// levels, 4 is added and skips drop from 2 to 1. With 3 levels, nothing happens.
    /// </summary>
    public void SkipLevel()
    {
        if (levelSkips == 0) return;
        // Max throws on an empty list. The defaults always contain 1.
        int pLevel = levelsUnlockedList.Max();
        if (GameManager.instance.levels.Count <= pLevel) return;

        levelSkips -= 1;
        levelsUnlockedList.Add(pLevel+1);
        SaveToCloudAndDevice();
        // Needs a LevelOpener in the scene; otherwise FindObjectOfType returns null and this call
        // throws.
        FindObjectOfType<LevelOpener>().SetButtons();
    }
    /// <summary>
    /// The first instance survives scene loads; any later copy is destroyed so only one holds the
    /// data.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Runs in Start, after the Awake of objects in the same scene, so GameManager.instance and
    /// SoundManager.instance are normally set before LaunchOthers uses them. A MenuNavigation must
    /// exist here too.
    /// </summary>
    private void Start()
    {
        LoadFromDevice();
        if (firstLaunch)
        {
            FindObjectOfType<MenuNavigation>().ShowGPSPanel(true);
        }
    }
    /// <summary>
    /// Runs after every load, local or cloud. Each load therefore reapplies speed, controls and
    /// volumes, replays the music and, when useGoogleCloud is set, runs sign-in again.
    /// </summary>
    void LaunchOthers()
    {
        GameManager.instance.SetSpeed(GMSpeed);
        GameManager.instance.mobileControl = (MobileControlType)mobileControlType;
        SoundManager.instance.SoundVolume = SoundVolume;
        SoundManager.instance.SetSFXVolume(SoundVolume);
        SoundManager.instance.MusicVolume = MusicVolume;
        SoundManager.instance.SetMusicVolume(MusicVolume);
        SoundManager.instance.PlayMusic();
        FindObjectOfType<MenuNavigation>().ShowCurrency();
        if (useGoogleCloud)
            InitGPG();
        
    }
    /// <summary>
    /// Initialises first, then signs in, because Authenticate needs the activated platform.
    /// </summary>
    public void InitGPG()
    {
        if (StatusBar.instance != null)
            StatusBar.instance.Add("Initing play services");
        InitPlayServices();
        SignInUser();
    }
    /// <summary>
    /// The device write happens immediately. The cloud write only starts when signed in and builds
    /// its own fresh snapshot.
    /// </summary>
    public void SaveToCloudAndDevice()
    {
        GameData data = FulfilledGameData();
		SaveToDevice(data);
		if (userSignedIn)
			SaveGame();
	}
    /// <summary>
    /// File.Create overwrites any existing levelsdata.dat with the current field values.
    /// </summary>
    public void SaveToDevice()
    {
        GameData data = FulfilledGameData();

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/levelsdata.dat");
        bf.Serialize(file, data);
        file.Close();
        if (StatusBar.instance!=null)
            StatusBar.instance.Add("Saved to device");
    }
    /// <summary>
    /// Same write as the public overload, but it uses a snapshot the caller has already built.
    /// </summary>
    void SaveToDevice(GameData data)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/levelsdata.dat");
        bf.Serialize(file, data);
        file.Close();
        if (StatusBar.instance != null)
            StatusBar.instance.Add("Saved to device");
    }
    /// <summary>
    /// Copies scalar fields and shares the collection instances. Note the name changes:
    /// levelsCheatDict maps to levelsCheat and levelsTimeDict to levelsTime.
    /// </summary>
    GameData FulfilledGameData()
    {
        GameData data = new GameData();
        data.Currency = Currency;
        data.levelSkips = levelSkips;
        data.showAdds = ShowAdds;
        data.askForAds = askForAds;
        data.useGoogleCloud = useGoogleCloud;
        data.firstLaunch = firstLaunch;
        data.GMSpeed = GMSpeed;
        data.mobileControlType = mobileControlType;
        data.MusicVolume = MusicVolume;
        data.SoundVolume = SoundVolume;
        data.nextSpinDate = nextSpinDate;
        data.spinCost = spinCost;
        data.language = language;
        data.levelsUnlockedList = levelsUnlockedList;
        data.levelsCompletedList = levelsCompletedList;
        data.levelsCheat = levelsCheatDict;
        data.levelsTime = levelsTimeDict;
        data.levelsStarsDict = levelsStarsDict;
        data.levelsScoreDict = levelsScoreDict;
        data.ressurectionBuffsAmount = ressurectionBuffsAmount;
        data.moveSpeedBuffsAmount = moveSpeedBuffsAmount;
        data.destroyCellBuffsAmount = destroyCellBuffsAmount;
        data.teleportBuffsAmount = teleportBuffsAmount;
        data.skinsAvialibleList = skinsAvialibleList;
        return data;
    }

    /// <summary>
    /// The inverse of FulfilledGameData, field for field. It ends in LaunchOthers, so applying data
    /// always has side effects on the other managers.
    /// </summary>
    void SetValuesFromGameData(GameData data)
    {
        Currency = data.Currency;
        levelSkips = data.levelSkips;
        ShowAdds = data.showAdds;
        askForAds = data.askForAds;
        useGoogleCloud = data.useGoogleCloud;
        firstLaunch = data.firstLaunch;
        GMSpeed = data.GMSpeed;
        mobileControlType = data.mobileControlType;
        SoundVolume = data.SoundVolume;
        MusicVolume = data.MusicVolume;
        nextSpinDate = data.nextSpinDate;
        language = data.language;
        spinCost = data.spinCost;
        levelsUnlockedList = data.levelsUnlockedList;
        levelsCompletedList = data.levelsCompletedList;
        levelsCheatDict = data.levelsCheat;
        levelsTimeDict = data.levelsTime;
        levelsStarsDict = data.levelsStarsDict;
        levelsScoreDict = data.levelsScoreDict;
        ressurectionBuffsAmount = data.ressurectionBuffsAmount;
        moveSpeedBuffsAmount = data.moveSpeedBuffsAmount;
        destroyCellBuffsAmount = data.destroyCellBuffsAmount;
        teleportBuffsAmount = data.teleportBuffsAmount;
        skinsAvialibleList = data.skinsAvialibleList;
        LaunchOthers();
    }
    /// <summary>
    /// On a first run, defaults are written and then read straight back, so both paths end in the
    /// same deserialize-and-apply step.
    /// </summary>
    public void LoadFromDevice()
    {
        if (!File.Exists(Application.persistentDataPath + "/levelsdata.dat"))
        {
            if (StatusBar.instance != null)
                StatusBar.instance.Add("No save file on device, creating");
            SetStartingValues();
            SaveToDevice();
        }
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + "/levelsdata.dat", FileMode.Open);
        GameData data;
        // The finally block closes the file even if deserialization throws; the exception still
        // reaches the caller.
        try { data = (GameData)bf.Deserialize(file); }
        finally { file.Close(); }
        if (StatusBar.instance != null)
            StatusBar.instance.Add("Loading data from device");
        SetValuesFromGameData(data);
    }
}
