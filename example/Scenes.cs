using I2.Loc;
using TMPro;
using UnityEngine;
using Dig.Common;
using static Dig.Example.SceneKit;

namespace Dig.Example
{
    /// <summary>
    /// The scenes the game loads, built as their scene files would hold them: objects, components,
    /// serialized fields, tags and button names. The level-play scenes hold no script of the
    /// game's and are not registered, so loading one stays a request.
    /// </summary>
    public static class Scenes
    {
        public const string Splash = "SplashScene";
        public const string Menu = "MenuScene";

        public static void Register()
        {
            // Both scenes are registered before Program loads the splash scene.
            StandIn.Host.RegisterScene(Splash, BuildSplash);
            StandIn.Host.RegisterScene(Menu, BuildMenu);
        }

        #region Splash and persistent objects

        private static void BuildSplash()
        {
            // The persistent objects come first, so their registrar wakes before anything else.
            BuildPersistentObjects();

            GameObject camera = Node("SplashCamera");
            tk2dCamera splashCamera = Add<tk2dCamera>(camera);
            // The splash screen is given the camera made just above, and the logo is a child of
            // that camera.
            Add<SplashScreen>(Node("SplashScreen")).MainCamera = splashCamera;
            Sprite("SplashLogo", camera, "Splash_Logo");
        }

        private static void BuildPersistentObjects()
        {
            GameObject root = Node("PersistentObjects");
            // Every screen built below hangs under this root and reaches the registrar through its
            // fields.
            PersistentObjects registrar = Add<PersistentObjects>(root);

            GameObject loading = Node("LoadingScreen", root);
            registrar.LoadingScreen = Add<LoadingScreen>(loading);
            registrar.LoadingScreen.Cover = Sliced("LoadingCover", loading, "Loading_Background");

            GameObject help = Node("HelpMenu", root);
            registrar.HelpScreen = Add<HelpMenu>(help);
            registrar.HelpScreen.PopupScript = Popup("HelpPopup", help);

            registrar.AchievementsScreen = BuildAchievements(root);
            BuildAchievementUnlock(root);
            registrar.ShopScreen = BuildShop(root);

            GameObject audio = Node("GameAudioManager", root);
            registrar.GameAudioManager = Add<GameAudioManager>(audio);
            registrar.GameAudioManager.MusicSource = Add<AudioSource>(Node("Music", audio));
            registrar.GameAudioManager.SoundSource = Add<AudioSource>(Node("Sounds", audio));
            // One blank clip per enum name, in the order Enum.GetNames returns them, which is
            // sorted by underlying value. Adding a name to one of these enums adds a clip here
            // with no other change.
            registrar.GameAudioManager.MenuSounds = Clips(System.Enum.GetNames(typeof(GameAudioManager.MenuSoundEffect)));
            registrar.GameAudioManager.GameSounds = Clips(System.Enum.GetNames(typeof(GameAudioManager.GameSoundEffect)));
            registrar.GameAudioManager.MusicTracks = Clips(System.Enum.GetNames(typeof(GameAudioManager.MusicTrack)));

            registrar.SocialUtils = Add<SocialUtils>(Node("SocialUtils", root));

            GameObject banner = Node("HouseBanner", root);
            // Wire returns the component, so the calls chain. Its names are plain strings that the
            // compiler does not check against the component.
            registrar.AdDefault = Add<AdDefault>(banner)
                .Wire("Anchor", Add<tk2dCameraAnchor>(banner))
                .Wire("Banner_Blank", Sprite("Banner_Blank", banner, "Banner_Blank").gameObject)
                .Wire("Banner_01", Add<tk2dButton>(Sprite("Banner_01", banner, "Banner_House_01").gameObject))
                .Wire("Banner_02", Add<tk2dButton>(Sprite("Banner_02", banner, "Banner_House_02").gameObject));

            registrar.IAPManager = Add<IAPManager>(Node("IAPManager", root));
            registrar.AdManager = Add<AdManager>(Node("AdManager", root));
        }

        /// <summary>Blank placeholder clips, one per sound or track name.</summary>
        private static AudioClip[] Clips(string[] names)
        {
            AudioClip[] clips = new AudioClip[names.Length];
            for (int i = 0; i < names.Length; i++)
                clips[i] = new AudioClip { name = names[i] };
            return clips;
        }

