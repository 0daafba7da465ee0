// The level scenes: PrologueTutorial (the tutorial's dialogs), PrologueLevel1 (an ordinary level
// with a puller, a block that refuses a hammer, a mover and a destroyer) and PrologueLevel2 (a
// time rush with its countdown and stopwatch).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// Selects which of the three prologue scenes BuildLevel produces; every branch below tests
    /// against these three values.
    /// </summary>
    enum Level { Tutorial, One, TimeRush }

    static partial class Scenes
    {
        /// <summary>
        /// One static array shared by all nine stars of every level; StarIdle comes first, so it is
        /// each star's default clip.
        /// </summary>
        static readonly AnimationClip[] StarClips = { Clip("StarIdle", 0.1f), Clip("StarScoreLeftResultAnimation", 0.5f), Clip("StarScoreMiddleResultAnimation", 0.5f), Clip("StarScoreRightResultAnimation", 0.5f), Clip("StarScoreRayPopOut", 0.5f) };

        /// <summary>
        /// Builds shared managers, camera, blocks and HUD first, then the level-specific parts, and
        /// the loading canvas last; BuildTutorial looks up HUD children and MiniStarEffectContainer
        /// by name, so it must run after they exist.
        /// </summary>
        static void BuildLevel(Level level)
        {
            // A fresh Prefabs per level, so block and hammer prefabs are made anew each time a
            // level scene is built.
            Prefabs prefabs = new Prefabs();
            PlayerControlManager player = Node("PlayerControlManager", null, typeof(PlayerControlManager)).GetComponent<PlayerControlManager>();
            // Time rush turns block selection off; only level One allows attacking from the start,
            // while the tutorial turns both on later through its Next buttons.
            player.blockSelectionEnabled = level != Level.TimeRush;
            player.enableAttacking = level == Level.One;
            BlockStatManager stats = Node("BlockStatManager", null, typeof(BlockStatManager)).GetComponent<BlockStatManager>();
            HammerManager hammers = Node("HammerManager", null, typeof(HammerManager)).GetComponent<HammerManager>();
            GameObject managerObject = Node("LevelManager", null, typeof(AudioSource), typeof(LevelManager), typeof(LoadLevelManager), typeof(AdvertisementManager));
            LevelManager lm = managerObject.GetComponent<LevelManager>();
            lm.chapterDataKey = "PROLOGUE";
            // Keys follow the level: Tutorial, One and TimeRush map to PrologueTutorial,
            // PrologueLevel1 and PrologueLevel2, with container keys 01, 02 and 03.
            lm.levelDataKey = level == Level.Tutorial ? "PrologueTutorial" : level == Level.One ? "PrologueLevel1" : "PrologueLevel2";
            lm.newBlockDataKey = level == Level.Tutorial ? "BlockContainer01" : level == Level.One ? "BlockContainer02" : "BlockContainer03";
            // Time rush gets the key "NONE" instead of a hammer container.
            lm.newHammerDataKey = level == Level.Tutorial ? "HammerContainer01" : level == Level.One ? "HammerContainer02" : "NONE";
            // Tutorial queue is seven Wooden Hammers, level One five hammers with two Stone
            // Hammers, time rush three.
            string[] queue = level == Level.Tutorial ? Enumerable.Repeat("Wooden Hammer", 7).ToArray()
                : level == Level.One ? new[] { "Wooden Hammer", "Wooden Hammer", "Stone Hammer", "Wooden Hammer", "Stone Hammer" }
                : new[] { "Wooden Hammer", "Stone Hammer", "Wooden Hammer" };
            // Prefabs.Hammer caches by kind, so repeated names in the queue point to the same
            // prefab object; the list holds at most two distinct objects.
            lm.hammerLevelList = queue.Select(prefabs.Hammer).ToList();

            // The camera rig: the pivot turns, the handler sets the distance.
            GameObject pivot = Node("CameraPivot", null, typeof(CameraControlManager));
            // The pivot is tilted 45 degrees about x; the handler and the camera are its
            // descendants, so they inherit this turn.
            pivot.transform.localRotation = Quaternion.Euler(45, 0, 0);
            CameraControlManager cameraControl = pivot.GetComponent<CameraControlManager>();
            cameraControl.minSwipeDistance = 100;
            cameraControl.minCameraDistance = -8;
            cameraControl.maxCameraDistance = -20;
            cameraControl.enableSwipe = true;
            cameraControl.cameraHandler = Node("CameraHandler", pivot.transform).transform;
            GameObject mainCamera = Node("MainCamera", cameraControl.cameraHandler, typeof(Camera));
            // Tagged so Camera.main resolves to it, which Program's tap command uses to convert
            // world positions into screen points.
            mainCamera.tag = "MainCamera";
            Node("ThirdCamera", mainCamera.transform, typeof(Camera));

            Transform blocks = Node("BlocksContainer", null).transform;
            // Instantiates the cached prefab under BlocksContainer and renames the copy; later
            // Find calls such as "Blue Block/Block" and "Moving Block" depend on these names.
            void Place(string kind, string name, Vector3 at)
            {
                GameObject body = Object.Instantiate(prefabs.Block(kind), blocks);
                body.name = name;
                body.transform.localPosition = at;
            }
            if (level == Level.Tutorial)
            {
                Place("Wood Block", "Blue Block", new Vector3(0, 0, 0));
                Place("Wood Block", "Red Block", new Vector3(-2.5f, 0, 0));
                Place("Wood Block", "Green Block", new Vector3(2.5f, 0, 0));
                // Changes only this instance's inner block, lowering it from the Wood Block
                // default of 3 to 1; the other tutorial blocks keep 3.
                blocks.Find("Blue Block/Block").GetComponent<Block>().blockHealth = 1;
            }
            else if (level == Level.One)
            {
                Place("Wood Block", "Wood Block A", new Vector3(-2, 0, 0));
                Place("Puller Block", "Puller Block", new Vector3(0, 0, 0));
                Place("Wood Block", "Wood Block B", new Vector3(2, 0, 0));
                Place("Stone Block", "Stone Block", new Vector3(0, 0, 3));
                Place("Wood Block", "Moving Block", new Vector3(-4, 0, -3));
                // The mover goes on the renamed body, the prefab root that carries the Rigidbody,
                // not on its inner Block child.
                BlockMover mover = blocks.Find("Moving Block").gameObject.AddComponent<BlockMover>();
                mover.startDelay = 2f;
                mover.forceDirection = new Vector3(2, 0, 0);
                // The destroyer sits at the scene root at x = 8, outside BlocksContainer, with a 1
                // by 2 by 14 box reaching along z.
                GameObject destroyer = Node("BlockDestroyer", null, new Vector3(8, 0, 0), typeof(BoxCollider), typeof(BlockDestroyer));
                destroyer.GetComponent<BoxCollider>().size = new Vector3(1, 2, 14);
                // The Ignore Raycast layer keeps this box out of raycasts that use the default
                // layer mask.
                destroyer.layer = LayerMask.NameToLayer("Ignore Raycast");
            }
            else
            {
                Place("Wood Block", "Wood Block", new Vector3(-2, 0, 0));
                Place("Puller Block", "Puller Block", new Vector3(2, 0, 0));
            }

            Transform interfaces = UI("GameInterfaces", null).transform;
            GameObject hud = UI("OnGameInterface", interfaces, typeof(CanvasGroup));
            // SlideInAnimation comes first and becomes the default; each Fade clip sets one HUD
            // child's alpha to 1, and the child names it uses are those created below under h.
            Animator hudAnimator = Animator(hud, Clip("SlideInAnimation", 0.3f), Clip("SlideOutAnimation", 0.3f),
                Fade(Clip("FadeInResultsAnimation", 0.5f), "ResultsPanel", 1f),
                Fade(Clip("TutorialShowZoomSlider", 0.5f), "ZoomSlider", 1f), Fade(Clip("TutorialShowHammerPanel", 0.5f), "HammerPanel", 1f),
                Fade(Clip("TutorialShowScorePanel", 0.5f), "ScorePanel", 1f));
            Transform h = hud.transform;

            GameObject score = UI("ScorePanel", h, typeof(CanvasGroup));
            lm.scoreBar = UI("ScoreBar", score.transform).GetComponent<RectTransform>();
            // Built inline so it can carry the tag "Pulsate", which the Clip helper does not set.
            Animator(lm.scoreBar.gameObject, Clip("ScoreBarIdle", 0.1f), new AnimationClip { name = "ScoreBarGlowPulsate", length = 0.5f, tag = "Pulsate" });
            // Each star is an inactive image under the score panel, sharing StarClips; nine are
            // made, one per field.
            GameObject Star(string name) => Animator(Inactive(UI(name, score.transform, typeof(Image))), StarClips).gameObject;
            lm.starScoreLeft = Star("StarScoreLeft"); lm.starScoreLeftEffect = Star("StarScoreLeftEffect"); lm.starScoreLeftRayEffect = Star("StarScoreLeftRayEffect");
            lm.starScoreMiddle = Star("StarScoreMiddle"); lm.starScoreMiddleEffect = Star("StarScoreMiddleEffect"); lm.starScoreMiddleRayEffect = Star("StarScoreMiddleRayEffect");
            lm.starScoreRight = Star("StarScoreRight"); lm.starScoreRightEffect = Star("StarScoreRightEffect"); lm.starScoreRightRayEffect = Star("StarScoreRightRayEffect");
            lm.hammerQuantity = Label("HammerQuantity", h);
            lm.blocksQuantity = Label("BlocksQuantity", h);

            GameObject hammerPanel = UI("HammerPanel", h, typeof(CanvasGroup));
            Transform hp = hammerPanel.transform;
            hammers.currentHammerImage = UI("CurrentHammerImage", hp, typeof(Image)).GetComponent<Image>();
            hammers.hammerShutter = UI("HammerShutter", hp, typeof(ShutterAnimationScript));
            hammers.hammerShutter.GetComponent<ShutterAnimationScript>().currentHammerImage = hammers.currentHammerImage;
            // The shutter's event fires at 0.15 s, halfway through its 0.3 s clip.
            Animator(hammers.hammerShutter, Clip("ShutterIdle", 0.1f), Clip("ShutterAnimation", 0.3f, Event(0.15f, "ShutterChangeHammer")));
            hammers.hammerAreaMask = UI("HammerAreaMask", hp);
            hammers.panelForDelete = UI("PanelForDelete", hp);
            hammers.hammerPanelImage = prefabs.HammerPanel;
            hammers.glassPanelImage = Sprite("GlassPanel");
            // The PointerTrigger added here gets its listeners only in the tutorial, through
            // BuildTutorial.
            GameObject indicator = UI("HammerStatIndicator", hp, typeof(Image), typeof(PointerTrigger));
            Transform statPanel = UI("HammerStatPanel", hp).transform;
            hammers.hammerStatName = Label("HammerStatName", statPanel);
            hammers.hammerStatAttack = Label("HammerStatAttack", statPanel);
            hammers.blocksIconPanel = UI("BlocksIconPanel", statPanel);
            hammers.blockIconPrefab = prefabs.BlockIcon;
            hammers.hammerNames = Prefabs.HammerKinds;
            // Built with Select over the same kind arrays, so hammerSprites[i] belongs to
            // hammerNames[i] and blockIconSprites[i] to blockIconNames[i].
            hammers.hammerSprites = Prefabs.HammerKinds.Select(k => Sprite(k + "Panel")).ToArray();
            hammers.blockIconNames = Prefabs.BlockKinds;
            hammers.blockIconSprites = Prefabs.BlockKinds.Select(k => Sprite(k + "Icon")).ToArray();

            stats.blockStatsPanel = UI("BlockStatsPanel", h, typeof(Image));
            stats.blockNameLabel = Label("BlockNameLabel", stats.blockStatsPanel.transform, "Block Name");
            stats.hitPointsPanel = UI("HitPointsPanel", h);
            stats.hitPointsLabel = Label("HitPointsLabel", stats.hitPointsPanel.transform, "1 / 1");
            stats.hitPointsBar = UI("HitPointsBar", stats.hitPointsPanel.transform).GetComponent<RectTransform>();
            stats.hitPointsBar.sizeDelta = new Vector2(336, 88);

            cameraControl.cameraViewText = Label("CameraViewText", h, "TOP");
            // Starts at 0.5; the listener is added after the value, so ZoomSliderChangedValue is
            // not called for this start value.
            Slider zoom = Slider("ZoomSlider", h, 0.5f, cameraControl.ZoomSliderChangedValue);
            // The CanvasGroup lets the tutorial hide the slider at alpha 0, which Program's Screen
            // and Reached then treat as hidden.
            zoom.gameObject.AddComponent<CanvasGroup>();
            lm.soundButton = Button("SoundButton", h, lm.ToggleSoundButtonEvent).gameObject;
            lm.soundEnabledSprite = Sprite("SoundEnabled");
            lm.soundDisabledSprite = Sprite("SoundDisabled");
            AdvertisementManager ads = managerObject.GetComponent<AdvertisementManager>();

            GameObject pause = Inactive(UI("PausePanel", h));
            // StopwatchOf runs on each click, not at build time; ?. skips the timer in levels that
            // have no Stopwatch under the interfaces.
            Button("PauseButton", h, () => { lm.GAMEPAUSED = true; pause.SetActive(true); StopwatchOf(interfaces)?.StopTimer(); });
            Button("ResumeButton", pause.transform, () => { lm.GAMEPAUSED = false; pause.SetActive(false); StopwatchOf(interfaces)?.StartTimer(); });
            // Called twice, for pause and results, each time writing its label into a different lm
            // field through out.
            lm.pauseRetryButton = RetryButton(pause.transform, ads, out lm.pauseRetryLabel);
            Button("QuitButton", pause.transform, lm.QuitAndSaveGame);

            GameObject results = UI("ResultsPanel", h, typeof(CanvasGroup));
            // Hidden at alpha 0 until FadeInResultsAnimation sets it to 1; until then Program
            // leaves it off the screen and refuses clicks inside it.
            results.GetComponent<CanvasGroup>().alpha = 0f;
            Transform body = UI("ResultsPanelBody", results.transform).transform;
            lm.resultsRetryButton = RetryButton(body, ads, out lm.resultsRetryLabel);
            Button("QuitButton", body, lm.QuitAndSaveGame);
            Transform earn = UI("EarnCoinsPanel", body).transform;
            Button("EarnCoinButton", UI("EarnCoinButtonPanel", earn).transform, ads.ShowAdvertisementEvent);
            GameObject earned = UI("EarnCoinResultPanel", earn, typeof(CanvasGroup));
            earned.GetComponent<CanvasGroup>().alpha = 0f;
            Animator(earned, Clip("EarnCoinIdle", 0.1f), Clip("PremiumCoinResultAnimation", 0.5f));
            Label("ScoreStarLabel", earned.transform); Label("MultiplierLabel", earned.transform); Label("FinalCoinsLabel", earned.transform);
            lm.perfectRibbon = Inactive(Label("PerfectRibbon", body, "PERFECT").gameObject);

            // Shown while the level brings a block the player has not seen.
            GameObject newBlock = UI("NewBlockInterface", interfaces);
            GameObject dialog = UI("NewBlockDialog", newBlock.transform, typeof(GameMenuAnimationScript));
            Animator dialogAnimator = Animator(dialog, Clip("OpenAnimation", 0.3f), Clip("CloseAnimation", 0.3f, Event(0.3f, "NewBlockDialogCloseEvent")));
            // Substring(14) removes the 14 letters of "BlockContainer": "BlockContainer01" gives
            // "01", then 1, then index 0, which is "Wood Block"; "BlockContainer03" gives "Puller
            // Block".
            Label("Message", dialog.transform, "NEW BLOCK: " + Prefabs.BlockKinds[int.Parse(lm.newBlockDataKey.Substring(14)) - 1]);
            // Closing plays CloseAnimation, whose event NewBlockDialogCloseEvent fires at its end
            // (0.3 s).
            Button("CloseButton", dialog.transform, () => dialogAnimator.Play("CloseAnimation"));

            GameObject stars = UI("MiniStarEffectContainer", interfaces, typeof(CanvasGroup));
            lm.miniStarEffectContainer = stars;
            Transform adBg;
            // Dialog returns the inactive outer object and hands back its background, where the
            // notice label is placed.
            ads.advertisementDialog = Dialog("AdvertisementDialog", interfaces, out adBg);
            ads.advertisementNotice = Label("AdvertisementNotice", adBg);

            // The speed break run: countdown, running time and its result.
            lm.speedBreakPanel = Inactive(UI("SpeedBreakPanel", interfaces));
            Transform sb = lm.speedBreakPanel.transform;
            Countdown(Label("CountdownText", sb), "UpdateCountdownTextSpeedBreak");
            lm.speedBreakTimerLabel = Label("SpeedBreakTimerLabel", sb);
            Inactive(lm.speedBreakTimerLabel.gameObject);
            // Each result is an inactive label with a 2 s clip firing SpeedBreakResultsEvent at
            // its end, plus a GameMenuAnimationScript added to the same object.
            GameObject Result(string name, string text) => Animator(Inactive(Label(name, sb, text).gameObject),
                Clip("speed_break_results_animation", 2f, Event(2f, "SpeedBreakResultsEvent"))).gameObject.AddComponent<GameMenuAnimationScript>().gameObject;
            lm.speedBreakSuccessLabel = Result("SpeedBreakSuccessLabel", "SPEED BREAK SUCCESS");
            lm.speedBreakFailedLabel = Result("SpeedBreakFailedLabel", "SPEED BREAK FAILED");

            if (level == Level.TimeRush) BuildTimeRush(interfaces, prefabs);
            if (level == Level.Tutorial) BuildTutorial(interfaces, hudAnimator, zoom, stats.blockStatsPanel, indicator);
            // Built last, under GameInterfaces, for this scene's LoadLevelManager.
            LoadingCanvas(managerObject.GetComponent<LoadLevelManager>(), interfaces);
        }

        static Stopwatch StopwatchOf(Transform interfaces) => interfaces.GetComponentInChildren<Stopwatch>();

        static GameObject RetryButton(Transform parent, AdvertisementManager ads, out Text label)
        {
            GameObject button = Button("RetryButton", parent, ads.ShowRetryAdvertisementEvent).gameObject;
            // The free retry label starts at "3"; the WATCH AD indicator next to it starts hidden.
            label = Label("RetryLabel", UI("RetryIndicatorFree", button.transform).transform, "3");
            Inactive(Label("RetryIndicatorWatch", button.transform, "WATCH AD").gameObject);
            return button;
        }

        // 3, 2, 1, GO, a second apart, through the text's animation events.
        static void Countdown(Text text, string function)
        {
            text.gameObject.AddComponent<GameMenuAnimationScript>();
            // Events at 0.2, 1.2, 2.2 and 3.2 s pass "3", "2", "1" and "GO" as the string
            // parameter; the last one falls exactly at the 3.2 s clip end.
            Animator(text.gameObject, Clip("CountdownAnimation", 3.2f, Event(0.2f, function, "3"), Event(1.2f, function, "2"), Event(2.2f, function, "1"), Event(3.2f, function, "GO")));
        }

        static void BuildTimeRush(Transform interfaces, Prefabs prefabs)
        {
            Transform screen = UI("TimeRushScreen", interfaces).transform;
            Countdown(Label("CountdownText", screen), "UpdateCountdownText");
            GameObject cloud = Inactive(UI("CloudEffect", screen, typeof(Image)));
            // Starts inactive; its "30" text matches startingTime below.
            GameObject watch = Inactive(UI("Stopwatch", screen, typeof(Stopwatch)));
            Label("TimerText", watch.transform, "30");
            Stopwatch stopwatch = watch.GetComponent<Stopwatch>();
            stopwatch.cloudEffect = cloud;
            stopwatch.startingTime = 30;
            // With Last5SecondFlag true the animator goes to the looping StopwatchWarning clip,
            // with it false back to StopwatchIdle.
            Transition(Animator(watch, Clip("StopwatchIdle", 0.1f), new AnimationClip { name = "StopwatchWarning", length = 1f, isLooping = true }), "Last5SecondFlag", "StopwatchWarning", "StopwatchIdle");
            GameObject banner = UI("TimeRushBanner", screen, typeof(GameMenuAnimationScript));
            Label("BannerText", banner.transform, "TIME RUSH");
            // The event at the end of the 1.5 s clip passes the BannerExplosion prefab as its
            // object parameter.
            Animator(banner, Clip("TimeRushBannerAnimation", 1.5f, Event(1.5f, "ExplodeTimeRushBanner", null, prefabs.BannerExplosion)));
        }

        // The tutorial's dialogs: task dialogs check themselves, the others go on with a button.
        static void BuildTutorial(Transform interfaces, Animator hud, Slider zoom, GameObject blockStats, GameObject indicator)
        {
            // Hides these panels at alpha 0; the hud's TutorialShow clips built in BuildLevel
            // bring each back to alpha 1.
            foreach (string hidden in new[] { "ZoomSlider", "HammerPanel", "ScorePanel" })
                hud.transform.Find(hidden).GetComponent<CanvasGroup>().alpha = 0f;
            interfaces.Find("MiniStarEffectContainer").GetComponent<CanvasGroup>().alpha = 0f;
            TutorialManager tutorial = Node("TutorialManager", null, typeof(TutorialManager)).GetComponent<TutorialManager>();
            tutorial.OnGameInterface = hud;
            tutorial.ZoomSlider = zoom;
            tutorial.blockStatsPanel = blockStats;
            PointerTrigger pointer = indicator.GetComponent<PointerTrigger>();
            pointer.down.AddListener(() => tutorial.UpdatePressHoldHammerStatIndicator(true));
            pointer.up.AddListener(() => tutorial.UpdateReleaseHammerStatIndicator(true));
            // Task steps get no NextButton, so no handler built here moves past them.
            int[] tasks = { 4, 7, 10, 13, 16, 20, 22, 24, 27 };
            Transform root = UI("TutorialDialogs", interfaces).transform;
            // Exactly 30 dialogs, Dialog00 to Dialog29, zero-padded by PadLeft; only Dialog00
            // starts active.
            tutorial.dialogs = new GameObject[30];
            for (int i = 0; i < 30; i++)
            {
                // The copy is needed because every lambda would otherwise capture the one shared
                // loop variable i and see 30 once the loop ends.
                int step = i;
                GameObject d = UI("Dialog" + i.ToString().PadLeft(2, '0'), root);
                if (i > 0) d.SetActive(false);
                tutorial.dialogs[i] = d;
                Label("TaskDescription", d.transform, TutorialText(i));
                // Every dialog gets all three checkboxes and all three arrows, whatever its step.
                foreach (string check in new[] { "CheckboxSprite", "CheckboxSprite1", "CheckboxSprite2" })
                    Animator(UI(check, d.transform, typeof(Image)), Clip("CheckboxIdle", 0.1f), Clip("CheckboxCompleteAnimation", 0.5f));
                foreach (string arrow in new[] { "SwipeArrow", "SwipeArrowUp", "SwipeArrowDown" })
                    Animator(UI(arrow, d.transform, typeof(Image)), Clip("ArrowIdle", 0.1f), new AnimationClip { name = "ArrowSwipeAnimation", length = 1f, isLooping = true }, new AnimationClip { name = "ArrowPointAnimation", length = 1f, isLooping = true });
                if (tasks.Contains(i)) continue;
                // The last dialog hides itself and clears the pause flag through
                // LevelManager.INSTANCE instead of opening another dialog.
                if (i == 29) { Button("FinishButton", d.transform, () => { d.SetActive(false); LevelManager.INSTANCE.GAMEPAUSED = false; }); continue; }
                Button("NextButton", d.transform, () =>
                {
                    tutorial.ShowNextDialog();
                    // Steps 21, 23 and 26 come just before the select, select-five-times and
                    // attack tasks, so they turn selection on and unpause; 26 also turns attacking
                    // on for task 27.
                    if (step == 21 || step == 23 || step == 26) { tutorial.ToggleSelectionOfBlocks(true); LevelManager.INSTANCE.GAMEPAUSED = false; }
                    if (step == 26) tutorial.ToggleAttackingOfBlocks(true);
                });
            }
        }

        static string TutorialText(int step)
        {
            // Task steps and step 29 have their own text; any other step shows its 1-based place,
            // so step 0 gives "Tutorial 1 of 30".
            switch (step)
            {
                case 4: return "Perform a <color=yellow>Left Swipe</color> (0 of 5)";
                case 7: return "Perform a <color=yellow>Right Swipe</color> (0 of 5)";
                case 10: return "Swipe <color=yellow>Up</color> to the bottom view";
                case 13: return "Swipe <color=yellow>Down</color> to the top view";
                case 16: return "Zoom all the way <color=yellow>In</color> and <color=yellow>Out</color>";
                case 20: return "<color=yellow>Press and hold</color> the hammer stat indicator, then release it";
                case 22: return "<color=yellow>Select</color> a Block";
                case 24: return "<color=yellow>Select</color> a Block 5 times (0 of 5)";
                case 27: return "<color=yellow>Attack</color> the Blue Block: tap it again";
                case 29: return "Break blocks to fill the score bar and earn stars!";
                default: return "Tutorial " + (step + 1) + " of 30";
            }
        }
    }
}
