/*
 * Checks a normal prologue level 1 through scripted Player commands: block selection and damage,
 * hammer order, the barrier, the puller and the mover, camera swipes and zoom, results and stars,
 * saves, retries, ads and the coin reward, sound and pause. InLevelOne seeds tutorial stars so
 * level 1 is open, loads it and closes its new block dialog. Assertions match the text that show
 * and screen return, where "(inactive)" marks a hidden object. OpenLevelOne and PerfectRun are
 * also reused by ChallengeTests.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Four seconds let the level load before the new block dialog that level 1 opens is
        /// closed.
        /// </summary>
        public static readonly string[] OpenLevelOne = { "click StartGameButton", "wait 1", "click PrologueButton", "click PrologueLevel1", "wait 4", "click NewBlockDialog/CloseButton" };

        // Every block broken with the five hammers: Wood Block A takes two wooden hits and a stone
        // one, the puller pushes Wood Block B into the destroyer, the mover reaches it by itself.
        public static readonly string[] PerfectRun = {
            "tap Wood Block A/Block", "tap Wood Block A/Block", "wait 1", "tap Wood Block A/Block", "wait 1", "tap Wood Block A/Block", "wait 2",
            "tap Puller Block/Block", "tap Puller Block/Block", "wait 4", "tap Stone Block/Block", "tap Stone Block/Block", "wait 6" };

        /// <summary>
        /// Two tutorial stars unlock level 1, and the assertion makes sure the scene really loaded
        /// before each test starts.
        /// </summary>
        static Player InLevelOne()
        {
            Player player = Player.WithLevels("\"PrologueTutorial\":2");
            Assert.Contains("[scene] PrologueLevel1", player.Do(OpenLevelOne));
            return player;
        }

        [Fact]
        public void SelectingShowsTheBlockAndEmptySpaceHidesIt()
        {
            Player player = InLevelOne();
            string selected = player.Do("tap Wood Block A/Block", "show BlockNameLabel", "show HitPointsLabel", "show HitPointsBar", "show Wood Block A/BlockSelectEffect(Clone)");
            Assert.Contains("BlockNameLabel text \"Wood Block\"", selected);
            Assert.Contains("HitPointsLabel text \"3 / 3\"", selected);
            // The hit point bar is 336 wide at full health. At 2 of 3 it is 336 * 2 / 3 = 224, as
            // checked in AttacksDamageBreakAndFillTheScore.
            Assert.Contains("HitPointsBar size (336, 88)", selected);
            Assert.Contains("Wood Block A/BlockSelectEffect(Clone) at", selected);

            // Selecting another block moves the select effect to it.
            string moved = player.Do("tap Stone Block/Block", "show BlockNameLabel", "show BlockSelectEffect(Clone)");
            Assert.Contains("BlockNameLabel text \"Stone Block\"", moved);
            Assert.Contains("Stone Block/BlockSelectEffect(Clone)", moved);
            Assert.DoesNotContain("Wood Block A/BlockSelectEffect", moved);

            // A tap on empty screen space hides the stats panel.
            Assert.Contains("BlockStatsPanel (inactive)", player.Do("tapat 20 20", "show BlockStatsPanel"));
        }

        [Fact]
        public void AttacksDamageBreakAndFillTheScore()
        {
            Player player = InLevelOne();
            // The first tap selects and the second hits with a Wooden Hammer, leaving
            // HammerQuantity at 4.
            string hit = player.Do("tap Wood Block A/Block", "tap Wood Block A/Block", "wait 1",
                "show HitPointsLabel", "show HitPointsBar", "show HammerQuantity", "show HammerStatName", "show CurrentHammerImage", "show Wood Block A/CrackDecal(Clone)");
            Assert.Contains("HitPointsLabel text \"2 / 3\"", hit);
            Assert.Contains("HitPointsBar size (224, 88)", hit);
            Assert.Contains("HammerQuantity text \"4\"", hit);
            Assert.Contains("HammerStatName text \"Wooden Hammer\"", hit);
            Assert.Contains("sprite Wooden HammerPanel", hit);
            Assert.Contains("Wood Block A/CrackDecal(Clone) at", hit);
            // After the second wooden hit, the current hammer is the Stone Hammer, whose attack is
            // 2.
            string again = player.Do("tap Wood Block A/Block", "wait 1", "show HitPointsLabel", "show HammerStatName", "show HammerStatAttack", "show CurrentHammerImage", "screen");
            Assert.Contains("HitPointsLabel text \"1 / 3\"", again);
            Assert.Contains("HammerStatName text \"Stone Hammer\"", again);
            Assert.Contains("HammerStatAttack text \"2\"", again);
            Assert.Contains("sprite Stone HammerPanel", again);

            // A lethal hit is clamped at 0 and breaks the block; its stars fill the bar.
            string broken = player.Do("tap Wood Block A/Block", "wait 0.1", "show HitPointsLabel", "wait 8", "show Wood Block A", "show BlocksQuantity", "show ScoreBar", "show StarScoreLeft", "show StarScoreMiddle");
            Assert.Contains("HitPointsLabel text \"0 / 3\"", broken);
            Assert.Contains("no object Wood Block A", broken);
            Assert.Contains("BlocksQuantity text \"3\"", broken);
            Assert.Contains("ScoreBar size (64, 60)", broken);
            Assert.DoesNotContain("StarScoreLeft (inactive)", broken);
            Assert.Contains("StarScoreMiddle (inactive)", broken);

            // The puller and the stone hits use the last two of the five hammers, so the panel
            // reads EMPTY with attack 0.
            string empty = player.Do("tap Puller Block/Block", "tap Puller Block/Block", "wait 4", "tap Stone Block/Block", "tap Stone Block/Block", "wait 1", "show HammerStatName", "show HammerStatAttack", "show StarScoreMiddle");
            Assert.Contains("HammerStatName text \"EMPTY\"", empty);
            Assert.Contains("HammerStatAttack text \"0\"", empty);
            Assert.DoesNotContain("StarScoreMiddle (inactive)", empty);
        }

        [Fact]
        public void RefusedHammerRaisesABarrierAndIsUsedUp()
        {
            Player player = InLevelOne();
            // The first hit on the Stone Block raises a barrier. The hammer is still used up,
            // going from 5 to 4, while the block keeps 2 / 2.
            string barrier = player.Do("tap Stone Block/Block", "tap Stone Block/Block", "wait 0.5", "show Stone Block/Block/BarrierRoot(Clone)/Barrier", "show HammerQuantity", "show HitPointsLabel");
            Assert.Contains("Barrier at", barrier);
            Assert.Contains("HammerQuantity text \"4\"", barrier);
            Assert.Contains("HitPointsLabel text \"2 / 2\"", barrier);
            // Only the first output line, from the show right after the barrier's second, is
            // checked for the barrier being gone.
            string gone = player.Do("wait 1", "show Barrier", "tap Stone Block/Block", "wait 0.5", "show Barrier", "show HammerQuantity");
            Assert.Contains("no object Barrier", gone.Split('\n')[0]);
            Assert.Contains("HammerQuantity text \"3\"", gone);
            // Two more hits after the barrier bring the block to 0 / 2.
            Assert.Contains("HitPointsLabel text \"0 / 2\"", player.Do("wait 1.5", "tap Stone Block/Block", "wait 0.1", "show HitPointsLabel"));
        }

        [Fact]
        public void PullerPushesItsNeighboursAndExplodes()
        {
            Player player = InLevelOne();
            // A second hit during the countdown pushes nothing again.
            string pushed = player.Do("tap Puller Block/Block", "tap Puller Block/Block", "wait 0.2", "tap Puller Block/Block", "tap Puller Block/Block", "wait 0.3",
                "show Wood Block A", "show Wood Block B", "show Puller Block");
            // Both Wood Blocks have moved off their start positions on either side of the puller.
            Assert.DoesNotContain("Wood Block A at (-2, 0, 0)", pushed);
            Assert.DoesNotContain("Wood Block B at (2, 0, 0)", pushed);
            // Its rays start inside it and so hit only its neighbours: it moves with them, not faster.
            float X(string name) => float.Parse(Player.Show(pushed, name).Split('(')[1].Split(',')[0], CultureInfo.InvariantCulture);
            // Compared to two decimal places, the puller keeps exactly 2 units behind Wood Block
            // B.
            Assert.Equal(X("Wood Block B") - 2, X("Puller Block"), 2);
            Assert.InRange(X("Wood Block B"), 3f, 3.5f);
            // The puller is destroyed within the next 0.6 seconds.
            Assert.Contains("no object Puller Block", player.Do("wait 0.6", "show Puller Block"));
        }

        [Fact]
        public void MovedBlockReachesTheDestroyerAndExplodes()
        {
            Player player = InLevelOne();
            // Within one second the Moving Block has left its start position.
            Assert.DoesNotContain("Moving Block at (-4, 0, -3)", player.Do("wait 1", "show Moving Block"));
            // After seven seconds it has been destroyed, taking the block count from 5 to 4.
            string destroyed = player.Do("wait 6", "show Moving Block", "show BlocksQuantity");
            Assert.Contains("no object Moving Block", destroyed);
            Assert.Contains("BlocksQuantity text \"4\"", destroyed);
        }

        [Fact]
        public void SwipesTurnAndPitchTheCameraAndTheSliderZooms()
        {
            Player player = InLevelOne();
            // One left swipe turns the pivot to a yaw of 315, and two right swipes from there
            // bring it to 45.
            Assert.Contains("turned (45, 315", player.Do("swipe left", "wait 2", "show CameraPivot"));
            Assert.Contains("turned (45, 45", player.Do("swipe right", "swipe right", "wait 2", "show CameraPivot"));
            Assert.Contains("\"MIDDLE\"", player.Do("swipe up", "show CameraViewText"));
            // Views go TOP, MIDDLE, BOTTOM. Further up swipes stay at BOTTOM, and the three down
            // swipes stop at TOP.
            Assert.Contains("\"BOTTOM\"", player.Do("swipe up", "swipe up", "show CameraViewText"));
            Assert.Contains("\"TOP\"", player.Do("swipe down", "swipe down", "swipe down", "show CameraViewText"));
            // The text before " turned" holds the camera handler's position, which differs between
            // the two slider ends.
            string near = player.Do("slide ZoomSlider 0", "show CameraHandler"), far = player.Do("slide ZoomSlider 1", "show CameraHandler");
            Assert.NotEqual(near.Split(" turned")[0], far.Split(" turned")[0]);
        }

        [Fact]
        public void PerfectRunShowsThreeStarsAndSavesOnQuit()
        {
            Player player = InLevelOne();
            string results = player.Do(PerfectRun);
            results = player.Do("show StarScoreRight", "show PerfectRibbon", "show ResultsPanelBody/RetryButton", "show EarnCoinsPanel", "screen");
            // Every object shown before RetryButton's line is active. The retry button is hidden
            // after a perfect run, leaving Quit.
            Assert.DoesNotContain("(inactive)", results.Split("\nGameInterfaces/OnGameInterface/ResultsPanel/ResultsPanelBody/RetryButton")[0]);
            Assert.Contains("ResultsPanelBody/RetryButton (inactive)", results);
            Assert.Contains("ResultsPanelBody/QuitButton button", results);

            player.Do("click ResultsPanelBody/QuitButton", "wait 4");
            // Restarting offline shows that the stars and unlocks came from the local save.
            player.Offline = true;
            player.Start();
            string menu = player.Do("show PrologueLevel1/StarPanel/Star3", "show BlockContainer02/LockedPanel", "show BlockContainer02/NewTag", "show HammerContainer02/NewTag", "show PrologueLevel2/LockedPanel");
            Assert.Contains("Star3 sprite GameStarScore", menu);
            Assert.Contains("BlockContainer02/LockedPanel (inactive)", menu);
            Assert.DoesNotContain("NewTag (inactive)", menu);
            Assert.Contains("PrologueLevel2/LockedPanel (inactive)", menu);

            // A worse replay keeps the best stars.
            player.Do(OpenLevelOne);
            player.Do("click PauseButton", "click PausePanel/QuitButton", "wait 4");
            player.Start();
            Assert.Contains("Star3 sprite GameStarScore", player.Do("show PrologueLevel1/StarPanel/Star3"));
        }

        [Fact]
        public void NoAdReadyHidesTheEarnCoinsPanel()
        {
            Player player = InLevelOne();
            // With the player offline no ad is ready, so the results hide the earn coins panel.
            player.Offline = true;
            Assert.Contains("EarnCoinsPanel (inactive)", player.Do(PerfectRun.Concat(new[] { "show EarnCoinsPanel" }).ToArray()));
        }

        [Fact]
        public void CloudSaveComesBackOnAnotherStart()
        {
            Player player = InLevelOne();
            player.Do(PerfectRun);
            player.Do("click ResultsPanelBody/QuitButton", "wait 4");
            // The server copy of the save holds the 3 stars. Deleting the local file makes the
            // next Start restore from it.
            Assert.Contains("\"PrologueLevel1\":3", (string)player.Account()["Data"]["SAVEDATA"]);
            File.Delete(Path.Combine(player.Data, "HammerBlocksData.dat"));
            player.Start();
            Assert.Contains("Star3 sprite GameStarScore", player.Do("show PrologueLevel1/StarPanel/Star3"));
        }

        [Fact]
        public void RetriesCountDownAndThenNeedAnAd()
        {
            Player player = InLevelOne();
            // Each free retry reloads the level, and the label counts down 2, 1, 0. The count of 0
            // is not checked.
            foreach (string left in new[] { "2", "1", "0" })
            {
                string retried = player.Do("click PauseButton", "click PausePanel/RetryButton", "wait 4", "show PausePanel/RetryButton/RetryIndicatorFree/RetryLabel");
                Assert.Contains("[scene] PrologueLevel1", retried);
                if (left != "0") Assert.Contains("RetryLabel (inactive) text \"" + left + "\"", retried);
            }
            // With no free retries left, the retry button asks for an ad.
            Assert.DoesNotContain("(inactive)", player.Do("click PauseButton", "show PausePanel/RetryButton/RetryIndicatorWatch"));
            // A skipped ad only shows a notice. The stub resets nextResult to Finished after each
            // Show, so the next click retries.
            player.Set("UnityEngine.Advertisements.Advertisement", "nextResult", "Skipped");
            Assert.Contains("\"Advertisement Skipped\n", player.Do("click PausePanel/RetryButton", "wait 1", "show AdvertisementNotice"));
            Assert.Contains("[scene] PrologueLevel1", player.Do("click PausePanel/RetryButton", "wait 4"));

            // Quitting resets the free retries.
            player.Do("click PauseButton", "click PausePanel/QuitButton", "wait 4");
            // The count is back to 3 on the next visit.
            Assert.Contains("RetryLabel (inactive) text \"3\"", player.Do("click StartGameButton", "wait 1", "click PrologueButton", "click PrologueLevel1", "wait 4", "show PausePanel/RetryButton/RetryIndicatorFree/RetryLabel"));
        }

        [Fact]
        public void FinishedAdEarnsTheServersRewardAndAFailedOneSaysSo()
        {
            Player player = InLevelOne();
            // EarnCoinButton cannot be clicked before the level ends.
            Assert.Contains("not clickable EarnCoinButton", player.Do("click EarnCoinButton"));
            player.Do(PerfectRun);
            player.Set("UnityEngine.Advertisements.Advertisement", "nextResult", "Failed");
            Assert.Contains("\"Advertisement Failed\n", player.Do("click EarnCoinButton", "wait 0.5", "show AdvertisementNotice"));
            // After the failed ad the next one is Finished. The three stars at multiplier 1 give
            // 30 coins, which the account's PC matches.
            string earned = player.Do("click EarnCoinButton", "wait 0.5", "show ScoreStarLabel", "show MultiplierLabel", "show FinalCoinsLabel");
            Assert.Contains("ScoreStarLabel text \"3\"", earned);
            Assert.Contains("MultiplierLabel text \"1\"", earned);
            Assert.Contains("FinalCoinsLabel text \"30\"", earned);
            Assert.Equal(30, (int)player.Account()["PC"]);
        }

        [Fact]
        public void SoundButtonTogglesAndPauseStopsPlay()
        {
            Player player = InLevelOne();
            // The sound setting survives a restart of the game.
            Assert.Contains("sprite SoundDisabled", player.Do("click SoundButton", "show SoundButton"));
            player.Start();
            Assert.Contains("sprite SoundDisabled", player.Do(OpenLevelOne.Concat(new[] { "show SoundButton" }).ToArray()));
            Assert.Contains("sprite SoundEnabled", player.Do("click SoundButton", "show SoundButton"));

            // While paused, the tap selects nothing and the swipe leaves the view at TOP.
            string paused = player.Do("click PauseButton", "tap Wood Block A/Block", "swipe up", "show BlockStatsPanel", "show CameraViewText");
            Assert.Contains("BlockStatsPanel (inactive)", paused);
            Assert.Contains("\"TOP\"", paused);
            string resumed = player.Do("click ResumeButton", "tap Wood Block A/Block", "swipe up", "show BlockStatsPanel", "show CameraViewText");
            Assert.DoesNotContain("BlockStatsPanel (inactive)", resumed);
            Assert.Contains("\"MIDDLE\"", resumed);
        }

        [Fact]
        public void NewBlockDialogClosesWithItsCamera()
        {
            Player player = Player.WithLevels("\"PrologueTutorial\":2");
            // The first five steps stop before the dialog is closed, so the dialog and ThirdCamera
            // are both still active after the scene loads.
            string level = player.Do(OpenLevelOne.Take(5).Concat(new[] { "show NewBlockDialog/Message", "show ThirdCamera" }).ToArray());
            Assert.Contains("Message text \"NEW BLOCK: Stone Block\"", level);
            Assert.DoesNotContain("(inactive)", level.Split("[scene] PrologueLevel1")[1]);
            // Closing the dialog hides its interface and its camera.
            string closed = player.Do("click NewBlockDialog/CloseButton", "wait 0.5", "show NewBlockInterface", "show ThirdCamera");
            Assert.Contains("NewBlockInterface (inactive)", closed);
            Assert.Contains("ThirdCamera (inactive)", closed);
        }
    }
}