        private static AchievementsScreen BuildAchievements(GameObject root)
        {
            GameObject screen = Node("AchievementsScreen", root);
            AchievementsScreen achievements = Add<AchievementsScreen>(screen);
            achievements.PopupScript = Popup("AchievementsPopup", screen);
            GameObject popup = achievements.PopupScript.gameObject;
            // Button's third argument is the tag shared by one screen's buttons. The name is what
            // the press command takes.
            Button("Achievements_Close", popup, "AchievementButton", "Menu_Button_Close");
            GameObject scroll = Node("AchievementsScroll", popup);
            achievements.MenuScroll = Add<MenuScroll>(scroll);
            achievements.AchievementCardParent = Node("AchievementCards", scroll).transform;

            // The card and its bottom border are prefabs, not scene objects. The screen reaches
            // them only through its Prefab_ fields.
            GameObject card = StandIn.Host.Prefab("AchievementCard");
            AchievementCardScript cardScript = Add<AchievementCardScript>(card);
            Sliced("CardBackground", card, "Achievements_Card");
            cardScript.CardTitle = Label("CardTitle", card);
            cardScript.AchievementDescription = Label("CardDescription", card);
            cardScript.CardIcon = Sprite("CardIcon", card);
            cardScript.IconBorder = Sprite("IconBorder", card, "Achievements_Border");
            GameObject border = StandIn.Host.Prefab("AchievementCardBottomBorder");
            Add<tk2dSprite>(border).SetSprite("Achievements_Card_Bottom");
            cardScript.Prefab_BottomBorder = border;
            achievements.Prefab_AchievementCard = card;
            return achievements;
        }

        private static void BuildAchievementUnlock(GameObject root)
        {
            GameObject unlock = Node("AchievementUnlock", root);
            AchievementScript script = Add<AchievementScript>(unlock);
            script.AchievementBackground = Sliced("AchievementBackground", unlock, "Achievements_Popup");
            script.AchievementHeading = Text("AchievementHeading", unlock);
            script.AchievementNameLocalise = Label("AchievementName", unlock);
            // Both fields land on one object: the name label, and the TextMeshPro on that label's
            // own object.
            script.AchievementName = script.AchievementNameLocalise.GetComponent<TextMeshPro>();
            script.AchievementIcon = Sprite("AchievementIcon", unlock);
        }

        private static ShopScreen BuildShop(GameObject root)
        {
            GameObject screen = Node("ShopScreen", root);
            ShopScreen shop = Add<ShopScreen>(screen);

            // ShopPopup holds the shop's main page. The price buttons and SafeScreen are its
            // children, so they are never active in the hierarchy while it is inactive.
            PopupDialog popup = Popup("ShopPopup", screen);
            GameObject main = popup.gameObject;
            Button("Shop_Close", main, "ShopButton", "Menu_Button_Close");
            Button("Shop_RestorePurchases", main, "ShopButton", "Menu_Button_Grey");
            tk2dButton safeButton = Button("Shop_Safe", main, "ShopButton", "Shop_Safe");
            Button("Shop_SupportForum", main, "ShopButton", "Menu_Button_Grey");
            Button("Shop_JewellerInfo", main, "ShopButton", "Shop_Info");
            shop.Wire("popupScript", popup)
                .Wire("SafeButton", safeButton.gameObject)
                .Wire("RemoveAdsBadge", Sprite("RemoveAdsBadge", main, "Shop_Badge_RemoveAds").gameObject);
            // Four diamond packs. For i = 2 this makes button Shop_Diamonds2 and wires
            // Diamonds2PriceLabel and Diamonds2PriceLabelBackup, both texts being children of that
            // button.
            for (int i = 1; i <= 4; i++)
            {
                tk2dButton buy = Button("Shop_Diamonds" + i, main, "ShopButton", "Menu_Button_Green");
                shop.Wire("Diamonds" + i + "PriceLabel", Text("Diamonds" + i + "Price", buy.gameObject))
                    .Wire("Diamonds" + i + "PriceLabelBackup", Text("Diamonds" + i + "PriceBackup", buy.gameObject));
            }
            // Uses SlicedButton because the next line wires this button's tk2dSlicedSprite.
            tk2dButton jeweller = SlicedButton("Shop_Jeweller", main, "ShopButton", "Menu_Button_Green");
            shop.Wire("JewellerButtonSprite", jeweller.GetComponent<tk2dSlicedSprite>())
                .Wire("JewellerPriceLabel", Text("JewellerPrice", jeweller.gameObject))
                .Wire("JewellerPriceLabelBackup", Text("JewellerPriceBackup", jeweller.gameObject));

            GameObject safe = Node("SafeScreen", main);
            shop.Wire("SafeScreen", safe);
            Button("Safe_Facebook", safe, "ShopButton", "Menu_Button_Facebook");
            Button("Safe_CodeSubmit", safe, "ShopButton", "Menu_Button_Green");
            Button("Safe_Back", safe, "ShopButton", "Menu_Button_Back");
            for (int i = 1; i <= 3; i++)
            {
                GameObject dial = Node("Safe_Dial" + i, safe);
                Add<tk2dSprite>(dial).SetSprite("Shop_Safe_Dial");
                Add<tk2dButton>(dial);
                SafeDial safeDial = Add<SafeDial>(dial);
                // Each dial's number starts at "0".
                safeDial.NumberLabel = Text("Safe_Dial" + i + "Number", dial, "0");
                shop.Wire("SafeDial" + i, safeDial);
            }

            // A second popup beside ShopPopup, so its visibility does not follow the main page.
            PopupDialog dialog = Popup("ShopDialog", screen);
            Button("Shop_DialogClose", dialog.gameObject, "ShopButton", "Menu_Button_Close");
            GameObject invalidCode = Node("Dialog_InvalidSafeCode", dialog.gameObject);
            shop.Wire("shopDialog", dialog)
                .Wire("Dialog_InvalidSafeCode", invalidCode)
                .Wire("InvalidCodeText", Label("InvalidCodeText", invalidCode));

            // iapDialog is set directly. The price labels inside the IAP dialog are wired onto the
            // shop, not the dialog.
            shop.iapDialog = BuildIAPDialog(screen, shop);
            return shop;
        }

