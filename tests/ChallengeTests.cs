/*
 * Drives the game through scripted Player commands for its challenge modes and its tutorial, then
 * searches the returned text for widget states. A Time Rush level is checked for its countdown,
 * its stopwatch and its end. Speed Break is checked for its timer, the best time posted to the
 * account's Statistics, and its failure cases. The tutorial is checked for its self-checking steps
 * and for the stars that unlock level 1. InSpeedBreak seeds the server account with stars and PC,
 * then buys the challenge. Later steps reuse LevelTests' command arrays.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class ChallengeTests
    {
        [Fact]
        public void TimeRushCountsDownUnlocksPlayAndEndsWhenTimeRunsOut()
        {
            // The seeded level 1 stars let the menu open PrologueLevel2, which the assertions show
            // running as a Time Rush.
            Player player = Player.WithLevels("\"PrologueLevel1\":2");
            // While the countdown reads 3, a tap on a block selects nothing, and the cloud effect
            // and stopwatch are not yet shown.
            string three = player.Do("click StartGameButton", "wait 1", "click PrologueButton", "click PrologueLevel2", "wait 3", "show TimeRushScreen/CountdownText", "tap Wood Block/Block", "show BlockStatsPanel", "show CloudEffect", "show Stopwatch");
            Assert.Contains("CountdownText text \"3\"", three);
            Assert.Contains("BlockStatsPanel (inactive)", three);
            Assert.Contains("CloudEffect (inactive)", three);
            Assert.Contains("Stopwatch (inactive)", three);
            Assert.Contains("CountdownText text \"2\"", player.Do("wait 1", "show TimeRushScreen/CountdownText"));
            // By the time the countdown reads 1, the banner is already hidden, its BannerExplosion
            // clone sits under the screen and the cloud effect is active.
            string one = player.Do("wait 1", "show TimeRushScreen/CountdownText", "show CloudEffect", "show TimeRushBanner", "show BannerExplosion(Clone)");
            Assert.Contains("CountdownText text \"1\"", one);
            Assert.Contains("TimeRushBanner (inactive)", one);
            Assert.DoesNotContain("CloudEffect (inactive)", one);
            Assert.Contains("TimeRushScreen/BannerExplosion(Clone)", one);
            // At GO, play is unlocked, so the same tap now opens BlockStatsPanel.
            string go = player.Do("wait 1", "show TimeRushScreen/CountdownText", "tap Wood Block/Block", "show BlockStatsPanel", "show TimerText");
            Assert.Contains("CountdownText text \"GO\"", go);
            Assert.DoesNotContain("BlockStatsPanel (inactive)", go);
            // The stopwatch starts at GO.
            Assert.Contains("TimerText text \"29\"", go);

            // Waiting 24 more seconds takes the timer from 29 to 5, and at that point the
            // stopwatch switches to its warning animation.
            string warning = player.Do("wait 24", "show TimerText", "show Stopwatch");
            Assert.Contains("TimerText text \"5\"", warning);
            Assert.Contains("Stopwatch playing StopwatchWarning", warning);
            // Ten more seconds run past the last 5, so the stopwatch object is gone and the
            // results panel offers Quit.
            string end = player.Do("wait 10", "show Stopwatch", "screen");
            Assert.Contains("no object Stopwatch", end);
            Assert.Contains("ResultsPanelBody/QuitButton button", end);
        }

        /// <summary>
        /// Opens the Speed Break panel from the prologue menu, accepts it with BringItOnButton and
        /// waits for the level to load. The second run's PC of 0 shows that two purchases use up
        /// the 200 PC that InSpeedBreak grants.
        /// </summary>
        static readonly string[] BuyChallenge = { "click StartGameButton", "wait 1", "click PrologueButton", "click SpeedBreakPanel(Clone)", "click BringItOnButton", "wait 3" };

        /// <summary>
        /// The first Start comes before the server-side edits, and the second Start makes the game
        /// load the 3 stars and the 200 PC.
        /// </summary>
        static Player InSpeedBreak()
        {
            Player player = new Player();
            player.Start();
            player.ServerSave("", "", "\"PrologueLevel1\":3");
            player.Edit(a => a["PC"] = 200);
            player.Start();
            player.Do(BuyChallenge);
            return player;
        }

        [Fact]
        public void SpeedBreakTimesTheRunPostsItAndKeepsTheBestTime()
        {
            Player player = InSpeedBreak();
            // Before GO, a tap does not select the block.
            Assert.Contains("BlockStatsPanel (inactive)", player.Do("show SpeedBreakPanel/CountdownText", "tap Wood Block A/Block", "show BlockStatsPanel"));
            // The timer shows seconds, then hundredths in a size-35 tag. Here 3.5 seconds leaves
            // 0.70 on it.
            string go = player.Do("wait 3.5", "show SpeedBreakPanel/CountdownText", "show SpeedBreakTimerLabel");
            Assert.Contains("CountdownText text \"GO\"", go);
            Assert.Contains("SpeedBreakTimerLabel text \"0.<size=35>70</size>\"", go);
            // Runs PerfectRun minus its last wait, then waits for the success label and the return
            // to GameMenuScene.
            string done = player.Do(LevelTests.PerfectRun.Take(12).Concat(new[] { "wait 1", "show SpeedBreakTimerLabel", "show SpeedBreakSuccessLabel", "wait 2", "wait 3", "scene" }).ToArray());
            Assert.Contains("SpeedBreakSuccessLabel text", done);
            Assert.Contains("scene GameMenuScene", done);
            // The best time is stored as negative hundredths of a second. For example, -1234 gives
            // 1234 / 100 = 12 and 34, so the label reads 12.<size=35>34</size> and the ranking
            // reads 12.34 secs.
            int time = (int)player.Account()["Statistics"]["SpeedBreak1"];
            Assert.Contains("SpeedBreakTimerLabel text \"" + time / -100 + ".<size=35>" + (-time % 100).ToString("00") + "</size>\"", done);
            Assert.Contains("RankingItemPanel0/PlayerScore text \"" + (time / -100f) + " secs\"", player.Do("click RankingsButton", "wait 1", "screen"));

            // A slower run keeps the best time; the challenge state is cleared after it.
            player.Do("click RankingsPanel/BackButton", "wait 1");
            player.Do(BuyChallenge);
            // Waiting 5 seconds instead of 3.5 makes this run 1.5 seconds slower than the first
            // one.
            player.Do("wait 5");
            player.Do(LevelTests.PerfectRun.Take(12).ToArray());
            string slower = player.Do("wait 1", "show SpeedBreakSuccessLabel", "wait 5");
            Assert.Contains("SpeedBreakSuccessLabel text", slower);
            Assert.Equal(0, (int)player.Account()["PC"]);
            // The stored time still equals the first run's, because the slower run does not
            // replace it.
            Assert.Equal(time, (int)player.Account()["Statistics"]["SpeedBreak1"]);
            // The next ordinary level 1 shows no Speed Break panel, since the challenge state has
            // been cleared.
            Assert.Contains("SpeedBreakPanel (inactive)", player.Do(LevelTests.OpenLevelOne.Concat(new[] { "show SpeedBreakPanel" }).ToArray()));
        }

        [Fact]
        public void QuitChallengeLeavesTheNextLevelNormalAndPostsNothing()
        {
            Player player = InSpeedBreak();
            // Quits from the pause panel after GO. Four seconds let the menu load.
            player.Do("wait 3.5", "click PauseButton", "click PausePanel/QuitButton", "wait 4");
            Assert.Contains("SpeedBreakPanel (inactive)", player.Do(LevelTests.OpenLevelOne.Concat(new[] { "show SpeedBreakPanel" }).ToArray()));
            // With the challenge dropped, a full run ends on the normal results panel with Quit
            // rather than returning to the menu.
            Assert.Contains("ResultsPanelBody/QuitButton button", player.Do(LevelTests.PerfectRun.Concat(new[] { "screen" }).ToArray()));
            Assert.Null(player.Account()["Statistics"]["SpeedBreak1"]);
        }

        [Fact]
        public void RefusedHammerFailsASpeedBreakAndPostsNothing()
        {
            Player player = InSpeedBreak();
            // The Stone Block refuses the first hammer, which in a Speed Break fails the run. The
            // failed label shows, success stays hidden and the game returns to the menu.
            string failed = player.Do("wait 3.5", "tap Stone Block/Block", "tap Stone Block/Block", "wait 0.5", "show SpeedBreakFailedLabel", "show SpeedBreakSuccessLabel", "wait 6", "scene");
            Assert.DoesNotContain("SpeedBreakFailedLabel (inactive)", failed);
            Assert.Contains("SpeedBreakSuccessLabel (inactive)", failed);
            Assert.Contains("scene GameMenuScene", failed);
            Assert.Null(player.Account()["Statistics"]["SpeedBreak1"]);
        }

        [Fact]
        public void TutorialStepsCheckThemselvesAndItsStarsUnlockLevelOne()
        {
            Player player = new Player();
            player.Start();
            // Enters the tutorial and closes the new block dialog it opens with.
            player.Do("click StartGameButton", "wait 1", "click PrologueButton", "click PrologueTutorial", "wait 4", "click NewBlockDialog/CloseButton");
            // Next clicks NextButton the given number of times, and Repeat sends any command that
            // many times.
            string Next(int times) => player.Do(Enumerable.Repeat("click NextButton", times).ToArray());
            string Repeat(string command, int times) => player.Do(Enumerable.Repeat(command, times).ToArray());
            Next(4);
            Assert.Contains("(1 of 5)", player.Do("swipe left", "show Dialog04/TaskDescription"));
            // Each left swipe adds one to the task count, so five swipes in all reach (5 of 5).
            Assert.Contains("(5 of 5)", Repeat("swipe left", 4) + player.Do("show Dialog04/TaskDescription"));
            Assert.Contains("Dialog04/CheckboxSprite (inactive) playing CheckboxCompleteAnimation", player.Do("wait 2", "show Dialog04/CheckboxSprite"));
            Next(2);
            Repeat("swipe right", 5);
            // A finished task activates the next dialog after two seconds. The same pattern
            // repeats for the up, down, zoom and hammer-stat tasks below.
            Assert.DoesNotContain("(inactive)", player.Do("wait 2", "show Dialog08"));
            Next(2);
            Assert.DoesNotContain("(inactive)", player.Do("swipe up", "swipe up", "wait 2", "show Dialog11"));
            Next(2);
            Assert.DoesNotContain("(inactive)", player.Do("swipe down", "swipe down", "wait 2", "show Dialog14"));
            // Play stays paused after the last swipe task: a swipe no longer turns the camera.
            Assert.DoesNotContain("turned (45, 315", player.Do("swipe left", "wait 2", "show CameraPivot"));
            Next(2);
            Assert.DoesNotContain("(inactive)", player.Do("slide ZoomSlider 1", "slide ZoomSlider 0", "wait 2", "show Dialog17"));
            Next(3);
            Assert.DoesNotContain("(inactive)", player.Do("press HammerStatIndicator", "release HammerStatIndicator", "wait 2", "show Dialog21"));
            Next(1);
            Assert.DoesNotContain("(inactive)", player.Do("tap Red Block/Block", "wait 1.5", "show Dialog23"));
            Next(1);
            // Alternating taps count each selection, so five taps reach (5 of 5).
            string selected = player.Do("tap Blue Block/Block", "tap Red Block/Block", "tap Blue Block/Block", "tap Red Block/Block", "tap Blue Block/Block", "show Dialog24/TaskDescription");
            Assert.Contains("(5 of 5)", selected);
            player.Do("wait 2");
            Next(2);

            // Only the blue block can be attacked; the score panel shows at the end.
            Assert.Contains("BlockNameLabel (inactive)", player.Do("tapat 20 20", "tap Red Block/Block", "show BlockNameLabel"));
            // The first blue tap selects and the second attacks.
            Assert.DoesNotContain("(inactive)", player.Do("tap Blue Block/Block", "tap Blue Block/Block", "wait 2.5", "show Dialog28"));
            Assert.Contains("Dialog29/FinishButton", player.Do("click NextButton", "screen"));

            // Finish resumes play: the other blocks earn the stars that unlock level 1.
            string Break(string block) => player.Do("tap " + block, "tap " + block, "wait 1", "tap " + block, "wait 1", "tap " + block, "wait 2");
            Assert.DoesNotContain("StarScoreMiddle (inactive)", player.Do("click FinishButton") + Break("Red Block/Block") + player.Do("show StarScoreMiddle"));
            Break("Green Block/Block");
            // After quitting the results, the menu shows level 1 unlocked, and clicking it loads
            // the scene.
            string unlocked = player.Do("wait 4", "click ResultsPanelBody/QuitButton", "wait 4", "click StartGameButton", "wait 1", "click PrologueButton",
                "show PrologueLevel1/LockedPanel", "click PrologueLevel1", "wait 4", "scene");
            Assert.Contains("PrologueLevel1/LockedPanel (inactive)", unlocked);
            Assert.Contains("scene PrologueLevel1", unlocked);
        }
    }
}
