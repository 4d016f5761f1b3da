// Stand-in for the engine's scene and prefab assets: builds in code only the objects, components,
// children and serialized fields that the scripts look up. Art is blank.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Names under which Boot registers the scene builders; Program starts with Main unless it is
    /// given another name.
    /// </summary>
    public const string Main = "MainScene", Booster = "BoosterScene", Gameplay = "GameplayScene", Shop = "ShopScene",
        Tournament = "TournamentScene", AdsTest = "AdsTester";

    /// <summary>The player settings: the app's version and its store page.</summary>
    public const string AppVersion = "1.9", DownloadPage = "https://play.google.com/store/apps";

    /// <summary>What covers the screen when shown, topmost first: taps reach only what is inside it.</summary>
    public static readonly List<GameObject> Overlays = new List<GameObject>();

    /// <summary>
    /// Prefix for configuration assets loaded through Kit.Load, as in Config plus "ShopConfig".
    /// </summary>
    const string Config = "Data/Configurations/";

    /// <summary>
    /// Registers the prefabs first, then one builder per scene name, which makes that scene's
    /// objects when the scene loads.
    /// </summary>
    public static void Boot()
    {
        RegisterPrefabs();
        EngineLoop.RegisterScene(Main, () =>
        {
            // The objects kept across scenes are built only while no UserDataManager exists.
            // Coming back to the main scene therefore adds no second set and does not append the
            // overlays again.
            if (Object.FindObjectOfType<UserDataManager>() == null) BuildPersistent();
            BuildMain();
        });
        EngineLoop.RegisterScene(Booster, BuildBooster);
        EngineLoop.RegisterScene(Gameplay, BuildGameplay);
        EngineLoop.RegisterScene(Shop, BuildShop);
        EngineLoop.RegisterScene(Tournament, BuildTournament);
        // The ads test scene holds only a camera and the AdsTester object.
        EngineLoop.RegisterScene(AdsTest, () =>
        {
            Kit.Camera("Main Camera");
            new GameObject("AdsTester").AddComponent<AdsTester>();
        });
    }

    /// <summary>
    /// Reads the step texts for one part from Resources/Data/Tutorial/TutorialSteps.json beside the
    /// program; "run" and "booster" are the parts used. A missing file throws, and a missing key
    /// gives a null token that fails on ToObject.
    /// </summary>
    static string[] TutorialTexts(string part)
    {
        var file = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Data", "Tutorial", "TutorialSteps.json");
        return JObject.Parse(File.ReadAllText(file))[part].ToObject<string[]>();
    }

    /// <summary>
    /// DontDestroyOnLoad keeps the object when the next scene loads, so these managers outlive the
    /// scene that built them.
    /// </summary>
    static GameObject Keep(string name)
    {
        var go = Kit.Obj(name);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    /// <summary>The objects that live across scenes, built with the main scene the first time it loads.</summary>
    static void BuildPersistent()
    {
        Keep("UserDataManager").AddComponent<UserDataManager>();
        Keep("FriendBoosterManager").AddComponent<FriendBoosterManager>();
        // Four worlds in a fixed order, loaded by name from Data/Worlds, plus the separate
        // tournament world.
        Keep("WorldManager").AddComponent<WorldManager>()
            .Set("worlds", new[] { "SkyIslands", "FrozenPeaks", "LavaCaves", "CloudCastle" }.Select(w => Kit.Load<WorldScriptableObject>("Data/Worlds/" + w)).ToList())
            .Set("tournamentWorld", Kit.Load<WorldScriptableObject>("Data/Worlds/TournamentArena"));
        Keep("PurchaseManager").AddComponent<PurchaseManager>();
        Keep("IronSourceManager").AddComponent<IronSourceManager>();
        Keep("AppnextManager").AddComponent<AppnextManager>().Set("placementId", "appnext-placement");
        Keep("ScreenManager").AddComponent<ScreenManager>();
        Keep("VersionChecker").AddComponent<VersionChecker>().Set("downloadPageUrl", DownloadPage);
        Keep("GooglePlayServicesManager").AddComponent<GooglePlayServicesManager>();
        Keep("AchievementManager").AddComponent<AchievementManager>();
        Keep("ATNetwork").AddComponent<ATNetwork>();
        Keep("NotificationTest").AddComponent<NotificationTest>();

        // The popup and its panel are built under the popup manager, inactive. The OK and cancel
        // labels are found with includeInactive for that reason.
        var popupManager = Keep("GenericPopupManager").AddComponent<GenericPopupManager>();
        var popup = Kit.Obj("Popup", popupManager.gameObject, false);
        popup.AddComponent<Canvas>();
        Kit.Anim(popup);
        var panel = popup.AddComponent<GenericPopupPanel>();
        panel.titleText = Kit.Label(popup, "PopupTitle");
        panel.messageText = Kit.Label(popup, "PopupMessage");
        panel.image = Kit.Img(popup, "PopupImage");
        panel.coinIcon = Kit.Img(popup, "PopupCoinIcon");
        panel.shineRay = Kit.Obj("PopupShine", popup);
        panel.okText = Kit.Btn(popup, "PopupOkButton", "OK", panel.OnOkClick).GetComponentInChildren<Text>(true);
        panel.cancelText = Kit.Btn(popup, "PopupCancelButton", "CANCEL", panel.Close).GetComponentInChildren<Text>(true);
        Kit.Btn(popup, "PopupCloseButton", "X", panel.Close);
        popupManager.Set("popupPanel", panel).Set("popupMessages", Kit.Load<PopupMessagesConfig>(Config + "PopupMessages"));

        // The loading screen is a child of the kept LoadingPanel object, so it travels between
        // scenes with it.
        var loading = Keep("LoadingPanel");
        var loadingScreen = Kit.Obj("LoadingScreen", loading);
        loading.AddComponent<LoadingPanel>().Set("loadingScreen", loadingScreen).Set("loadingText", Kit.Label(loadingScreen, "LoadingText"));
        // The popup goes in before the loading screen because the list is read topmost first, so a
        // showing popup stays tappable over the loading screen.
        Overlays.Add(popup);
        Overlays.Add(loadingScreen);
    }

    /// <summary>
    /// Builds the navigation bar. The back button is active only when a back handler is given, so
    /// the main scene's bar has none showing. The back and free-coin buttons are stored as their
    /// Image components. The coin container gets a Button with no listener, plus an Animator.
    /// </summary>
    static NavigationPanel Nav(GameObject parent, UnityEngine.Events.UnityAction onBack = null)
    {
        var go = Kit.Obj("NavigationPanel", parent);
        Kit.Anim(go);
        go.AddComponent<GraphicRaycaster>();
        var nav = go.AddComponent<NavigationPanel>();
        nav.mainBackground = go.AddComponent<Image>();
        nav.backButton = Kit.Btn(go, "BackButton", "BACK", onBack, onBack != null).GetComponent<Image>();
        nav.freeCoinButton = Kit.Btn(go, "FreeCoinButton", "FREE COINS", nav.OnFreeCoinButtonClick).GetComponent<Image>();
        nav.coinContainer = Kit.Img(go, "CoinContainer");
        nav.coinContainer.gameObject.AddComponent<Button>();
        Kit.Anim(nav.coinContainer.gameObject);
        nav.coinIcon = Kit.Img(nav.coinContainer.gameObject, "CoinIcon");
        nav.coinText = Kit.Label(nav.coinContainer.gameObject, "CoinText");
        return nav;
    }

    /// <summary>
    /// Builds an inactive options panel with two sliders and a close button; inside a run it adds
    /// retry and exit, elsewhere a credits button.
    /// </summary>
    static OptionsPanel Options(GameObject parent, bool inRun)
    {
        var go = Kit.Obj("OptionsPanel", parent, false);
        Kit.Anim(go);
        var options = go.AddComponent<OptionsPanel>();
        options.musicSlider = Kit.Obj("MusicSlider", go).AddComponent<Slider>();
        options.soundFxSlider = Kit.Obj("SoundSlider", go).AddComponent<Slider>();
        Kit.Btn(go, "CloseOptionsButton", "CLOSE", options.Close);
        if (inRun)
        {
            Kit.Btn(go, "RetryButton", "RETRY", options.Retry);
            Kit.Btn(go, "ExitButton", "EXIT", options.Exit);
        }
        else
        {
            Kit.Btn(go, "CreditsButton", "CREDITS", options.ViewCredits);
        }
        return options;
    }

    /// <summary>
    /// Each menu scene gets a fresh camera tagged MainCamera and a canvas with an enabled
    /// GraphicRaycaster, which CanTap checks on the way up from each button.
    /// </summary>
    static GameObject Canvas(string name)
    {
        Kit.Camera("Main Camera");
        var canvas = Kit.Obj(name);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();
        return canvas;
    }

    /// <summary>
    /// One label per step text, named by its position: three texts give TutorialStep0,
    /// TutorialStep1 and TutorialStep2.
    /// </summary>
    static GameObject[] Holders(GameObject parent, string part)
    {
        return TutorialTexts(part).Select((text, i) => Kit.Label(parent, "TutorialStep" + i, text).gameObject).ToArray();
    }

    static void BuildMain()
    {
        var canvas = Canvas("MainCanvas");
        var screen = canvas.AddComponent<MainScreen>();
        var home = Kit.Obj("HomePanel", canvas);
        Kit.Anim(home);
        home.AddComponent<GraphicRaycaster>();
        var options = Options(canvas, false);
        var worlds = WorldSelect(canvas);
        Kit.Btn(home, "PlayButton", "PLAY", screen.OnPlayClick);
        Kit.Btn(home, "ShopButton", "SHOP", screen.OnShopClick);
        Kit.Btn(home, "OptionsButton", "OPTIONS", options.Show);
        // The worlds button shows the world panel by activating it, and that panel's BACK button
        // hides it again.
        Kit.Btn(home, "WorldsButton", "WORLDS", () => worlds.SetActive(true));
        var credits = Kit.Obj("CreditsPanel", canvas, false);
        Kit.Label(credits, "CreditsText", "A game made with friends. Thanks for playing!");
        Kit.Btn(credits, "CloseCreditsButton", "BACK", () => credits.SetActive(false));
        screen.Set("homePanel", home.AddComponent<HomePanel>()).Set("navPanel", Nav(canvas)).Set("creditsPanel", credits);
        TournamentPanel(canvas, true);
    }

    /// <summary>
    /// Builds one button per world listed in SelectWorldsConfig, named "World_" plus the world's
    /// code. Each button has one image per state and carries that world's config entry.
    /// </summary>
    static GameObject WorldSelect(GameObject parent)
    {
        var go = Kit.Obj("WorldSelectPanel", parent, false);
        Kit.Anim(go);
        var panel = go.AddComponent<WorldSelectPanel>();
        panel.descriptionText = Kit.Label(go, "WorldDescription");
        panel.container = Kit.Obj("Worlds", go);
        panel.selectWorldsConfig = Kit.Load<SelectWorldsConfig>(Config + "SelectWorldsConfig");
        foreach (var world in panel.selectWorldsConfig.worlds)
        {
            var b = Kit.Obj("World_" + world.code, panel.container);
            b.AddComponent<Button>();
            var button = b.AddComponent<WorldSelectButton>();
            button.selectableWorld = Kit.Img(b, "Selectable");
            button.activeWorld = Kit.Img(b, "Active");
            button.unlockableWorld = Kit.Img(b, "Unlockable");
            button.noKeyWorld = Kit.Img(b, "NoKey");
            button.disabledWorld = Kit.Img(b, "Disabled");
            button.titleText = Kit.Label(b, "WorldTitle");
            button.costContainer = Kit.Img(b, "WorldCost");
            button.costText = Kit.Label(button.costContainer.gameObject, "WorldCostText");
            button.config = world;
        }
        Kit.Btn(go, "CloseWorldsButton", "BACK", () => go.SetActive(false));
        return go;
    }

    /// <summary>
    /// Builds the leaderboard and name-entry panels for either the main screen or the tournament
    /// scene. TournamentPanelMainScreen fits the TournamentPanel variable, and Kit.Set walks base
    /// types, so one chain fills the inherited fields of both. The main-screen variant gets name
    /// submit and close buttons, the other a home button.
    /// </summary>
    static void TournamentPanel(GameObject parent, bool onMainScreen)
    {
        var go = Kit.Obj("TournamentPanel", parent);
        Kit.Anim(go);
        var panel = onMainScreen ? go.AddComponent<TournamentPanelMainScreen>() : go.AddComponent<TournamentPanel>();
        var scroll = Kit.Obj("Leaderboard", go);
        var content = Kit.Obj("LeaderboardContent", scroll);
        scroll.AddComponent<ScrollRect>().content = (RectTransform)content.transform;
        // This single row is the template handed over as the detail-row prefab; its image is
        // disabled and it is sized 600 by 80.
        var row = Kit.Obj("LeaderboardRow", content);
        row.AddComponent<Image>().enabled = false;
        ((RectTransform)row.transform).sizeDelta = new Vector2(600, 80);
        Kit.Label(Kit.Obj("Rank", row), "RankText");
        var prize = Kit.Obj("Prize", row);
        Kit.Img(prize, "PrizeIcon");
        Kit.Label(prize, "PrizeAmount");
        Kit.Label(Kit.Obj("Name", row), "PlayerName");
        Kit.Label(Kit.Obj("Score", row), "PlayerScore");
        var overlay = Kit.Obj("TournamentOverlay", go);
        Kit.Label(overlay, "TournamentOverlayText");
        var details = Kit.Obj("TournamentDetails", go);
        // The name-entry panel starts inactive, with its input field inside.
        var namePanel = Kit.Obj("EnterNamePanel", go, false);
        Kit.Label(namePanel, "EnterNameText", "ENTER YOUR NAME");
        panel.Set("tournamentScrollBG", scroll).Set("tournamentPlayerDetailPanelPrefab", row).Set("tournamentDetails", new[] { details })
            .Set("overlayWarningGameObject", overlay).Set("overlayLoadingImage", Kit.Obj("TournamentLoadingImage", overlay))
            .Set("tournamentScrollContent", content.transform).Set("tournamentTitle", Kit.Label(go, "TournamentTitle"))
            .Set("tournamentEndDate", Kit.Label(details, "TournamentEndDate", "ENDS IN "))
            .Set("tournamentPlayButton", Kit.Btn(go, "TournamentPlayButton", "PLAY TOURNAMENT", panel.PlayMatch))
            .Set("enterPlayerNamePanel", namePanel).Set("enterNameInputField", Kit.Obj("NameInput", namePanel).AddComponent<InputField>());
        if (panel is TournamentPanelMainScreen main)
        {
            Kit.Btn(namePanel, "SubmitNameButton", "OK", main.OnRegisterNameClick);
            Kit.Btn(namePanel, "CloseNameButton", "CLOSE", main.OnCloseEnterNameClick);
        }
        else
        {
            panel.Set("tournamentHomeButton", Kit.Btn(go, "TournamentHomeButton", "HOME", panel.BackToMainScreen));
        }
        go.AddComponent<ATSampleFlow>();

        // The full and mini prizes panels each hold a template row inside their own scroll
        // content. The PRIZES button in the details area opens the full panel.
        var infoGo = Kit.Obj("AdditionalInfo", go);
        var info = infoGo.AddComponent<AdditionalInfoPanel>();
        var prizes = Kit.Obj("PrizesPanel", infoGo);
        var prizesContent = Kit.Obj("PrizesContent", prizes);
        Kit.Btn(prizes, "ClosePrizesButton", "CLOSE", info.Close);
        var mini = Kit.Obj("MiniPrizesPanel", infoGo);
        var miniContent = Kit.Obj("MiniPrizesContent", mini);
        info.Set("additionalInfoPanel", prizes).Set("miniAdditionalInfoPanel", mini)
            .Set("prizesPanelDetailsPrefab", PrizeRow(prizesContent)).Set("prizesMiniPanelDetailsPrefab", PrizeRow(miniContent))
            .Set("additionalInfoScrollContent", prizesContent.transform).Set("additionalMiniInfoScrollContent", miniContent.transform)
            .Set("additionalInfoTournamentTitle", Kit.Label(prizes, "PrizesTitle")).Set("titleText", Kit.Label(mini, "MiniPrizesTitle"));
        Kit.Btn(details, "PrizesButton", "PRIZES", info.ShowAdditionalInfoPanel);
    }

    static GameObject PrizeRow(GameObject content)
    {
        var row = Kit.Obj("PrizeRow", content);
        var inner = Kit.Obj("PrizeRowContent", row);
        Kit.Label(inner, "PrizeRank");
        Kit.Img(inner, "PrizeIcon");
        Kit.Label(inner, "PrizeText");
        return row;
    }

    /// <summary>
    /// Builds the booster screen: navigation with a back handler, play and compete buttons, five
    /// friend boosters, and a tutorial. The tutorial's "next" object is a plain pointer with no
    /// Button.
    /// </summary>
    static void BuildBooster()
    {
        var canvas = Canvas("BoosterCanvas");
        var screen = canvas.AddComponent<UI.BoosterScreen>();
        screen.navPanel = Nav(canvas, screen.OnBackClick);
        screen.view.playButton = Kit.Btn(canvas, "PlayButton", "PLAY", screen.OnPlayClick);
        screen.view.competeButton = Kit.Btn(canvas, "CompeteButton", "COMPETE", screen.OnPlayTournamentClick);
        var boosters = Kit.Obj("FriendBoosters", canvas);
        boosters.AddComponent<FriendBoosterController>()
            .Set("boosterDescription", Kit.Label(boosters, "BoosterDescription"))
            .Set("moreCoin", BoosterElement(boosters, "MoreCoinsBooster")).Set("morePower", BoosterElement(boosters, "MorePowerBooster"))
            .Set("shield", BoosterElement(boosters, "ShieldBooster")).Set("fullPower", BoosterElement(boosters, "FullPowerBooster"))
            .Set("moreHealth", BoosterElement(boosters, "MoreHealthBooster"))
            .Set("boosterButtonHitParticleConfig", Kit.Load<ButtonHitParticleConfig>(Config + "AttackButtonHitParticleConfig"));
        var tutorial = Kit.Obj("BoosterTutorial", canvas);
        var tutorialScreen = tutorial.AddComponent<TutorialBoosterScreen>();
        tutorialScreen.tutorialHolders = Holders(tutorial, "booster");
        // Every booster tutorial step is hidden at build time, unlike the gameplay tutorial's
        // steps, which are left active.
        foreach (var holder in tutorialScreen.tutorialHolders) holder.SetActive(false);
        tutorialScreen.nextTutorialButton = Kit.Obj("TutorialPointer", tutorial);
    }

    /// <summary>
    /// Builds one booster tile. The root holds the image and the button. A cost badge holds the
    /// cost text and the coin. A check mark and an inactive sparkle sit beside them.
    /// </summary>
    static FriendBoosterUIElement BoosterElement(GameObject parent, string name)
    {
        var go = Kit.Obj(name, parent);
        var element = go.AddComponent<FriendBoosterUIElement>();
        element.myTransform = go.transform;
        element.image = go.AddComponent<Image>();
        element.button = go.AddComponent<Button>();
        var badge = Kit.Img(go, "CostBadge");
        element.costLayoutGroup = badge.gameObject.AddComponent<HorizontalLayoutGroup>();
        element.costText = Kit.Label(badge.gameObject, name + "Cost");
        element.coinImageGameObject = Kit.Obj("Coin", badge.gameObject);
        element.check = Kit.Img(go, "Check").gameObject;
        element.particle = Kit.Obj("Sparkle", go, false);
        return element;
    }

    /// <summary>
    /// Builds the shop with a single entry under ShopEntries, set on the panel as its entry button;
    /// the navigation back button calls the shop panel's OnBack.
    /// </summary>
    static void BuildShop()
    {
        var canvas = Canvas("ShopCanvas");
        var screen = canvas.AddComponent<UI.ShopScreen>();
        var go = Kit.Obj("ShopPanel", canvas);
        Kit.Anim(go);
        var shop = go.AddComponent<ShopPanel>();
        screen.Set("navPanel", Nav(canvas, shop.OnBack));
        shop.titleText = Kit.Label(go, "ShopTitle");
        shop.descriptionText = Kit.Label(go, "ShopDescription");
        shop.container = Kit.Obj("ShopEntries", go);
        shop.shopConfig = Kit.Load<ShopConfig>(Config + "ShopConfig");
        var entry = Kit.Obj("ShopEntry", shop.container);
        var button = entry.AddComponent<ShopEntryButton>();
        button.entryButton = entry.AddComponent<Button>();
        button.container = entry.AddComponent<Image>();
        button.titleText = Kit.Label(entry, "EntryTitle");
        button.spriteImage = Kit.Img(entry, "EntrySprite");
        button.costContainer = Kit.Img(entry, "EntryCost");
        button.costText = Kit.Label(button.costContainer.gameObject, "EntryCostText");
        button.coinIcon = Kit.Img(button.costContainer.gameObject, "EntryCoinIcon");
        shop.shopEntryButton = button;
    }

    /// <summary>
    /// The tournament scene has navigation whose back button calls the screen's OnBackClick, and
    /// the leaderboard panel in its non-main variant, which has a home button.
    /// </summary>
    static void BuildTournament()
    {
        var canvas = Canvas("TournamentCanvas");
        var screen = canvas.AddComponent<TournamentScreen>();
        screen.Set("navPanel", Nav(canvas, screen.OnBackClick));
        TournamentPanel(canvas, false);
    }
}