        private static ShopIAPDialog BuildIAPDialog(GameObject screen, ShopScreen shop)
        {
            GameObject holder = Node("IAPDialog", screen);
            ShopIAPDialog dialog = Add<ShopIAPDialog>(holder);
            dialog.PopupScript = Popup("IAPPopup", holder);
            GameObject popup = dialog.PopupScript.gameObject;
            Button("IAPDialog_Close", popup, "ShopButton", "Menu_Button_Close");
            dialog.Background_Small = Sliced("Background_Small", popup, "Menu_Popup_Small").gameObject;
            dialog.Background_Large = Sliced("Background_Large", popup, "Menu_Popup_Large").gameObject;
            dialog.Background_ExtraLarge = Sliced("Background_ExtraLarge", popup, "Menu_Popup_ExtraLarge").gameObject;

            dialog.Result_General = Node("Result_General", popup);
            dialog.ResultGeneralTitle = Label("ResultGeneralTitle", dialog.Result_General);
            dialog.ResultGeneralDesc = Label("ResultGeneralDesc", dialog.Result_General);
            dialog.Success_General = Node("Success_General", popup);
            dialog.SuccessGeneralTitle = Label("SuccessGeneralTitle", dialog.Success_General);
            dialog.SuccessGeneralDesc = Text("SuccessGeneralDesc", dialog.Success_General);
            dialog.Result_Failed = Node("Result_Failed", popup);
            Sprite("FailedIcon", dialog.Result_Failed, "Shop_Failed");

            dialog.Shop_IAPDialog_JewellerIAP = Node("Shop_IAPDialog_JewellerIAP", popup);
            tk2dButton buyJeweller = Button("Shop_IAPDialog_Jeweller", dialog.Shop_IAPDialog_JewellerIAP, "ShopButton", "Menu_Button_Green");
            dialog.Shop_IAPDialog_JewellerIAP_BuyButton = buyJeweller.gameObject;
            dialog.Shop_IAPDialog_JewellerIAP_RemovesAdsBadge = Sprite("RemovesAdsBadge", dialog.Shop_IAPDialog_JewellerIAP, "Shop_Badge_RemoveAds").gameObject;
            shop.Wire("PopupJewellerPriceLabel", Text("PopupJewellerPrice", buyJeweller.gameObject))
                .Wire("PopupJewellerPriceLabelBackup", Text("PopupJewellerPriceBackup", buyJeweller.gameObject));
            // Two special offers. i = 1 fills Shop_IAPDialog_Special1IAP and i = 2 fills
            // Shop_IAPDialog_Special2IAP; each wires its PopupSpecial price label and backup onto
            // the shop.
            for (int i = 1; i <= 2; i++)
            {
                GameObject offer = Node("Shop_IAPDialog_Special" + i + "IAP", popup);
                tk2dButton buy = Button("Shop_IAPDialog_Special" + i, offer, "ShopButton", "Menu_Button_Green");
                shop.Wire("PopupSpecial" + i + "PriceLabel", Text("PopupSpecial" + i + "Price", buy.gameObject))
                    .Wire("PopupSpecial" + i + "PriceLabelBackup", Text("PopupSpecial" + i + "PriceBackup", buy.gameObject));
                if (i == 1)
                    dialog.Shop_IAPDialog_Special1IAP = offer;
                else
                    dialog.Shop_IAPDialog_Special2IAP = offer;
            }

            dialog.StarEffect1 = Effect("StarEffect1", popup);
            dialog.StarEffect2 = Effect("StarEffect2", popup);
            dialog.Diamonds_XS = Effect("Diamonds_XS", popup);
            dialog.Diamonds_S = Effect("Diamonds_S", popup);
            dialog.Diamonds_M = Effect("Diamonds_M", popup);
            dialog.Diamonds_L = Effect("Diamonds_L", popup);
            dialog.Diamonds_XL = Effect("Diamonds_XL", popup);
            return dialog;
        }

