// The scenes and prefabs, built from the game's own components with their fields wired as the
// editor would. Each scene is built inactive and then activated, so its scripts wake wired.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>
    /// The bool test on parent means a null parent leaves the new object at the root.
    /// </summary>
    static GameObject Obj(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        if (parent)
        {
            go.transform.SetParent(parent);
        }
        return go;
    }

    /// <summary>
    /// Roots start inactive; every builder activates its root only after all fields are assigned.
    /// </summary>
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Panels start hidden; the game's scripts show them when needed, for example on winning or
    /// pausing.
    /// </summary>
    static GameObject Panel(string name, Transform parent)
    {
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The label starts with the English text, and a TextLocalizer on the same object holds both
    /// language versions.
    /// </summary>
    static Text Loc(string name, Transform parent, string eng, string rus)
    {
        Text t = Label(name, parent, eng);
        TextLocalizer localizer = t.gameObject.AddComponent<TextLocalizer>();
        localizer.eng = eng;
        localizer.rus = rus;
        return t;
    }

    /// <summary>
    /// Every button gets a localized child named "Label", which ShowUI folds into the button's own
    /// line. A null click adds no listener, which leaves buttons such as the movement controls to
    /// scripts that handle them.
    /// </summary>
    static Button Btn(string name, Transform parent, string eng, string rus, UnityAction click)
    {
        Button button = Obj(name, parent).AddComponent<Button>();
        Loc("Label", button.transform, eng, rus);
        if (click != null)
        {
            button.onClick.AddListener(click);
        }
        return button;
    }

    static Slider NewSlider(string name, Transform parent, float min, float max, UnityAction<float> changed)
    {
        Slider slider = Obj(name, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        // Changing the slider's value calls the listener with the new value.
        slider.onValueChanged.AddListener(changed);
        return slider;
    }

    /// <summary>
    /// A hidden panel holding a Question text, a Yes button and a No button, wired to the two given
    /// actions.
    /// </summary>
    static GameObject Confirm(string name, Transform parent, string eng, string rus, UnityAction yes, UnityAction no)
    {
        GameObject panel = Panel(name, parent);
        Loc("Question", panel.transform, eng, rus);
        Btn("Yes", panel.transform, "Yes", "Да", yes);
        Btn("No", panel.transform, "No", "Нет", no);
        return panel;
    }

    // Prefabs: an asset with a collider, a sprite, an animator and a BaseObject with the given flags.
    static GameObject Prefab(string name, string tag, string flags)
    {
        // The prefab is made through Engine.NewPrefab rather than as a scene object.
        GameObject go = Engine.NewPrefab(name);
        if (tag != null)
        {
            go.tag = tag;
        }
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        go.AddComponent<Animator>();
        BaseObject baseObject = go.AddComponent<BaseObject>();
        // Each space-separated word names a public bool field of BaseObject, which is set to true.
        // An empty string sets none.
        foreach (string flag in flags.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            typeof(BaseObject).GetField(flag).SetValue(baseObject, true);
        }
        return go;
    }

    /// <summary>
    /// The four flags go straight onto the Pipe. A one-way pipe sets one flag, HorizontalPipe sets
    /// lr and rl, and FourSidedPipe sets all four.
    /// </summary>
    static GameObject PipePrefab(string name, string tag, bool lr, bool tb, bool rl, bool bt)
    {
        GameObject go = Prefab(name, tag, "");
        Pipe pipe = go.AddComponent<Pipe>();
        pipe.lr = lr;
        pipe.tb = tb;
        pipe.rl = rl;
        pipe.bt = bt;
        return go;
    }

    static GameObject EnemyPrefab(string name)
    {
        // Enemies carry the same movement flags as the player, plus damagebleOnAttemtMove and an
        // AttemptMoveDamager.
        GameObject go = Prefab(name, "Enemy", "creature movable destroyable damagebleOnAttemtMove");
        go.AddComponent<EnemyMovement>();
        go.AddComponent<AttemptMoveDamager>();
        return go;
    }

    /// <summary>
    /// Adds the two script types in order, T1 then T2, and returns the same object for use inline.
    /// </summary>
    static GameObject WithScripts<T1, T2>(GameObject go) where T1 : Component where T2 : Component
    {
        go.AddComponent<T1>();
        go.AddComponent<T2>();
        return go;
    }

    /// <summary>
    /// Builds the objects that outlive scenes, once in Boot. GameManager, PlayerData, AdsManager
    /// and StatusBar are created active with no fields set. The others are made under Root so their
    /// fields are filled before SetActive(true) wakes them.
    /// </summary>
    static void BuildPersistent()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("PlayerData").AddComponent<PlayerData>();

        SoundManager sound = Root("SoundManager").AddComponent<SoundManager>();
        // Every public AudioSource field of SoundManager gets its own child object, named after
        // the field, holding a new AudioSource.
        foreach (FieldInfo field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
        {
            field.SetValue(sound, Obj(field.Name, sound.transform).AddComponent<AudioSource>());
        }
        sound.gameObject.SetActive(true);

        LocalizationManager localization = Root("LocalizationManager").AddComponent<LocalizationManager>();
        localization.font = new Font { name = "Main font" };
        localization.gameObject.SetActive(true);

        SkinsController skins = Root("SkinsController").AddComponent<SkinsController>();
        // The enemy skin is built with the same components as the field's Enemy prefab.
        skins.enemies = new[] { EnemyPrefab("Enemy skin 1") };
        // Three ice skins share one set of flags and differ only in name.
        skins.snowflakes = new[] { Prefab("Ice skin 2", "Ice", "sloopy destroyable"), Prefab("Ice skin 3", "Ice", "sloopy destroyable"), Prefab("Ice skin 4", "Ice", "sloopy destroyable") };
        skins.gameObject.SetActive(true);

        new GameObject("AdsManager").AddComponent<AdsManager>();

        FieldCeller f = Root("FieldCeller").AddComponent<FieldCeller>();
        // The Cell prefab carries a collider and a hidden "highlightning" child, which the Cell
        // component gets a reference to.
        f.Cell = Engine.NewPrefab("Cell");
        f.Cell.AddComponent<BoxCollider2D>();
        GameObject highlight = Obj("highlightning", f.Cell.transform);
        highlight.SetActive(false);
        f.Cell.AddComponent<Cell>().highlightning = highlight;
        f.Block = Prefab("Block", "Block", "");
        // Drop and Gem both move with DropMovement. The Drop also has movableHorizontally, and the
        // Gem is consumable.
        f.Drop = Prefab("Drop", "Drop", "movable movableHorizontally sloopy destroyable");
        f.Drop.AddComponent<DropMovement>();
        f.Gem = Prefab("Gem", "Gem", "movable consumable sloopy destroyable");
        f.Gem.AddComponent<DropMovement>();
        f.Cloud = Prefab("Cloud", "Cloud", "consumable destroyable");
        f.ThunderCloud = Prefab("ThunderCloud", "ThunderableCloud", "consumable destroyable");
        f.ThunderCloud.AddComponent<ThunderCloud>().oneOfHowManyPercentThunder = 3;
        f.ThunderCloud.AddComponent<AttemptMoveDamager>();
        f.Ice = Prefab("Ice", "Ice", "sloopy destroyable");
        f.Star = Prefab("Star", "Star", "consumable destroyable");
        f.LeftToRightPipe = PipePrefab("LeftToRightPipe", "leftRightPipe", true, false, false, false);
        f.TopToBottomPipe = PipePrefab("TopToBottomPipe", "topBotPipe", false, true, false, false);
        f.RightToLeftPipe = PipePrefab("RightToLeftPipe", "rightLeftPipe", false, false, true, false);
        f.BottomToTopPipe = PipePrefab("BottomToTopPipe", "botTopPipe", false, false, false, true);
        f.HorizontalPipe = PipePrefab("HorizontalPipe", "horPipe", true, false, true, false);
        f.VerticalPipe = PipePrefab("VerticalPipe", "verPipe", false, true, false, true);
        f.FourSidedPipe = PipePrefab("FourSidedPipe", "4pipe", true, true, true, true);
        // The dropping bomb gets DroppingBomb then Explosion, and moves like a drop.
        f.DroppingBomb = WithScripts<DroppingBomb, Explosion>(Prefab("DroppingBomb", "DroppingBomb", "movable movableHorizontally sloopy destroyable explodable"));
        f.EatableBomb = Prefab("EatableBomb", "EatableBomb", "consumable destroyable explodable");
        f.EatableBomb.AddComponent<Explosion>();
        // Built with a null tag, so the planted bomb has no entry in Letters and ShowField draws
        // it as 'x'.
        f.PlantedEatableBomb = WithScripts<PlantedBomb, Explosion>(Prefab("PlantedEatableBomb", null, "destroyable explodable"));
        f.DistanceBomb = Prefab("DistanceBomb", "DistanceBomb", "destroyable explodable");
        f.DistanceBomb.AddComponent<Explosion>();
        f.Terminal = Prefab("Terminal", "Terminal", "");
        f.Terminal.AddComponent<Terminal>();
        f.Enemy = EnemyPrefab("Enemy");
        f.Player = Prefab("Player", "Player", "creature movable destroyable");
        f.Player.AddComponent<PlayerMovement>();
        f.Door = Prefab("Door", "Door", "");
        f.Door.AddComponent<Door>();
        // Activated only after every prefab field is assigned.
        f.gameObject.SetActive(true);

        GameObject status = new GameObject("StatusBar");
        // Text is added before StatusBar, so it is already on the object when StatusBar is added.
        status.AddComponent<Text>();
        status.AddComponent<StatusBar>();
    }

    // The options: on the menu's options panel, and in a level split between the HUD (camera
    // slider) and the pause panel.
    static SlidersAndDropdown Settings(GameObject holder, Transform controls)
    {
        // Puts the options component on holder and its controls under controls, which may be
        // different objects. Each listener ignores the value it is passed and calls the matching
        // handler with no arguments.
        SlidersAndDropdown s = holder.AddComponent<SlidersAndDropdown>();
        // The label lists what the dropdown indices mean, so "set ControlDropdown 2" selects the
        // joystick.
        Loc("ControlsLabel", controls, "Controls: 0 swipes, 1 buttons, 2 joystick", "Управление: 0 свайпы, 1 кнопки, 2 джойстик");
        s.mobileControlDropdown = Obj("ControlDropdown", controls).AddComponent<Dropdown>();
        s.mobileControlDropdown.onValueChanged.AddListener(v => s.DropdownChange());
        Loc("SpeedLabel", controls, "Speed", "Скорость");
        // Speed ranges from 1 to 5; music and sound volumes range from 0 to 1.
        s.speedSlider = NewSlider("SpeedSlider", controls, 1, 5, v => s.SpeedChange());
        Loc("MusicLabel", controls, "Music", "Музыка");
        s.musicSlider = NewSlider("MusicSlider", controls, 0, 1, v => s.MusicVolumeChange());
        Loc("SoundLabel", controls, "Sound", "Звук");
        s.soundSlider = NewSlider("SoundSlider", controls, 0, 1, v => s.SoundVolumeChange());
        Loc("AdsLabel", controls, "Ask before ads", "Спрашивать перед рекламой");
        // The ads toggle is reached through its own change handler, like the sliders.
        s.askForAdsToggle = Obj("AskForAdsToggle", controls).AddComponent<Toggle>();
        s.askForAdsToggle.onValueChanged.AddListener(v => s.AskForAdsToggleChange());
        return s;
    }

    /// <summary>
    /// Builds the main menu canvas. Scene buttons open scenes by the names registered in Boot. The
    /// options, wheel, tutorial, quit and cloud-consent panels start hidden and are shown through
    /// MenuNavigation.
    /// </summary>
    static void BuildMenu()
    {
        GameObject root = Root("Canvas");
        Transform c = root.transform;
        MenuNavigation menu = root.AddComponent<MenuNavigation>();
        Loc("Title", c, "Main menu", "Главное меню");
        menu.currency = Label("Currency", c, "");
        Btn("PlayButton", c, "Play", "Играть", () => menu.OpenScene("Levels"));
        Btn("ShopButton", c, "Shop", "Магазин", () => menu.OpenScene("Shop"));
        Btn("OptionsButton", c, "Options", "Настройки", () => menu.ShowOptionsPanel(true));
        Btn("WheelButton", c, "Wheel of fortune", "Колесо фортуны", () => menu.ShowWheelPanel(true));
        Btn("TutorialButton", c, "How to play", "Как играть", () => menu.ShowTutorialPanel(true));
        Btn("QuitButton", c, "Quit", "Выход", () => menu.ShowQuitPanel(true));
        // The language button is assembled by hand rather than with Btn, so it has no Label child.
        // Its Image and the two flag sprites are for LanguageButton, and its click calls
        // ChangeLanguage.
        GameObject language = Obj("LanguageButton", c);
        language.AddComponent<Image>();
        LanguageButton flag = language.AddComponent<LanguageButton>();
        flag.eng = new Sprite { name = "English flag" };
        flag.rus = new Sprite { name = "Russian flag" };
        language.AddComponent<Button>().onClick.AddListener(menu.ChangeLanguage);

        menu.OptionsPanel = Panel("OptionsPanel", c);
        // The options panel holds both the settings controls and its components.
        Settings(menu.OptionsPanel, menu.OptionsPanel.transform);
        Btn("ConnectButton", menu.OptionsPanel.transform, "Connect to Google Play", "Подключить Google Play", menu.ConnectToGP);
        Btn("DisconnectButton", menu.OptionsPanel.transform, "Disconnect", "Отключить", menu.DisconnectFromGP);
        Btn("LoadCloudButton", menu.OptionsPanel.transform, "Load from cloud", "Загрузить из облака", menu.LoadFromGP);
        Btn("CloseOptions", menu.OptionsPanel.transform, "Close", "Закрыть", () => menu.ShowOptionsPanel(false));

        menu.WheelPanel = BuildWheel(c, menu);

        menu.TutorialPanel = Panel("TutorialPanel", c);
        TutorialShower tutorial = menu.TutorialPanel.AddComponent<TutorialShower>();
        // The English and translated page texts are parallel arrays, one page per index.
        string[] eng = { "Move with the joystick, the buttons or swipes.", "Eat gems to open the door. Mind falling drops.", "Plant eaten bombs to blow a way through." };
        string[] rus = { "Двигайся джойстиком, кнопками или свайпами.", "Ешь кристаллы, чтобы открыть дверь. Берегись падающих капель.", "Закладывай съеденные бомбы, чтобы пробить путь." };
        for (int i = 0; i < eng.Length; i++)
        {
            GameObject page = Obj("Page" + (i + 1), menu.TutorialPanel.transform);
            Loc("Text", page.transform, eng[i], rus[i]);
            // Pages are added in order; Next and Back step through them by +1 and -1.
            tutorial.helpPanels.Add(page);
        }
        Btn("NextPage", menu.TutorialPanel.transform, "Next", "Далее", () => tutorial.ShowNext(1));
        Btn("PreviousPage", menu.TutorialPanel.transform, "Back", "Назад", () => tutorial.ShowNext(-1));
        Btn("CloseTutorial", menu.TutorialPanel.transform, "Close", "Закрыть", () => menu.ShowTutorialPanel(false));

        // Yes on the quit panel closes the app, and No only hides the panel.
        menu.QuitPanel = Confirm("QuitPanel", c, "Quit the game?", "Выйти из игры?", menu.CloseApp, () => menu.ShowQuitPanel(false));
        menu.GPSAcceptionPanel = Confirm("GPSAcceptionPanel", c, "Keep your progress in the Google Play cloud?", "Хранить прогресс в облаке Google Play?",
            () => menu.AcceptGPGCloud(true), () => menu.AcceptGPGCloud(false));
        root.SetActive(true);
    }

    /// <summary>
    /// Builds the hidden fortune-wheel panel. WheelPrizer holds one sprite per prize kind, and
    /// WheelUI gets its texts and images. A wheel with a Rigidbody2D holds eight items around its
    /// centre, with an arrow above it and a Spin button wired to WheelSpinner.PushWheel.
    /// </summary>
    static GameObject BuildWheel(Transform c, MenuNavigation menu)
    {
        GameObject panel = Panel("WheelPanel", c);
        Transform p = panel.transform;
        WheelPrizer prizer = panel.AddComponent<WheelPrizer>();
        prizer.Currency = new Sprite { name = "Coins" };
        prizer.TP = new Sprite { name = "Teleports" };
        prizer.CellRemoval = new Sprite { name = "Cell removals" };
        prizer.Ressurection = new Sprite { name = "Resurrections" };
        prizer.FreeSpin = new Sprite { name = "Free spin" };
        prizer.MSIncrease = new Sprite { name = "Move speed" };
        prizer.None = new Sprite { name = "Nothing" };

        WheelUI ui = panel.AddComponent<WheelUI>();
        ui.freeSpinNowObj = Obj("FreeSpinNow", p);
        ui.freeSpinNow = Loc("Text", ui.freeSpinNowObj.transform, "Free spin now!", "Бесплатное вращение!");
        ui.nextSpinObj = Obj("NextSpin", p);
        ui.nextSpinText = Loc("Text", ui.nextSpinObj.transform, "Next free spin in", "Бесплатное вращение через");
        ui.nextSpinDateObj = Obj("NextSpinDate", p);
        ui.nextSpinDate = ui.nextSpinDateObj.AddComponent<Text>();
        ui.spinPriceObj = Obj("SpinPrice", p);
        ui.spinPrice = Label("Price", ui.spinPriceObj.transform, "");
        ui.starObj = Obj("PriceStar", p);
        ui.starPrice = ui.starObj.AddComponent<Image>();
        // The spin price is shown with the same sprite as the coin prize.
        ui.starPrice.sprite = prizer.Currency;
        ui.freePriceObj = Obj("FreePrice", p);
        ui.freePrice = Loc("Text", ui.freePriceObj.transform, "Free", "Бесплатно");
        ui.congratzObj = Obj("Congratulations", p);
        ui.congratzText = Loc("Text", ui.congratzObj.transform, "You won!", "Вы выиграли!");
        ui.rewardImgObj = Obj("RewardImage", p);
        ui.rewardImg = ui.rewardImgObj.AddComponent<Image>();
        ui.rewardObj = Obj("Reward", p);
        ui.rewardAmount = Label("Amount", ui.rewardObj.transform, "");
        ui.wonNothingText = Obj("WonNothing", p);
        ui.wonNothingText.AddComponent<Text>().text = "No luck this time";

        GameObject wheel = Obj("Wheel", p);
        wheel.AddComponent<RectTransform>();
        WheelSpinner spinner = wheel.AddComponent<WheelSpinner>();
        spinner.rb2d = wheel.AddComponent<Rigidbody2D>();
        spinner.arrow = Obj("Arrow", p);
        spinner.arrow.AddComponent<RectTransform>().position = new Vector3(0, 4, 0);
        // sprites and amounts are parallel arrays for the eight slots. The "Nothing" slot has an
        // empty amount, and coins appear in two slots.
        Sprite[] sprites = { prizer.Currency, prizer.TP, prizer.Currency, prizer.CellRemoval, prizer.Ressurection, prizer.FreeSpin, prizer.MSIncrease, prizer.None };
        string[] amounts = { "10", "2", "25", "2", "2", "1", "1", "" };
        for (int i = 0; i < sprites.Length; i++)
        {
            GameObject item = Obj("Item" + (i + 1), wheel.transform);
            // Item i sits at angle i * 45 degrees, going clockwise from the top on a circle of
            // radius 3: item 1 at (0, 3), item 2 at about (2.12, 2.12), item 3 at (3, 0).
            float angle = i * Mathf.PI / 4;
            item.AddComponent<RectTransform>().position = new Vector3(3 * (float)Math.Sin(angle), 3 * (float)Math.Cos(angle), 0);
            WheelItem wheelItem = item.AddComponent<WheelItem>();
            wheelItem.img = Obj("Image", item.transform).AddComponent<Image>();
            wheelItem.img.sprite = sprites[i];
            wheelItem.amount = Label("Amount", item.transform, amounts[i]);
            spinner.items.Add(item);
        }
        spinner.spinBtn = Btn("SpinButton", p, "Spin", "Крутить", spinner.PushWheel);
        Btn("CloseWheel", p, "Close", "Закрыть", () => menu.ShowWheelPanel(false));
        return panel;
    }

    /// <summary>
    /// Reads every .json file in the Levels folder under the data path into a new LevelCoords.
    /// Files are sorted by ordinal name, so "10 A" sorts before "2 B" and numbers need equal width.
    /// The display name drops all leading digits and spaces, so "03 Maze.json" becomes "Maze". An
    /// empty folder gives an empty list.
    /// </summary>
    static List<KeyValuePair<string, LevelCoords>> LoadLevels()
    {
        List<KeyValuePair<string, LevelCoords>> levels = new List<KeyValuePair<string, LevelCoords>>();
        foreach (string file in Directory.GetFiles(Path.Combine(Application.dataPath, "Levels"), "*.json").OrderBy(n => n, StringComparer.Ordinal))
        {
            LevelCoords level = ScriptableObject.CreateInstance<LevelCoords>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), level);
            levels.Add(new KeyValuePair<string, LevelCoords>(Path.GetFileNameWithoutExtension(file).TrimStart("0123456789 ".ToCharArray()), level));
        }
        return levels;
    }

    /// <summary>
    /// Builds the level list: one LevelButton per loaded level, numbered from 1 in load order and
    /// tagged "LevelButton". Each button's stars and best-result panel start hidden for LevelButton
    /// to reveal.
    /// </summary>
    static void BuildLevels()
    {
        GameObject root = Root("Canvas");
        Transform c = root.transform;
        MenuNavigation menu = root.AddComponent<MenuNavigation>();
        LevelOpener opener = root.AddComponent<LevelOpener>();
        Loc("SkipsLabel", c, "Level skips", "Пропуски уровней");
        opener.skipText = Label("Skips", c, "");
        Btn("SkipButton", c, "Skip a level", "Пропустить уровень", opener.SkipLevel);
        Btn("BackButton", c, "Back", "Назад", () => menu.OpenScene("Menu"));
        int number = 0;
        foreach (KeyValuePair<string, LevelCoords> level in LoadLevels())
        {
            // Pre-increment numbers the first object Level1, and levelNumber gets the same value.
            GameObject go = Obj("Level" + ++number, c);
            go.tag = "LevelButton";
            LevelButton button = go.AddComponent<LevelButton>();
            // The Button is added after LevelButton, and its click calls LevelButton.Clicked.
            go.AddComponent<Button>().onClick.AddListener(button.Clicked);
            button.levelNumber = number;
            button.attachedLevel = level.Value;
            button.levelText = Label("Name", go.transform, level.Key);
            button.star1 = Panel("Star1", go.transform);
            button.star2 = Panel("Star2", go.transform);
            button.star3 = Panel("Star3", go.transform);
            foreach (GameObject star in new[] { button.star1, button.star2, button.star3 })
            {
                star.AddComponent<Image>().sprite = new Sprite { name = "star" };
            }
            button.bestTimePanel = Panel("Best", go.transform);
            button.scoreText = Label("Score", button.bestTimePanel.transform, "");
            button.bestTimeText = Label("Time", button.bestTimePanel.transform, "");
        }
        root.SetActive(true);
    }

    /// <summary>
    /// One shop row: a localized name, a "Have" text returned to the caller, a "Cost" text passed
    /// back through cost, and a Buy button.
    /// </summary>
    static Text BuyRow(string name, Transform parent, string eng, string rus, UnityAction buy, out Text cost)
    {
        GameObject row = Obj(name, parent);
        Loc("Label", row.transform, eng, rus);
        Text amount = Label("Have", row.transform, "");
        cost = Label("Cost", row.transform, "");
        Btn("Buy", row.transform, "Buy", "Купить", buy);
        return amount;
    }

    /// <summary>
    /// Builds the shop. Three tabs switch between the coin, buff and skin panels, and BuyController
    /// gets every count, cost text and buy action. A warning object and a store controller sit on
    /// the same canvas.
    /// </summary>
    static void BuildShop()
    {
        GameObject root = Root("Canvas");
        Transform c = root.transform;
        MenuNavigation menu = root.AddComponent<MenuNavigation>();
        ShopNavigation nav = root.AddComponent<ShopNavigation>();
        BuyController buy = root.AddComponent<BuyController>();
        buy.currency = Label("Currency", c, "");
        // The lambda reads nav.coinsButton when clicked, after this assignment has finished, so
        // each tab passes its own object to Click.
        nav.coinsButton = Btn("CoinsTab", c, "Coins", "Монеты", () => nav.Click(nav.coinsButton)).gameObject;
        nav.buffsButton = Btn("BuffsTab", c, "Buffs", "Бафы", () => nav.Click(nav.buffsButton)).gameObject;
        nav.skinsButton = Btn("SkinsTab", c, "Skins", "Скины", () => nav.Click(nav.skinsButton)).gameObject;

        nav.coinsPanel = Obj("CoinsPanel", c);
        Transform coins = nav.coinsPanel.transform;
        Btn("Buy300", coins, "300 coins", "300 монет", buy.Buy300);
        Btn("Buy700", coins, "700 coins", "700 монет", buy.Buy700);
        Btn("Buy1100", coins, "1100 coins", "1100 монет", buy.Buy1100);
        Btn("Buy2000", coins, "2000 coins", "2000 монет", buy.Buy2000);
        Btn("VideoReward", coins, "Watch a video for coins", "Посмотреть видео за монеты", buy.VideoReward);
        Btn("Share", coins, "Share for 50 coins", "Поделиться за 50 монет", buy.ShareOnFacebook);

        nav.buffsPanel = Obj("BuffsPanel", c);
        Transform buffs = nav.buffsPanel.transform;
        // The out argument writes the row's cost text straight into BuyController's field.
        buy.currentMs = BuyRow("MoveSpeed", buffs, "Move speed", "Скорость", buy.BuySpeed, out buy.speedCostText);
        buy.deletes = BuyRow("CellRemovals", buffs, "Cell removals", "Удаления клеток", buy.BuyCellDelete, out buy.deleteCostText);
        buy.tps = BuyRow("Teleports", buffs, "Teleports", "Телепорты", buy.BuyTP, out buy.tpCostText);
        buy.respawns = BuyRow("Resurrections", buffs, "Resurrections", "Воскрешения", buy.BuyRespawn, out buy.respawnCostText);
        buy.skips = BuyRow("LevelSkips", buffs, "Level skips", "Пропуски уровней", buy.BuySkip, out buy.skipCostText);

        nav.skinsPanel = Obj("SkinsPanel", c);
        // Slot 1 is the enemy skin and slots 2 to 4 are the three ice skins, matching the order of
        // SkinsController's arrays; each costs 50.
        string[] skinNames = { "Enemy", "Ice", "Ice", "Ice" };
        for (int i = 1; i <= 4; i++)
        {
            GameObject go = Obj("Skin" + i, nav.skinsPanel.transform);
            Skin skin = go.AddComponent<Skin>();
            skin.number = i;
            Label("Name", go.transform, skinNames[i - 1] + " skin " + i + ": 50");
            // skin is declared inside the loop, so each button's lambda buys its own skin.
            skin.buyButton = Btn("BuySkin" + i, go.transform, "Buy", "Купить", () => skin.BuySkin(50)).gameObject;
            skin.boughtImage = Obj("Bought", go.transform);
            Loc("Text", skin.boughtImage.transform, "Bought", "Куплено");
        }

        GameObject warning = Obj("Warning", c);
        LackOfMoneyShower shower = warning.AddComponent<LackOfMoneyShower>();
        shower.img = warning.AddComponent<Image>();
        shower.text = Label("WarningText", warning.transform, "");
        buy.lackOfMoneyPanel = warning;
        Obj("Store", c).AddComponent<IAPController>();
        Btn("BackButton", c, "Back", "Назад", () => menu.OpenScene("Menu"));
        root.SetActive(true);
    }

    /// <summary>
    /// Builds a level scene. The HUD has buff buttons with their confirm panels, health, gem and
    /// bomb texts, win and lose panels, movement and helper buttons, and a pause panel holding the
    /// settings. A separate camera root carries the joystick.
    /// </summary>
    static void BuildPlay()
    {
        GameObject root = Root("Canvas");
        Transform c = root.transform;
        MenuNavigation menu = root.AddComponent<MenuNavigation>();

        BuffsController buffs = Obj("Buffs", c).AddComponent<BuffsController>();
        Transform b = buffs.transform;
        GameObject toggle = Obj("BuffsToggle", c);
        // The PanelShower hides and shows the four buff buttons listed in toShow.
        PanelShower shower = toggle.AddComponent<PanelShower>();
        shower.butText = Loc("Label", toggle.transform, "Hide buffs", "Спрятать бафы").gameObject;
        toggle.AddComponent<Button>().onClick.AddListener(shower.ShowHide);
        GameObject tp = Btn("TpButton", b, "Teleport", "Телепорт", buffs.TPButton).gameObject;
        buffs.tpsNumber = Label("Count", tp.transform, "");
        GameObject cr = Btn("CRButton", b, "Remove a cell", "Удалить клетку", buffs.CRButton).gameObject;
        buffs.crsNumber = Label("Count", cr.transform, "");
        GameObject ms = Btn("MSButton", b, "Move speed", "Скорость", () => buffs.MSButton(true)).gameObject;
        buffs.msCostText = Label("Cost", ms.transform, "");
        GameObject gem = Btn("AddGemButton", b, "3 gems for 5 coins", "3 кристалла за 5 монет", buffs.AddGemButton).gameObject;
        shower.toShow = new[] { tp, cr, ms, gem };

        buffs.ressurectionPanel = Confirm("RessurectionPanel", c, "No health left. Resurrect?", "Здоровье кончилось. Воскреснуть?",
            () => buffs.Ressurect(true), () => buffs.Ressurect(false));
        // No on the teleport and cell-removal panels calls TPButton or CRButton again, the same
        // action as the buff button.
        buffs.tpPanel = Confirm("TpPanel", c, "Choose a free cell within 3 and teleport?", "Выберите свободную клетку в пределах 3 и телепортироваться?",
            buffs.AcceptTP, buffs.TPButton);
        buffs.cellRemovalPanel = Confirm("CellRemovalPanel", c, "Choose an object and remove it?", "Выберите объект и удалить его?",
            buffs.AcceptCR, buffs.CRButton);
        buffs.msAgreementPanel = Confirm("MSAgreementPanel", c, "Buy move speed?", "Купить скорость?", buffs.MSAcceptButton, () => buffs.MSButton(false));
        buffs.gemAddingAgreementPanel = Confirm("GemAddingPanel", c, "Buy 3 gems for 5 coins?", "Купить 3 кристалла за 5 монет?",
            buffs.BuyGems, () => buffs.GemAddingPanel(false));
        buffs.addOfferPanel = Panel("AddOfferPanel", c);
        buffs.addOfferText = Label("Offer", buffs.addOfferPanel.transform, "");
        // The ad offer's accept button gets no listener here.
        buffs.agreeAddButton = Btn("agreeAddButton", buffs.addOfferPanel.transform, "Watch", "Смотреть", null);
        Btn("CloseAdd", buffs.addOfferPanel.transform, "No, thanks", "Нет, спасибо", buffs.CloseAdd);

        // Show draws the field only when a GamePlayVariables exists, so this object is what makes
        // a play scene print its grid.
        GamePlayVariables vars = Obj("GamePlay", c).AddComponent<GamePlayVariables>();
        vars.healthText = Label("Health", vars.transform, "");
        vars.gemsText = Label("Gems", vars.transform, "");
        vars.eatableBombsAmount = Label("Bombs", vars.transform, "");
        vars.winPanel = Panel("WinPanel", c);
        Transform w = vars.winPanel.transform;
        GameWon won = vars.winPanel.AddComponent<GameWon>();
        Loc("Title", w, "Level complete!", "Уровень пройден!");
        won.scoreText = Label("Score", w, "");
        won.timeText = Label("Time", w, "");
        won.cheatingText = Label("Cheating", w, "");
        won.unlockedStar1 = Panel("Star1", w);
        won.unlockedStar2 = Panel("Star2", w);
        won.unlockedStar3 = Panel("Star3", w);
        foreach (GameObject star in new[] { won.unlockedStar1, won.unlockedStar2, won.unlockedStar3 })
        {
            star.AddComponent<Image>().sprite = new Sprite { name = "star" };
        }
        menu.nextLevelButton = Btn("NextLevelButton", w, "Next level", "Следующий уровень", menu.PlayNextLevel).gameObject;
        Btn("ReplayButton", w, "Replay", "Заново", menu.ReplayLevelConfirm);
        Btn("LevelsButton", w, "Levels", "Уровни", menu.BackToMenuAccept);
        vars.losePanel = Panel("LosePanel", c);
        Loc("Title", vars.losePanel.transform, "You lost", "Вы проиграли");
        Btn("ReplayButton", vars.losePanel.transform, "Replay", "Заново", menu.ReplayLevelConfirm);
        Btn("LevelsButton", vars.losePanel.transform, "Levels", "Уровни", menu.BackToMenuAccept);

        ButtonInput input = Obj("Controls", c).AddComponent<ButtonInput>();
        Transform ci = input.transform;
        // Movement buttons are in the order Left, Right, Up, Down. Neither they nor the helper
        // buttons get click listeners here.
        input.controlButtons = new[]
        {
            Btn("LeftButton", ci, "Left", "Влево", null).gameObject, Btn("RightButton", ci, "Right", "Вправо", null).gameObject,
            Btn("UpButton", ci, "Up", "Вверх", null).gameObject, Btn("DownButton", ci, "Down", "Вниз", null).gameObject
        };
        input.helperButtons = new[] { Btn("TongueButton", ci, "Tongue", "Язык", null).gameObject, Btn("PlantButton", ci, "Plant a bomb", "Заложить бомбу", null).gameObject };
        // Pause and Resume both call input.Pause.
        Btn("PauseButton", c, "Pause", "Пауза", input.Pause);
        input.pausePanel = Panel("PausePanel", c);
        Transform pause = input.pausePanel.transform;
        Btn("ResumeButton", pause, "Resume", "Продолжить", input.Pause);
        Btn("ReplayButton", pause, "Replay", "Заново", () => menu.ReplayLevelButton(true));
        Btn("LevelsButton", pause, "Levels", "Уровни", () => menu.BackToLevelMenuButton(true));
        menu.replayLevelConfirmPanel = Confirm("ReplayConfirmPanel", c, "Replay the level?", "Начать уровень заново?", menu.ReplayLevelConfirm, () => menu.ReplayLevelButton(false));
        menu.backToMenuConfirmPanel = Confirm("BackConfirmPanel", c, "Back to the levels?", "Вернуться к уровням?", menu.BackToMenuAccept, () => menu.BackToLevelMenuButton(false));
        // The settings component sits on the canvas root with its controls under the pause panel.
        // The camera slider, from 0 to 100, goes on the HUD itself.
        SlidersAndDropdown settings = Settings(root, pause);
        settings.cameraSlider = NewSlider("CameraSlider", c, 0, 100, v => settings.CameraSizeChange());

        // The camera is its own root at z = -10, activated after the canvas.
        GameObject cam = Root("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraFollower>();
        GameObject field = Obj("JoysticField", cam.transform);
        // The local z of 10 puts the joystick field on the z = 0 plane in front of the camera.
        field.AddComponent<RectTransform>().localPosition = new Vector3(0, 0, 10);
        GameObject borders = Obj("JoyBorders", field.transform);
        borders.AddComponent<RectTransform>();
        GameObject stick = Obj("Joystick", field.transform);
        stick.AddComponent<RectTransform>();
        Joystic joystic = stick.AddComponent<Joystic>();
        joystic.radius = 1;
        joystic.borders = borders;
        field.AddComponent<JoysticField>().joystic = stick;
        input.joystick = stick;
        // The stick's borders are the JoyBorders child, while ButtonInput's joyBorders gets the
        // whole field object.
        input.joyBorders = field;

        root.SetActive(true);
        cam.SetActive(true);
    }

    // A scene of tagged objects laid out like the first level, with the level editor's scripts.
    static void BuildEditor()
    {
        // Uses the first level in LoadLevels' order; an empty Levels folder makes this index
        // throw.
        LevelCoords level = LoadLevels()[0].Value;
        GameObject root = Root("Editor");
        root.AddComponent<MenuNavigation>();
        LevelCreator creator = root.AddComponent<LevelCreator>();
        creator.startFrom = level.START_FROM_VECTOR;
        creator.endAt = level.END_AT_VECTOR;
        creator.targetGemsAmount = level.targetGemsAmount;
        creator.levelName = "04 Edited";
        root.AddComponent<OpenerTest>().level = level;
        // The i-th tag pairs with the i-th List<Vector2> field of LevelCoords, in the order
        // GetFields returns them.
        string[] tags = { "Drop", "Gem", "Cloud", "ThunderableCloud", "Block", "Ice", "Star", "leftRightPipe", "topBotPipe", "rightLeftPipe",
            "botTopPipe", "horPipe", "verPipe", "4pipe", "DroppingBomb", "EatableBomb", "DistanceBomb", "Terminal", "Enemy" };
        FieldInfo[] lists = typeof(LevelCoords).GetFields().Where(f => f.FieldType == typeof(List<Vector2>)).ToArray();
        for (int i = 0; i < tags.Length; i++)
        {
            foreach (Vector2 at in (List<Vector2>)lists[i].GetValue(level))
            {
                // One child per listed position, named after its tag.
                Obj(tags[i], root.transform).transform.position = at;
            }
        }
        Obj("Player", root.transform).transform.position = level.playerPos;
        Obj("Door", root.transform).transform.position = level.doorPos;
        // Every child, including Player and Door, gets a tag equal to its name.
        foreach (Transform t in Enumerable.Range(0, root.transform.childCount).Select(root.transform.GetChild))
        {
            t.gameObject.tag = t.gameObject.name;
        }
        root.SetActive(true);
    }
}
