// The scenes by the names the scripts load: the boot scene, GameMenuScene and the prologue levels,
// each built in code with the names, hierarchy, components, inspector values and wiring that the
// scripts look up or are handed. The shared prefabs (blocks, hammers, effects) are in Prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    static partial class Scenes
    {
        /// <summary>
        /// Public so callers outside this class can name the boot scene; the other scene names are
        /// literals below and in BuildMenu's level list, and must stay identical to those.
        /// </summary>
        public const string Boot = "Boot";

        /// <summary>
        /// Pairs each scene name with its builder. The three prologue scenes share BuildLevel and
        /// differ only in the Level value passed, so a new level needs a name here and a matching
        /// entry in BuildMenu's level button list.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene(Boot, BuildBoot);
            Engine.RegisterScene("GameMenuScene", BuildMenu);
            Engine.RegisterScene("PrologueTutorial", () => BuildLevel(Level.Tutorial));
            Engine.RegisterScene("PrologueLevel1", () => BuildLevel(Level.One));
            // The scene name and the enum value differ here: PrologueLevel2 builds Level.TimeRush.
            Engine.RegisterScene("PrologueLevel2", () => BuildLevel(Level.TimeRush));
        }

        /// <summary>
        /// Builds one manager object that carries both SaveManager and LoadLevelManager, plus a
        /// separate root canvas for loading that is handed to that LoadLevelManager.
        /// </summary>
        static void BuildBoot()
        {
            GameObject manager = Node("LoadLevelManager", null);
            SaveManager save = manager.AddComponent<SaveManager>();
            save.ScoreStarFilled = Sprite("GameStarScore");
            LoadLevelManager llm = manager.AddComponent<LoadLevelManager>();
            // Only the boot scene sets this flag; the menu scene's LoadLevelManager leaves it at
            // its default.
            llm.gameInitialLoading = true;
            // LoadingCanvas gets a fresh root canvas here, while BuildMenu hands it the menu's
            // existing canvas instead.
            LoadingCanvas(llm, UI("LoadingInterface", null).transform);
        }

        /// <summary>
        /// Builds the menu in dependency order: the managers come first, because creating a
        /// delegate from a method group such as gmm.StartGameButtonEvent on a null reference
        /// throws, and the sub-builders receive gmm, pfm and shop. One Prefabs instance feeds the
        /// pedia collections, the ribbon and the ranking rows.
        /// </summary>
        static void BuildMenu()
        {
            Prefabs prefabs = new Prefabs();
            GameObject playFab = Node("PLAYFABManager", null);
            PLAYFABManager pfm = playFab.AddComponent<PLAYFABManager>();
            // The shop sits on the same object as PLAYFABManager and is later handed that
            // manager's error dialog.
            ShopPurchaseManager shop = playFab.AddComponent<ShopPurchaseManager>();
            // The AudioSource is added at creation so GetComponent below finds it and hands it to
            // gmm as the music source.
            GameObject menu = Node("GameMenuManager", null, typeof(AudioSource));
            GameMenuManager gmm = menu.AddComponent<GameMenuManager>();
            // This scene's own LoadLevelManager. The level buttons load through it, and the
            // loading canvas at the end is wired to it.
            LoadLevelManager llm = menu.AddComponent<LoadLevelManager>();
            gmm.gameMusic = menu.GetComponent<AudioSource>();

            GameObject camera = Node("MenuCamera", null, new Vector3(0, 0, -10), typeof(Camera), typeof(MenuCameraAnimationScript));
            // The MainCamera tag is what Camera.main looks up.
            camera.tag = "MainCamera";
            // Each non-idle clip fires an animation event at 0.5 s, its full length, so the named
            // Show...UI method runs only once the camera move has ended. Unity delivers such
            // events to scripts on the animated object, here MenuCameraAnimationScript.
            gmm.gameCameraAnimator = Animator(camera, Clip("CameraIdleAnimation", 0.5f),
                Clip("CameraChapterSelectAnimation", 0.5f, Event(0.5f, "ShowChapterSelectUI")),
                Clip("CameraBlockpediaAnimation", 0.5f, Event(0.5f, "ShowBlockpediaSelectUI")),
                Clip("CameraHammerpediaAnimation", 0.5f, Event(0.5f, "ShowHammerpediaSelectUI")));
            // One flag per camera move. The clip names passed must match those created just above,
            // and the flag names must match the parameters the scripts set on gameCameraAnimator.
            Transition(gmm.gameCameraAnimator, "ChapterSelectFlag", "CameraChapterSelectAnimation", "CameraIdleAnimation");
            Transition(gmm.gameCameraAnimator, "BlockpediaFlag", "CameraBlockpediaAnimation", "CameraIdleAnimation");
            Transition(gmm.gameCameraAnimator, "HammerpediaFlag", "CameraHammerpediaAnimation", "CameraIdleAnimation");
            // Kept so the chapter and pedia list animators can be handed to it once those panels
            // exist.
            MenuCameraAnimationScript cameraScript = camera.GetComponent<MenuCameraAnimationScript>();

            // The encyclopedia's 3D stage: the model the player taps, seen by the GUI camera.
            GameObject stage = Node("PediaStage", null, typeof(InteractivePediaManager));
            gmm.pediaManager = stage.GetComponent<InteractivePediaManager>();
            // The GUI camera is a child of the stage, placed 10 units back like the menu camera.
            gmm.pediaManager.GUICamera = Node("GUICamera", stage.transform, new Vector3(0, 0, -10), typeof(Camera)).GetComponent<Camera>();
            gmm.pediaManager.blockModelPanel = UI("BlockModelPanel", stage.transform).GetComponent<RectTransform>();
            // Only the block model gets a BoxCollider and the Blocks tag. The hammer model, 5
            // units below the stage, has neither.
            gmm.blockModel = Node("BlockModel", gmm.pediaManager.blockModelPanel, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
            gmm.blockModel.tag = "Blocks";
            gmm.hammerModel = Node("HammerModel", stage.transform, new Vector3(0, -5, 0), typeof(MeshFilter), typeof(MeshRenderer));
            // Both arrays follow the order of Prefabs.BlockKinds and HammerKinds, the same order
            // BuildPedia numbers its entries in. So entry number n in a pedia list and element n -
            // 1 here come from the same kind.
            gmm.blocksCollection = Prefabs.BlockKinds.Select(k => prefabs.Block(k)).ToArray();
            gmm.hammerCollection = Prefabs.HammerKinds.Select(k => prefabs.Hammer(k)).ToArray();

            // Root canvas for the whole menu. Every panel and dialog below hangs under it, and
            // LoadingCanvas receives it at the end.
            Transform ui = UI("GameMenuInterface", null).transform;
            GameObject mainPanel = UI("GameMenuPanel", ui, typeof(CanvasGroup), typeof(GameMenuAnimationScript));
            // Transition returns the animator it wires, which is why its result can be stored. The
            // slide-out clip fades alpha to 0 and the slide-in clip fades it back to 1.
            gmm.gameMenuAnimator = Transition(Animator(mainPanel, Clip("MenuIdleAnimation", 0.1f),
                Fade(Clip("MenuSlideOutAnimation", 0.4f), "", 0f), Fade(Clip("MenuSlideInAnimation", 0.4f), "", 1f)), "MenuSlideFlag", "MenuSlideOutAnimation", "MenuSlideInAnimation");
            gmm.gameVersionText = Label("VersionText", mainPanel.transform);
            Button("StartGameButton", mainPanel.transform, gmm.StartGameButtonEvent);
            // The inner UI call parents NewTag under the button just created, so each tag is its
            // pedia button's child, and gmm keeps what Inactive returns.
            gmm.blockpediaNewTag = Inactive(UI("NewTag", Button("BlockpediaButton", mainPanel.transform, gmm.BlockpediaButtonEvent).transform));
            gmm.hammerpediaNewTag = Inactive(UI("NewTag", Button("HammerpediaButton", mainPanel.transform, gmm.HammerpediaButtonEvent).transform));
            Button("RankingsButton", mainPanel.transform, gmm.RankingsButtonEvent);
            Button("ShopButton", mainPanel.transform, gmm.ShopButtonEvent);
            Button("OptionsButton", mainPanel.transform, gmm.OptionsButtonEvent);
            Button("CreditsButton", mainPanel.transform, gmm.CreditsButtonEvent);
            Button("RateButton", mainPanel.transform, gmm.RateMyGameButtonEvent);

            BuildAccount(ui, pfm);
            // The dialogs are created after the account panel under the same canvas. In Unity UI
            // later siblings draw on top, so a dialog covers the panels made before it.
            Transform errorBg, noInternetBg, challengeBg, relinkBg;
            // Dialog returns the dialog and gives its background through out; the labels and
            // buttons of each dialog are parented to that background.
            pfm.errorDialog = Dialog("ErrorDialog", ui, out errorBg);
            pfm.errorDescription = Label("ErrorDescription", errorBg);
            pfm.noInternetConnectionDialog = Dialog("NoInternetDialog", ui, out noInternetBg);
            Label("Message", noInternetBg, "No Internet Connection");
            pfm.reLinkFacebookDialog = Dialog("ReLinkFacebookDialog", ui, out relinkBg);
            Label("Message", relinkBg, "This Facebook account is linked to another player. Proceed?");
            pfm.proceedLinkButton = Button("ProceedButton", relinkBg, pfm.PlayfabLoginFacebookRecoverAccount);
            pfm.reLinkFacebookReloadIcon = Inactive(UI("ReloadIcon", relinkBg, typeof(Image)));
            gmm.challengeSpeedBreakDialog = Dialog("ChallengeSpeedBreakDialog", ui, out challengeBg);
            Button("NormalGameButton", challengeBg);
            Button("BringItOnButton", challengeBg);
            // The ribbon comes from the shared Prefabs instance rather than being built in the
            // scene.
            pfm.speedBreakPanel = prefabs.SpeedBreakRibbon;
            // The shop reuses the server manager's error dialog and label, so both report errors
            // in one place. These lines need the dialog built above.
            shop.errorDialog = pfm.errorDialog;
            shop.errorDescription = pfm.errorDescription;

            // Chapter and level select.
            gmm.chapterMenuAnimator = Animator(Inactive(UI("ChapterSelectPanel", ui)), Clip("ChapterSelectFadeInAnimation", 0.3f));
            Button("PrologueButton", gmm.chapterMenuAnimator.transform, gmm.PrologueChapterSelectButtonEvent);
            Button("BackButton", gmm.chapterMenuAnimator.transform, gmm.ChapterSelectBackButtonEvent);
            cameraScript.chapterMenuAnimator = gmm.chapterMenuAnimator;
            GameObject levelMenu = UI("LevelSelectMenu", ui, typeof(CanvasGroup));
            // Unlike the chapter panel, the level menu stays active but starts invisible at alpha
            // 0; its fade-in clip raises alpha to 1.
            levelMenu.GetComponent<CanvasGroup>().alpha = 0f;
            gmm.levelMenuAnimator = Animator(levelMenu, Clip("LevelSelectIdle", 0.1f), Fade(Clip("LevelSelectFadeInAnimation", 0.3f), "", 1f));
            Transform prologue = UI("PrologueSelectPanel", levelMenu.transform).transform;
            Transform content = UI("Content", UI("Viewport", UI("LevelScrollView", prologue).transform).transform).transform;
            // Only these three levels get buttons. Each name is both the button's name and the
            // scene it loads, so it must match a name registered in Register.
            foreach (string level in new[] { "PrologueTutorial", "PrologueLevel1", "PrologueLevel2" })
            {
                // Each button's lambda captures its own copy, so a click loads the level the
                // button is named after.
                string scene = level;
                Transform button = Button(level, content, () => llm.LoadLevel(scene)).transform;
                Label("Name", button, level);
                Transform stars = UI("StarPanel", button).transform;
                // Three star slots per level, Star1 to Star3. Each starts with the empty-star
                // sprite, its outline disabled and an inactive glow child.
                for (int i = 1; i <= 3; i++)
                {
                    GameObject star = UI("Star" + i, stars, typeof(Image), typeof(Outline));
                    star.GetComponent<Image>().sprite = Sprite("GameStarEmpty");
                    star.GetComponent<Outline>().enabled = false;
                    Inactive(UI("StarGlow", star.transform, typeof(Image)));
                }
                // The tutorial gets no NEW tag and no LOCKED panel; the other two levels get both.
                if (level == "PrologueTutorial") continue;
                Label("NewTag", button, "NEW");
                Label("LockedPanel", button, "LOCKED");
            }
            Transform progress = UI("ProgressPanel", prologue).transform;
            Label("StarProgressLabel", progress);
            Label("PercentageLabel", UI("CompletionTag", progress, typeof(Image)).transform);
            Button("BackButton", prologue, gmm.LevelSelectBackButtonEvent);

            // Called once per pedia: true builds the block pedia, false the hammer pedia.
            BuildPedia(ui, gmm, cameraScript, true);
            BuildPedia(ui, gmm, cameraScript, false);
            BuildMenuPanels(ui, gmm, pfm, shop, prefabs);
            LoadingCanvas(llm, ui);
        }

        /// <summary>
        /// Builds the account corner (offline and online panels, both inactive at first, plus the
        /// coin panel), the details panel it opens and the change-name panel the details panel
        /// opens. Every reference is stored on pfm.
        /// </summary>
        static void BuildAccount(Transform ui, PLAYFABManager pfm)
        {
            Transform account = UI("AccountPanel", ui).transform;
            pfm.accountPanelOfflineMode = Inactive(UI("AccountPanelOffline", account));
            pfm.accountPanelOfflineWifiIcon = Inactive(UI("WifiIcon", pfm.accountPanelOfflineMode.transform, typeof(Image)));
            pfm.accountPanelOfflineReloadIcon = Inactive(UI("ReloadIcon", pfm.accountPanelOfflineMode.transform, typeof(Image)));
            // The reload buttons here and in the details panel both call GetPlayerAllGameDetails.
            Button("ReloadButton", pfm.accountPanelOfflineMode.transform, pfm.GetPlayerAllGameDetails);
            pfm.accountPanelOnlineMode = Inactive(UI("AccountPanelOnline", account));
            Label("PlayerName", pfm.accountPanelOnlineMode.transform);
            pfm.profilePanelImage = UI("ProfileImage", pfm.accountPanelOnlineMode.transform, typeof(Image)).GetComponent<Image>();
            GameObject coins = UI("PremiumCoinsPanel", account);
            pfm.premiumCoinsPanel = Animator(coins, Clip("PremiumCoinPanelIdle", 0.1f), Clip("PremiumCoinPanelDisable", 0.1f), Clip("TwinkleAnimation", 1f));
            pfm.premiumCoinsLabel = Label("PremiumCoinsLabel", coins.transform, "0");

            GameObject details = Inactive(UI("AccountDetailsPanel", ui));
            // The account button sits only on the online panel, so details can be opened only from
            // there. It and the close button toggle the panel directly, without going through pfm.
            Button("AccountButton", pfm.accountPanelOnlineMode.transform, () => details.SetActive(true));
            Transform d = details.transform;
            pfm.accountDetailsPlayerName = Label("PlayerName", d);
            pfm.accountDetailsPlayerID = Label("PlayerID", d);
            pfm.profileDetailsPanelImage = UI("ProfileImage", d, typeof(Image)).GetComponent<Image>();
            pfm.changeNameFreeLabel = Label("ChangeNameFreeLabel", d, "FREE").gameObject;
            pfm.changeName100CoinsLabel = Inactive(Label("ChangeName1000CoinsLabel", d, "1000").gameObject);
            pfm.linkFacebookButton = Button("LinkFacebookButton", d, pfm.LinkFacebookAccount).gameObject;
            pfm.reward500Label = Label("Reward500Label", d, "+500").gameObject;
            // Start state: the link button and the +500 label are visible, while CONNECTED is
            // inactive.
            pfm.facebookConnectedLabel = Inactive(Label("FacebookConnectedLabel", d, "CONNECTED").gameObject);
            Button("ReloadButton", d, pfm.GetPlayerAllGameDetails);
            Button("CloseButton", d, () => details.SetActive(false));

            pfm.changeNamePanel = Inactive(UI("ChangeNamePanel", ui));
            Button("ChangeNameButton", d, () => pfm.changeNamePanel.SetActive(true));
            Transform c = pfm.changeNamePanel.transform;
            pfm.changeNameInput = UI("NameInput", c, typeof(InputField)).GetComponent<InputField>();
            pfm.changeNameMessage = Label("ChangeNameMessage", c, "Use only A-Z or 0-9 with min 4 chars.");
            pfm.changeNameButton = Button("ConfirmButton", c, pfm.ChangePlayerName);
            // Closing resets the change-name UI through pfm before hiding the panel.
            Button("CloseButton", c, () => { pfm.ResetChangeNameUI(); pfm.changeNamePanel.SetActive(false); });
        }

        /// <summary>
        /// Builds one pedia: a fading list of numbered entry buttons and a separate details panel,
        /// inactive at first, holding one inactive description per entry. The blocks flag picks the
        /// names, handlers and which gmm and camera fields receive the results.
        /// </summary>
        static void BuildPedia(Transform ui, GameMenuManager gmm, MenuCameraAnimationScript cameraScript, bool blocks)
        {
            // kind and pedia form the object names: with blocks true they are Block and
            // Blockpedia, giving BlockpediaPanel, BlockpediaScrollView and BlockContainer01.
            string kind = blocks ? "Block" : "Hammer", pedia = kind + "pedia";
            GameObject panel = UI(pedia + "Panel", ui, typeof(CanvasGroup));
            Animator list = Animator(panel, Fade(Clip("IdleState", 0.1f), "", 0f), Fade(Clip(pedia + "FadeInAnimation", 0.3f), "", 1f));
            Transform content = UI("Content", UI("Viewport", UI(pedia + "ScrollView", panel.transform).transform).transform).transform;
            Animator details = Animator(Inactive(UI(pedia + "DetailsPanel", ui, typeof(GameMenuAnimationScript))),
                Clip("DetailsOpenAnimation", 0.3f, blocks ? new[] { Event(0.3f, "EnableInteractivePediaControl") } : new AnimationEvent[0]));
            Transform descriptions = UI("Descriptions", details.transform).transform;
            string[] names = blocks ? Prefabs.BlockKinds : Prefabs.HammerKinds;
            GameObject[] texts = new GameObject[names.Length];
            // i starts at 1, so container names and the handler index are 1-based, while names and
            // texts use i - 1. For the third kind, i = 3 gives BlockContainer03, handler index 3
            // and names[2].
            for (int i = 1; i <= names.Length; i++)
            {
                // A copy is needed because a for variable is shared by all iterations. Without it,
                // every handler would read i after the loop, which is names.Length + 1.
                int index = i;
                // Pads to two digits: 3 becomes 03 and 12 stays 12.
                string number = i.ToString().PadLeft(2, '0');
                Transform entry = Button(kind + "Container" + number, content, () =>
                {
                    if (blocks) gmm.BlockpediaShowDetailsEvent(index); else gmm.HammerpediaShowDetailsEvent(index);
                }).transform;
                Label("Name", entry, names[i - 1]);
                Label("LockedPanel", entry, "LOCKED");
                Label("NewTag", entry, "NEW");
                // Descriptions are collected in entry order, so entry n's text sits at texts[n -
                // 1]. Each text is the kind's name, a colon, then Prefabs.Description for that
                // name.
                texts[i - 1] = Inactive(Label(kind + number + "Description", descriptions, names[i - 1] + ": " + Prefabs.Description(names[i - 1])).gameObject);
            }
            // The list animator goes to both gmm and the camera script; the details animator and
            // the texts go only to gmm.
            if (blocks)
            {
                gmm.blockpediaMenuAnimator = list; gmm.blockpediaDetailsAnimator = details; gmm.blocksDescription = texts;
                cameraScript.blockpediaMenuAnimator = list;
                Button("BackButton", panel.transform, gmm.BlockpediaBackButtonEvent);
                Button("BackButton", details.transform, gmm.BlockpediaDetailsBackButtonEvent);
            }
            else
            {
                gmm.hammerpediaMenuAnimator = list; gmm.hammerpediaDetailsAnimator = details; gmm.hammerDescription = texts;
                cameraScript.hammerpediaMenuAnimator = list;
                Button("BackButton", panel.transform, gmm.HammerpediaBackButtonEvent);
                Button("BackButton", details.transform, gmm.HammerpediaDetailsBackButtonEvent);
            }
        }

        /// <summary>
        /// Builds the credits, shop, options and rankings panels through Panel. The animator it
        /// returns is stored on gmm, and its transform parents that panel's contents.
        /// </summary>
        static void BuildMenuPanels(Transform ui, GameMenuManager gmm, PLAYFABManager pfm, ShopPurchaseManager shop, Prefabs prefabs)
        {
            gmm.creditsMenuAnimator = Panel("CreditsMenuUI", ui);
            Label("CreditsText", gmm.creditsMenuAnimator.transform, "Made by the game's team");
            Button("BackButton", gmm.creditsMenuAnimator.transform, gmm.CreditsBackButtonEvent);

            gmm.shopMenuAnimator = Panel("ShopMenuUI", ui);
            Text[] prices = new Text[3];
            // Booster buttons 1 to 3 pass LEVEL1 to LEVEL3 to BuyCoinBooster. level is declared
            // inside the loop, so each lambda keeps its own string.
            for (int i = 1; i <= 3; i++)
            {
                string level = "LEVEL" + i;
                Transform booster = Button("BoosterLevel" + i + "Button", gmm.shopMenuAnimator.transform, () => shop.BuyCoinBooster(level)).transform;
                // Labels are gathered in an array so all three can be assigned to shop after the
                // loop.
                prices[i - 1] = Label("PriceTag", UI("PricePanel", booster).transform, "...");
                // Only levels 2 and 3 get a LOCKED panel. The conditional ref picks the shop
                // field: i = 2 sets boosterLockedPanelLevel2 and i = 3 sets
                // boosterLockedPanelLevel3.
                if (i > 1) (i == 2 ? ref shop.boosterLockedPanelLevel2 : ref shop.boosterLockedPanelLevel3) = Label("LockedPanel", booster, "LOCKED").gameObject;
            }
            shop.boosterCoinLevel1PriceTag = prices[0]; shop.boosterCoinLevel2PriceTag = prices[1]; shop.boosterCoinLevel3PriceTag = prices[2];
            Button("BackButton", gmm.shopMenuAnimator.transform, gmm.ShopBackButtonEvent);

            gmm.optionsMenuAnimator = Panel("OptionsMenuUI", ui);
            Transform o = gmm.optionsMenuAnimator.transform;
            // Each on/off pair swaps itself. Clicking On calls the switch with false, hides On and
            // shows Off; Off does the reverse with true.
            gmm.musicOnButton = Button("MusicOnButton", o, () => { gmm.OptionsMusicSwitch(false); gmm.musicOnButton.SetActive(false); gmm.musicOffButton.SetActive(true); }).gameObject;
            gmm.musicOffButton = Button("MusicOffButton", o, () => { gmm.OptionsMusicSwitch(true); gmm.musicOffButton.SetActive(false); gmm.musicOnButton.SetActive(true); }).gameObject;
            gmm.soundFXOnButton = Button("SoundFXOnButton", o, () => { gmm.OptionsSoundFXSwitch(false); gmm.soundFXOnButton.SetActive(false); gmm.soundFXOffButton.SetActive(true); }).gameObject;
            gmm.soundFXOffButton = Button("SoundFXOffButton", o, () => { gmm.OptionsSoundFXSwitch(true); gmm.soundFXOffButton.SetActive(false); gmm.soundFXOnButton.SetActive(true); }).gameObject;
            // Sliders start at 1. The lambda drops v, so the change methods get no value from the
            // event.
            gmm.musicVolume = Slider("MusicVolumeSlider", o, 1f, v => gmm.OptionsMusicVolumeChange()).gameObject;
            gmm.soundFXVolume = Slider("SoundFXVolumeSlider", o, 1f, v => gmm.OptionsSoundFXVolumeChange()).gameObject;
            Button("BackButton", o, gmm.OptionsBackButtonEvent);

            // The rankings open clip fires LoadFirstRankingData at 0.3 s.
            gmm.rankingsMenuAnimator = Panel("RankingsMenuUI", ui, Event(0.3f, "LoadFirstRankingData"));
            Transform r = UI("RankingsPanel", gmm.rankingsMenuAnimator.transform).transform;
            // Range(1, 3) yields 1, 2, 3, and n is Select's own parameter, so each handler passes
            // its number to SpeedRunButtonEvent. ToArray runs the query once, so the buttons are
            // created here and only once.
            gmm.speedBreakButtons = Enumerable.Range(1, 3).Select(n => Button("SpeedBreak" + n + "Button", r, () => gmm.SpeedRunButtonEvent(n)).gameObject).ToArray();
            pfm.rankingsContentPanel = UI("Content", UI("Viewport", UI("RankingsScrollView", r).transform).transform);
            pfm.rankingsScrollBar = UI("RankingsScrollbar", r, typeof(Scrollbar));
            pfm.loadingRankingPanel = Inactive(Label("LoadingRankingPanel", r, "LOADING...").gameObject);
            pfm.playerOwnRankingPanel = Inactive(UI("PlayerRankPanel", r));
            pfm.playerUnrankedLabel = Inactive(Label("UnrankedLabel", pfm.playerOwnRankingPanel.transform, "UNRANKED").gameObject);
            // The player's own row is built by the static Prefabs.RankingRow, while the repeated
            // row assigned below comes from the shared instance.
            pfm.playerOwnRankingContainer = Inactive(Prefabs.RankingRow("RankingContainer", pfm.playerOwnRankingPanel.transform));
            pfm.nextResetLabel = Label("NextResetLabel", r);
            pfm.rankingsItemPanel = prefabs.RankingItem;
            pfm.rankingSelfBackground = Sprite("RankingSelfBackground");
            Button("BackButton", r, gmm.RankingsBackButtonEvent);
        }
    }
}