        #endregion

        #region Menu

        private static void BuildMenu()
        {
            GameObject root = Node("Menu");
            MenuScreen menu = Add<MenuScreen>(root);
            // Program's on-screen test centres on the first active tk2dCamera that Host.Objects
            // yields, so whichever of these two comes first sets the view used.
            menu.MainCamera = Add<tk2dCamera>(Node("MainCamera", root));
            menu.BackgroundCamera = Add<tk2dCamera>(Node("BackgroundCamera", root));

            GameObject weather = Node("Weather", root);
            menu.WeatherScript = Add<WeatherScript>(weather);
            menu.WeatherScript.Sky = Sliced("Sky", weather, "Menu_Sky");
            menu.WeatherScript.Clouds = new[] { Sprite("Cloud1", weather, "Menu_Cloud_01"), Sprite("Cloud2", weather, "Menu_Cloud_02"), Sprite("Cloud3", weather, "Menu_Cloud_03") };

            menu.TitleScreen = BuildTitle(root);
            // Must run before BuildBuild below. It sets menu.BuildAlertSprite, which BuildBuild
            // takes as its alert argument; run later, BuildMenuAlert would be wired before that
            // alert exists.
            BuildMainMenu(root, menu);
            menu.Prefab_LevelButton = BuildLevelButtonPrefab();

            menu.NewsScreen = BuildNews(root);
            menu.SettingsScreen = BuildSettings(root);

            GameObject info = Node("InfoScreen", root);
            menu.InfoScreen = Add<InfoScreen>(info);
            menu.InfoScreen.PopupScript = Popup("InfoPopup", info);

            GameObject upgrades = Node("UpgradeScreen", root);
            menu.UpgradeScreen = Add<UpgradeScreen>(upgrades);
            menu.UpgradeScreen.PopupScript = Popup("UpgradePopup", upgrades);
            Button("US_Close", menu.UpgradeScreen.PopupScript.gameObject, "MainMenuButton", "Menu_Button_Close");

            menu.BuildScreen = BuildBuild(root, menu.BuildAlertSprite);

            // The unlock notice is a popup directly under the menu root, outside MainMenu, with
            // one OK button.
            menu.UnlockScreen = Popup("UnlockScreen", root);
            menu.UnlockScreenText = Label("UnlockScreenText", menu.UnlockScreen.gameObject);
            Button("Unlock_OK", menu.UnlockScreen.gameObject, "MainMenuButton", "Menu_Button_Green");

            menu.RateMeScreen = Popup("RateMeScreen", root);
            foreach (string name in new[] { "RateMe_Close", "RateMe_OK", "RateMe_Later", "RateMe_Never" })
                Button(name, menu.RateMeScreen.gameObject, "MainMenuButton", "Menu_Button_Grey");

            menu.QuitScreen = Popup("QuitScreen", root);
            foreach (string name in new[] { "QuitScreen_Close", "QuitScreen_No", "QuitScreen_Yes" })
                Button(name, menu.QuitScreen.gameObject, "MainMenuButton", "Menu_Button_Grey");
        }

        private static TitleScreen BuildTitle(GameObject root)
        {
            GameObject node = Node("TitleScreen", root);
            TitleScreen title = Add<TitleScreen>(node);
            title.SplashBackgroundSprite = Sliced("SplashBackground", node, "Title_Splash_Background");
            title.SplashSprite = Sprite("Splash", node, "Title_Splash");
            title.SplashSpriteTop = Sliced("SplashTop", node, "Title_Splash_Top");
            title.SplashSpriteBottom = Sliced("SplashBottom", node, "Title_Splash_Bottom");
            title.CopyrightSprite = Sprite("Copyright", node, "Title_Copyright");
            title.Logo = Sprite("Logo", node, "Title_Logo");
            tk2dButton play = SlicedButton("TS_StartButton", node, "MainMenuButton", "Menu_Button_Green");
            // The play button is sliced because PlayButton takes its tk2dSlicedSprite. The other
            // title buttons hand over a plain tk2dSprite.
            title.PlayButton = play.GetComponent<tk2dSlicedSprite>();
            title.PlayButtonLabel = Label("PlayLabel", play.gameObject, "Title/Start").GetComponent<TextMeshPro>();
            title.InfoSprite = Button("TS_Info", node, "MainMenuButton", "Title_Info").GetComponent<tk2dSprite>();
            title.SettingsSprite = Button("TS_Settings", node, "MainMenuButton", "Title_Settings").GetComponent<tk2dSprite>();
            title.FacebookSprite = Button("TS_Facebook", node, "MainMenuButton", "Title_Facebook").GetComponent<tk2dSprite>();
            title.TwitterSprite = Button("TS_Twitter", node, "MainMenuButton", "Title_Twitter").GetComponent<tk2dSprite>();
            title.NewsSprite = Button("TS_News", node, "MainMenuButton", "Title_News").GetComponent<tk2dSprite>();
            title.BetaLabel = Text("BetaLabel", node, "BETA");
            title.BetaLabelOutline = Text("BetaLabelOutline", node, "BETA");
            return title;
        }

        private static void BuildMainMenu(GameObject root, MenuScreen menu)
        {
            GameObject main = Node("MainMenu", root);
            menu.MainMenu = main;

            menu.StarsLabel = Text("StarsLabel", main);
            menu.StarsLabelOutline = Text("StarsLabelOutline", main);
            menu.RelicsLabel = Text("RelicsLabel", main);
            menu.RelicsLabelOutline = Text("RelicsLabelOutline", main);
            menu.DiamondsLabel = Text("DiamondsLabel", main);
            menu.DiamondsLabelOutline = Text("DiamondsLabelOutline", main);
            menu.StarsProgressSprite = Sprite("StarsProgress", main, "Menu_Stars_Progress");
            menu.ShopButton = Button("MM_Shop", main, "MainMenuButton", "Menu_Nav_Diamonds").gameObject;
            // A child of the shop button, so it is active only while that button is.
            menu.DiamondPlusSprite = Sprite("DiamondPlus", menu.ShopButton, "Menu_Nav_Plus");
            menu.ShopComingSoonLabel = Text("ShopComingSoon", main, "SOON").gameObject;

            Button("MM_Back", main, "MainMenuButton", "Menu_Nav_Back");
            Button("MM_Settings", main, "MainMenuButton", "Menu_Nav_Settings");
            GameObject upgrades = Button("MM_Upgrades", main, "MainMenuButton", "Menu_Nav_Upgrades").gameObject;
            GameObject build = Button("MM_Build", main, "MainMenuButton", "Menu_Nav_Build").gameObject;
            Button("MM_Help", main, "MainMenuButton", "Menu_Nav_Help");
            Button("MM_Achievements", main, "MainMenuButton", "Menu_Nav_Achievements");
            menu.MM_Leaderboards = Button("MM_Leaderboards", main, "MainMenuButton", "Menu_Nav_Leaderboards").gameObject;
            // Each alert is a child of its nav button and hides with it. Both alerts bounce.
            menu.UpgradeAlertSprite = Sprite("UpgradeAlert", upgrades, "Menu_Alert").gameObject;
            Add<BounceScript>(menu.UpgradeAlertSprite);
            menu.BuildAlertSprite = Sprite("BuildAlert", build, "Menu_Alert").gameObject;
            Add<BounceScript>(menu.BuildAlertSprite);

            menu.UpgradesAvailableMessageBox = Sliced("UpgradesAvailableMessage", main, "Menu_MessageBox").gameObject;
            menu.UpgradesAvailableMessageLabel = Label("UpgradesAvailableText", menu.UpgradesAvailableMessageBox);
            menu.StartHereLabel = Sprite("StartHere", main, "Menu_StartHere").gameObject;

            menu.SpecialOfferButton = Button("SpecialOfferButton", main, "MainMenuButton", "Menu_Nav_Shop").gameObject;
            Text("SpecialOfferLabel", menu.SpecialOfferButton);
            // Unlike the Button helper's buttons, this one carries a tk2dCameraAnchor and draws
            // through an icon child. Its tag is given to Node.
            GameObject video = Node("VideoOfferButton", main, "MainMenuButton");
            Add<tk2dCameraAnchor>(video);
            Sprite("VideoOfferIcon", video, "Menu_Nav_Video");
            Add<tk2dButton>(video);
            menu.VideoOfferButton = video;
            menu.BottomNav = Add<tk2dCameraAnchor>(Node("BottomNav", main));

            GameObject levels = Node("LevelButtons", main);
            menu.LevelButtonParent = levels;
            // Six pages. Page 0 is the survival page; the others get no children here.
            menu.LevelPages = new GameObject[6];
            for (int i = 0; i < 6; i++)
                menu.LevelPages[i] = Node("LevelPage" + i, levels);
            BuildSurvivalPage(menu.LevelPages[0], menu);
            menu.NextLevelEffect = Effect("NextLevelEffect", levels);

            GameObject nav = Node("LevelNav", main);
            menu.LevelNavParent = nav;
            menu.PrevLevelPageButton = Button("MM_PreviousLevelPage", nav, "MainMenuButton", "Menu_LS_Nav_Left").GetComponent<tk2dSprite>();
            menu.NextLevelPageButton = Button("MM_NextLevelPage", nav, "MainMenuButton", "Menu_LS_Nav_Right").GetComponent<tk2dSprite>();
            // One page button per page, so this length must match LevelPages. Button 0 shows the
            // survival icon, and buttons 1 to 5 show their index as a number.
            menu.LevelPageButtons = new tk2dSprite[6];
            for (int i = 0; i < 6; i++)
            {
                // Wired by MenuScreen itself, so these carry no tag.
                tk2dButton page = Button("MM_Page" + i, nav, null, "Menu_LS_Nav_Page");
                if (i == 0)
                    Sprite("SurvivalIcon", page.gameObject, "Menu_LS_Nav_Survival");
                else
                    Text("PageNumber", page.gameObject, i.ToString());
                menu.LevelPageButtons[i] = page.GetComponent<tk2dSprite>();
            }
        }

        private static void BuildSurvivalPage(GameObject page, MenuScreen menu)
        {
            menu.SurvivalTitle = Text("SurvivalTitle", page, "SURVIVAL");
            GameObject stats = Node("SurvivalStats", page);
            menu.SurvivalStats = stats;
            menu.SurvivalHighestScore = Text("SurvivalHighestScore", stats);
            menu.SurvivalHighestScoreOutline = Text("SurvivalHighestScoreOutline", stats);
            menu.SurvivalHighestScoreLabel = Text("SurvivalHighestScoreLabel", stats);
            menu.SurvivalHighestWave = Text("SurvivalHighestWave", stats);
            menu.SurvivalHighestWaveOutline = Text("SurvivalHighestWaveOutline", stats);
            menu.SurvivalHighestWaveLabel = Text("SurvivalHighestWaveLabel", stats);
            menu.SurvivalLastScore = Text("SurvivalLastScore", stats);
            menu.SurvivalLastScoreOutline = Text("SurvivalLastScoreOutline", stats);
            menu.SurvivalLastScoreLabel = Text("SurvivalLastScoreLabel", stats);
            menu.SurvivalSmallShield1 = Sprite("SurvivalSmallShield1", page);
            menu.SurvivalSmallShield2 = Sprite("SurvivalSmallShield2", page);
            menu.SurvivalUnlockLabel = Text("SurvivalUnlockLabel", page).gameObject;
            menu.SurvivalPlayNowLabel = Text("SurvivalPlayNowLabel", page).gameObject;
            menu.SurvivalDescriptionLabel = Text("SurvivalDescriptionLabel", page).gameObject;
            menu.MM_SurvivalShield = Button("MM_SurvivalShield", page, "MainMenuButton", "Menu_Survival_Shield").gameObject;
            menu.MM_Survival = Button("MM_Survival", page, "MainMenuButton", "Menu_Button_Green").gameObject;
        }

        /// <summary>
        /// A prefab, not a scene object. The menu reaches it only through Prefab_LevelButton, with
        /// three stars and a lock as children.
        /// </summary>
        private static GameObject BuildLevelButtonPrefab()
        {
            GameObject prefab = StandIn.Host.Prefab("LevelButton");
            Add<tk2dSprite>(prefab).SetSprite("Menu_LS_Level");
            Add<tk2dButton>(prefab);
            LevelButton button = Add<LevelButton>(prefab);
            button.NumberLabel = Text("Number", prefab);
            button.StarSprites = new[] { Sprite("Star1", prefab, "Menu_LS_Star").gameObject, Sprite("Star2", prefab, "Menu_LS_Star").gameObject, Sprite("Star3", prefab, "Menu_LS_Star").gameObject };
            button.LockSprite = Sprite("Lock", prefab, "Menu_LS_Lock").gameObject;
            return prefab;
        }

        private static NewsScreen BuildNews(GameObject root)
        {
            GameObject node = Node("NewsScreen", root);
            NewsScreen news = Add<NewsScreen>(node);
            news.PopupScript = Popup("NewsPopup", node);
            GameObject popup = news.PopupScript.gameObject;
            Button("NS_CloseButton", popup, "MainMenuButton", "Menu_Button_Close");
            news.NewsButtonLarge = NewsButton("NS_NewsButtonLarge", popup);
            news.NewsButton1 = NewsButton("NS_NewsButton1", popup);
            news.NewsButton2 = NewsButton("NS_NewsButton2", popup);
            return news;
        }

        private static NewsButton NewsButton(string name, GameObject popup)
        {
            GameObject node = Button(name, popup, "MainMenuButton", "News_Button").gameObject;
            NewsButton button = Add<NewsButton>(node);
            button.Label = Text(name + "Text", node);
            return button;
        }

        private static SettingsScreen BuildSettings(GameObject root)
        {
            GameObject node = Node("SettingsScreen", root);
            SettingsScreen settings = Add<SettingsScreen>(node);
            settings.popupScript = Popup("SettingsPopup", node);
            GameObject popup = settings.popupScript.gameObject;
            Label("SettingsTitle", popup, "Settings/Title");
            Button("Settings_Close", popup, "SettingsButton", "Menu_Button_Close");
            settings.SoundSprite = Button("Settings_ToggleSound", popup, "SettingsButton", "Menu_Icon_Sound_On").GetComponent<tk2dSprite>();
            settings.MusicSprite = Button("Settings_ToggleMusic", popup, "SettingsButton", "Menu_Icon_Music_On").GetComponent<tk2dSprite>();
            settings.VibrateSprite = Button("Settings_ToggleVibrate", popup, "SettingsButton", "Menu_Icon_Vibrate_On").GetComponent<tk2dSprite>();
            settings.VideoAdToggleButton = Button("Settings_ToggleVideoAds", popup, "SettingsButton", "Menu_Checkbox").gameObject;
            settings.CheckedSprite_VideoAds = Sprite("VideoAdsChecked", settings.VideoAdToggleButton, "Menu_Checkbox_Checked").gameObject;
            settings.EffectsToggleButton = Button("Settings_ToggleEffects", popup, "SettingsButton", "Menu_Checkbox").gameObject;
            settings.CheckedSprite_Effects = Sprite("EffectsChecked", settings.EffectsToggleButton, "Menu_Checkbox_Checked").gameObject;
            Button("Settings_ResetProgress", popup, "SettingsButton", "Menu_Button_Grey", "Settings/ResetProgress");
            Button("Settings_RestorePurchases", popup, "SettingsButton", "Menu_Button_Grey", "Settings/RestorePurchases");
            Label("LanguageTitle", popup, "Settings/Language");

            // LanguageButtons is filled by index and not created here, so SettingsScreen must
            // already hold an array with at least ten entries. Each language's position in this
            // list is the slot it fills.
            string[] languages = { "English", "French", "German", "Spanish", "Portuguese", "Russian", "Turkish", "ChineseSimplified", "ChineseTraditional", "Italian" };
            for (int i = 0; i < languages.Length; i++)
                settings.LanguageButtons[i] = SlicedButton("Settings_Language_" + languages[i], popup, "SettingsButton", "Menu_Button_Grey").GetComponent<tk2dSlicedSprite>();

            // The reset confirmation is its own popup under the settings node, not inside
            // SettingsPopup, so its visibility does not depend on that popup.
            settings.resetScreen = Popup("ResetScreen", node);
            Label("ResetText", settings.resetScreen.gameObject, "Settings/ResetConfirm");
            Button("Settings_Reset_OK", settings.resetScreen.gameObject, "SettingsButton", "Menu_Button_Grey", "Settings/Reset_OK");
            Button("Settings_Reset_Cancel", settings.resetScreen.gameObject, "SettingsButton", "Menu_Button_Grey", "Settings/Reset_Cancel");
            Button("Settings_Reset_Close", settings.resetScreen.gameObject, "SettingsButton", "Menu_Button_Grey");
            return settings;
        }

        private static BuildScreen BuildBuild(GameObject root, GameObject buildAlert)
        {
            GameObject node = Node("BuildScreen", root);
            BuildScreen build = Add<BuildScreen>(node);
            PopupDialog popup = Popup("BuildPopup", node);
            GameObject page = popup.gameObject;
            Button("Build_Close", page, "BuildButton", "Menu_Button_Close");
            Button("Build_Next", page, "BuildButton", "Menu_LS_Nav_Right");
            Button("Build_Prev", page, "BuildButton", "Menu_LS_Nav_Left");
            tk2dButton buy = SlicedButton("Build_Buy", page, "BuildButton", "Menu_Button_Green");
            tk2dButton checkBox = Button("ShowInGameCheckBox", page, "BuildButton", "Menu_Checkbox");

            // The castle sprite starts with no sprite name. MenuCastle is handed the four names
            // set below.
            GameObject castleNode = Node("Castle", page);
            MenuCastle castle = Add<MenuCastle>(castleNode);
            castle.CastleSprite = Sprite("CastleSprite", castleNode);
            castle.CastleSprites = new[] { "Menu_Castle_Default", "Menu_Castle_Dwarf", "Menu_Castle_Dark", "Menu_Castle_Freeze" };

            tk2dSprite sheep = Sprite("Sheep", page, "Menu_Build_Sheep");
            tk2dSprite jeweller = Sprite("Jeweller", page, "Menu_Build_Jeweller");
            // BuyButton and BuyButtonScript are two components of the one Build_Buy object.
            // BuildMenuAlert is the alert already made on MM_Build, shared rather than built
            // again.
            build.Wire("popupScript", popup)
                .Wire("castle", castle)
                .Wire("Title", Label("BuildTitle", page))
                .Wire("Description", Label("BuildDescription", page))
                .Wire("RemoveAdsBadge", Sprite("RemoveAdsBadge", page, "Shop_Badge_RemoveAds").gameObject)
                .Wire("NewItemBadge", Sprite("NewItemBadge", page, "Menu_Badge_New").gameObject)
                .Wire("BuyButton", buy.GetComponent<tk2dSlicedSprite>())
                .Wire("BuyButtonScript", buy)
                .Wire("BuyButtonLabel", Text("BuyLabel", buy.gameObject))
                .Wire("BuyButtonLabelBackup", Text("BuyLabelBackup", buy.gameObject))
                .Wire("TowerCount", Text("TowerCount", page))
                .Wire("ShowInGameCheckBox", checkBox.gameObject)
                .Wire("ShowInGameCheckSprite", Sprite("ShowInGameChecked", checkBox.gameObject, "Menu_Checkbox_Checked").gameObject)
                .Wire("Sheep", sheep)
                .Wire("SheepEffect", Effect("SheepEffect", sheep.gameObject))
                .Wire("Jeweller", jeweller)
                .Wire("JewellerEffect", Effect("JewellerEffect", jeweller.gameObject))
                .Wire("StarEffect", Effect("StarEffect", page))
                .Wire("BuildMenuAlert", buildAlert);
            return build;
        }

        #endregion
    }
}
