/*
 * Drives the game's menu end to end through Player. Each test starts one or more runs of the host,
 * types command strings with Do, and checks the printed text those commands and their frames
 * return, such as "X text \"...\"" lines or "(inactive)" markers. Account state is read and edited
 * directly in the shared server.json. Start is called again after such edits so that the next
 * run's login loads them. Tests that need two devices pass the first player's Server folder to the
 * second, so both see the same accounts.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Most tests use this helper. It builds a Player on a fresh temp folder unless a server
        /// folder is given. It sets the device id before Start so that login binds the account to
        /// that id, and it returns the player already at the menu.
        /// </summary>
        static Player Started(string server = null, string device = "device-a")
        {
            Player player = new Player(server) { Device = device };
            player.Start();
            return player;
        }

        [Fact]
        public void ChangeName()
        {
            // The first device's name is read from server.json so the second device can try to
            // claim it. Both accounts live in the same file because the second Started call
            // receives other.Server.
            Player other = Started();
            string taken = (string)other.Account()["DisplayName"];
            Player player = Started(other.Server, "device-b");
            player.Do("click AccountButton", "click ChangeNameButton");

            // An empty name and a three-character name must both get the minimum-length message;
            // "abc" is one character short of the four the message names.
            foreach (string tooShort in new[] { "", "abc" })
                Assert.Contains("\"Specified Player Name is less than 4 chars.\"", player.Do("type NameInput " + tooShort, "click ConfirmButton", "show ChangeNameMessage"));
            // The wait gives the server reply time to arrive before the message is shown. The
            // check for "not interactable" on the combined output shows that the confirm button
            // can be used again after a refusal.
            string refused = player.Do("type NameInput " + taken, "click ConfirmButton", "wait 0.3", "show ChangeNameMessage", "show ConfirmButton");
            Assert.Contains("\"Player Name already taken.\"", refused);
            Assert.DoesNotContain("not interactable", refused);

            // The first change is free.
            string changed = player.Do("type NameInput Hammerer", "click ConfirmButton", "wait 0.3",
                "show AccountPanelOnline/PlayerName", "show AccountDetailsPanel/PlayerName", "show ChangeNamePanel", "show ChangeNameFreeLabel", "show ChangeName1000CoinsLabel");
            Assert.Contains("AccountPanelOnline/PlayerName text \"Hammerer\"", changed);
            Assert.Contains("AccountDetailsPanel/PlayerName text \"Hammerer\"", changed);
            Assert.Contains("ChangeNamePanel (inactive)", changed);
            Assert.Contains("ChangeNameFreeLabel (inactive)", changed);
            Assert.Contains("ChangeName1000CoinsLabel text", changed);
            // Account() re-reads server.json, so these checks show that the rename was stored on
            // the server and not only displayed. PC staying at 0 shows that the first change
            // charged nothing.
            Assert.Equal("Hammerer", (string)player.Account()["DisplayName"]);
            Assert.Equal(0, (int)player.Account()["PC"]);

            // Later changes cost 1000 coins.
            Assert.Contains("\"Insufficient Premium Coins to change Name.\"", player.Do("click ChangeNameButton", "type NameInput Smasher", "click ConfirmButton", "show ChangeNameMessage"));
            // Edit rewrites this device's record, and Start begins a new run so login picks up the
            // coins. Trace: 1200 minus the 1000-coin fee leaves 200, the value both the label and
            // the record must show.
            player.Edit(a => a["PC"] = 1200);
            player.Start();
            string paid = player.Do("click AccountButton", "click ChangeNameButton", "type NameInput Smasher", "click ConfirmButton", "wait 0.5", "show PremiumCoinsLabel");
            Assert.Contains("PremiumCoinsLabel text \"200\"", paid);
            Assert.Equal(200, (int)player.Account()["PC"]);
            Assert.Equal("Smasher", (string)player.Account()["DisplayName"]);
        }

        [Fact]
        public void FacebookLinkRewardsAndRelinksAnotherDevice()
        {
            // No Device is set, so the default "device-a" applies. FacebookUser reaches the run
            // through an environment variable that is set again on every call.
            Player first = new Player { FacebookUser = "fb-1" };
            first.Start();
            // This is captured before linking, so the later "sprite" check shows that the link set
            // the profile image.
            string before = first.Do("show AccountDetailsPanel/ProfileImage");
            string linked = first.Do("click AccountButton", "click LinkFacebookButton", "wait 1.5",
                "show PremiumCoinsLabel", "show FacebookConnectedLabel", "show LinkFacebookButton", "show AccountDetailsPanel/ProfileImage");
            // A fresh account holds 0 coins, as ChangeName's free rename shows, so the whole 500
            // comes from linking.
            Assert.Contains("PremiumCoinsLabel text \"500\"", linked);
            Assert.DoesNotContain("FacebookConnectedLabel (inactive)", linked);
            Assert.Contains("LinkFacebookButton (inactive)", linked);
            Assert.DoesNotContain("sprite", before);
            Assert.Contains("ProfileImage sprite", linked);
            Assert.Equal(500, (int)first.Account()["PC"]);
            Assert.Equal("fb-1", (string)first.Account()["FacebookId"]);

            // The same Facebook user on another device: re-link, and this device logs into that account.
            Player second = new Player(first.Server) { Device = "device-b", FacebookUser = "fb-1" };
            second.Start();
            // The second device shares first.Server and the same Facebook user. Linking therefore
            // finds that user already bound and must open the re-link dialog.
            Assert.DoesNotContain("(inactive)", second.Do("click AccountButton", "click LinkFacebookButton", "wait 0.5", "show ReLinkFacebookDialog"));
            // Proceed reloads into GameMenuScene under the first account; the long wait covers
            // that reload.
            string relinked = second.Do("click ProceedButton", "wait 9", "show AccountPanelOnline/PlayerName");
            Assert.Contains("[scene] GameMenuScene", relinked);
            Assert.Contains("PlayerName text \"" + (string)first.Account()["DisplayName"] + "\"", relinked);
            // Account() returns the first record whose Devices list holds this device's id. Equal
            // PlayFabIds mean that record is the first device's account.
            Assert.Equal((string)first.Account()["PlayFabId"], (string)second.Account()["PlayFabId"]);
        }

        [Fact]
        public void FacebookLoginFailureShowsTheError()
        {
            // FacebookUser is left null, so the environment variable is removed for the run. Only
            // the "Facebook Login : " prefix is checked, because the rest of the text is the
            // failure's own description.
            Player player = Started();
            string failed = player.Do("click AccountButton", "click LinkFacebookButton", "wait 0.5", "show ErrorDescription", "show LinkFacebookButton");
            Assert.Contains("ErrorDescription text \"Facebook Login : ", failed);
            Assert.DoesNotContain("not interactable", failed);
        }

        [Fact]
        public void MenuButtonsOpenTheirPanelsAndBackReturns()
        {
            Player player = Started();
            // The start button's path marks the main panel in the "screen" dump. Each step checks
            // that it is absent or present.
            const string main = "GameMenuPanel/StartGameButton";
            Assert.DoesNotContain(main, player.Do("click StartGameButton", "wait 1", "screen"));
            Assert.Contains("PrologueSelectPanel/ProgressPanel", player.Do("click PrologueButton", "wait 0.5", "screen"));
            Assert.Contains("ChapterSelectPanel/PrologueButton", player.Do("click PrologueSelectPanel/BackButton", "wait 0.5", "screen"));
            Assert.Contains(main, player.Do("click ChapterSelectPanel/BackButton", "wait 1", "screen"));

            foreach (string pedia in new[] { "Blockpedia", "Hammerpedia" })
            {
                Assert.Contains(pedia + "Panel/BackButton", player.Do("click " + pedia + "Button", "wait 1", "screen"));
                string back = player.Do("click " + pedia + "Panel/BackButton", "wait 1", "screen");
                Assert.DoesNotContain(pedia + "Panel/BackButton", back);
                Assert.Contains(main, back);
            }
            foreach (string menu in new[] { "Credits", "Rankings", "Shop", "Options" })
            {
                Assert.Contains(menu + "MenuUI/", player.Do("click " + menu + "Button", "wait 1", "screen"));
                // Rankings keeps its back button one level deeper, under RankingsPanel. Showing
                // the MenuUI itself lets the test check that the menu went inactive, not just that
                // the main panel reappeared.
                string back = player.Do("click " + menu + "MenuUI/" + (menu == "Rankings" ? "RankingsPanel/" : "") + "BackButton", "wait 1", "show " + menu + "MenuUI", "screen");
                Assert.Contains(menu + "MenuUI (inactive)", back);
                Assert.Contains(main, back);
            }
        }

        [Fact]
        public void OptionsAreKeptForTheNextStart()
        {
            Player player = Started();
            // These settings are changed in one run. Start on the same Player reuses the same Data
            // folder, so the next run has to read them back from there.
            player.Do("click OptionsButton", "wait 0.5", "click MusicOnButton", "click SoundFXOnButton", "slide MusicVolumeSlider 0.25", "slide SoundFXVolumeSlider 0.5");
            player.Start();
            string options = player.Do("click OptionsButton", "wait 0.5", "screen");
            Assert.Contains("OptionsMenuUI/MusicOffButton button", options);
            Assert.Contains("OptionsMenuUI/SoundFXOffButton button", options);
            // After an On button is clicked, the screen lists the Off button in its place, so no
            // On button may appear.
            Assert.DoesNotContain("MusicOnButton", options);
            Assert.Contains("MusicVolumeSlider value 0.25", options);
            Assert.Contains("SoundFXVolumeSlider value 0.5", options);
        }

        [Fact]
        public void ProgressShowsStarsAndUnlocksAfterTwoStars()
        {
            // WithLevels starts, uploads a save, and starts again, so this run's login has loaded
            // the two tutorial stars.
            Player player = Player.WithLevels("\"PrologueTutorial\":2");
            string progress = player.Do("show PrologueTutorial/StarPanel/Star2", "show PrologueTutorial/StarPanel/Star3", "show StarProgressLabel", "show PercentageLabel", "show PrologueLevel1/LockedPanel");
            Assert.Contains("Star2 sprite GameStarScore", progress);
            Assert.Contains("Star3 sprite GameStarEmpty", progress);
            // The tutorial's 2 stars are counted against 9 possible, and 2 / 9 is about 22.2%,
            // shown as "22%".
            Assert.Contains("text \"2 / 9\"", progress);
            Assert.Contains("text \"22%\"", progress);
            // Two tutorial stars unlock level 1, so its lock panel is hidden.
            Assert.Contains("PrologueLevel1/LockedPanel (inactive)", progress);

            // ServerSave replaces the whole save, so after this Start only one tutorial star
            // remains and the lock panel must be active again.
            player.ServerSave("", "", "\"PrologueTutorial\":1");
            player.Start();
            Assert.DoesNotContain("(inactive)", player.Do("show PrologueLevel1/LockedPanel"));

            // Three levels at three stars each give 9 of 9, and the completion tag must turn pure
            // green.
            player.ServerSave("", "", "\"PrologueTutorial\":3,\"PrologueLevel1\":3,\"PrologueLevel2\":3");
            player.Start();
            Assert.Contains("CompletionTag color RGBA(0, 1, 0, 1)", player.Do("show CompletionTag"));
        }

        [Fact]
        public void LockedLevelAndEntryDontOpen()
        {
            Player player = Started();
            // A fresh account has no stars, so level 1 stays locked. The click is reported as not
            // clickable, and after the wait the scene is still GameMenuScene.
            string level = player.Do("click StartGameButton", "wait 1", "click PrologueButton", "click PrologueLevel1", "wait 4", "scene");
            Assert.Contains("not clickable PrologueLevel1", level);
            Assert.Contains("scene GameMenuScene", level);
            // Back out to the main panel and try a locked encyclopedia entry the same way. Its
            // details panel must stay inactive.
            string entry = player.Do("click PrologueSelectPanel/BackButton", "wait 0.5", "click ChapterSelectPanel/BackButton", "wait 1",
                "click BlockpediaButton", "wait 1", "click BlockContainer01", "wait 0.5", "show BlockpediaDetailsPanel");
            Assert.Contains("not clickable BlockContainer01", entry);
            Assert.Contains("BlockpediaDetailsPanel (inactive)", entry);
        }

        [Fact]
        public void EncyclopediaEntryShowsItsDetailsAndIsMarkedSeen()
        {
            Player player = Started();
            // BlockContainer02 is saved with 0 and must show as unlocked yet still new.
            // BlockContainer03 has no entry and must stay locked.
            player.ServerSave("\"BlockContainer01\":1,\"BlockContainer02\":0", "\"HammerContainer01\":0", "\"PrologueTutorial\":2");
            player.Start();
            string menu = player.Do("show BlockpediaButton/NewTag", "show BlockContainer02/NewTag", "show BlockContainer02/LockedPanel", "show BlockContainer03/LockedPanel");
            // The "\n" after the path means the line ends with the bare name, so the tag carries
            // no "(inactive)" suffix.
            Assert.Contains("BlockpediaButton/NewTag\n", menu);
            Assert.Contains("BlockContainer02/NewTag text", menu);
            Assert.Contains("BlockContainer02/LockedPanel (inactive)", menu);
            Assert.DoesNotContain("BlockContainer03/LockedPanel (inactive)", menu);

            string details = player.Do("click BlockpediaButton", "wait 1", "click BlockContainer02", "wait 0.5",
                "show Block02Description", "show BlockContainer02/NewTag", "show BlockpediaButton/NewTag");
            Assert.Contains("Block02Description text \"Stone Block:", details);
            // Opening the entry clears its own tag, and the menu button's tag goes inactive with
            // it.
            Assert.Contains("BlockContainer02/NewTag (inactive)", details);
            Assert.Contains("BlockpediaButton/NewTag (inactive)", details);

            // The model explodes when tapped; back closes the details and clears the pieces.
            Assert.Contains("BlockModelPanel/BlockExplosion(Clone) at", player.Do("tap BlockModel", "show BlockExplosion(Clone)"));
            // Back must deactivate the explosion clone and return to the Blockpedia list, not to
            // the main panel.
            string back = player.Do("click BlockpediaDetailsPanel/BackButton", "wait 0.5", "show BlockExplosion(Clone)", "screen");
            Assert.Contains("BlockExplosion(Clone) (inactive)", back);
            Assert.Contains("BlockpediaPanel/BackButton", back);
            Assert.DoesNotContain("GameMenuPanel/StartGameButton", back);

            // Seen in this run: the level no longer shows it as a new block.
            Assert.Contains("NewBlockInterface (inactive)", player.Do("click BlockpediaPanel/BackButton", "wait 1", "click StartGameButton", "wait 1",
                "click PrologueButton", "click PrologueLevel1", "wait 4", "show NewBlockInterface"));
        }

        [Fact]
        public void RankingsListTheTopTenTheOwnPlaceAndUnranked()
        {
            Player player = Started();
            // The player's score is -2500, lower than any of the racers added next.
            player.Edit(a => a["Statistics"] = new System.Text.Json.Nodes.JsonObject { ["SpeedBreak1"] = -2500 });
            string file = Path.Combine(player.Server, "server.json");
            System.Text.Json.Nodes.JsonArray all = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file)).AsArray();
            // Eleven accounts get scores -1000, -1050 … -1500. Their empty Devices lists keep Mine
            // from ever matching them. All eleven rank above -2500, so the player is twelfth and
            // only panels 0 to 9 appear. The shown times are the negated score divided by 100:
            // -1000 gives "10 secs" and -2500 gives "25 secs".
            for (int i = 0; i < 11; i++)
                all.Add(System.Text.Json.Nodes.JsonNode.Parse("{\"PlayFabId\":\"R" + i + "\",\"DisplayName\":\"Racer" + i + "\",\"Devices\":[],\"Statistics\":{\"SpeedBreak1\":" + (-1000 - i * 50) + "}}"));
            // No Start follows, so the board must read this file when it opens.
            File.WriteAllText(file, all.ToJsonString());

            string board = player.Do("click RankingsButton", "wait 1", "screen");
            Assert.Contains("RankingItemPanel0/PlayerName text \"Racer0\"", board);
            Assert.Contains("RankingItemPanel0/PlayerScore text \"10 secs\"", board);
            Assert.Contains("RankingItemPanel9/PlaceNumber text \"10\"", board);
            Assert.DoesNotContain("RankingItemPanel10", board);
            Assert.Contains("RankingContainer/PlaceNumber text \"12\"", board);
            Assert.Contains("RankingContainer/PlayerScore text \"25 secs\"", board);
            Assert.Contains("NextResetLabel text \"NEXT RESET : ", board);

            // A tap while the second board loads is ignored; with no score the player is unranked.
            string second = player.Do("click SpeedBreak2Button", "click SpeedBreak1Button", "wait 1", "screen");
            Assert.DoesNotContain("RankingItemPanel0", second);
            Assert.Contains("UnrankedLabel text \"UNRANKED\"", second);
        }

        [Fact]
        public void ShopRefusesUnpaidPurchasesAndActivatesPaidBoosters()
        {
            Player player = Started();
            string shop = player.Do("click ShopButton", "wait 0.5", "click BoosterLevel1Button", "wait 0.5", "screen");
            Assert.Contains("BoosterLevel1Button/PricePanel/PriceTag text \"$0.99\"", shop);
            Assert.Contains("BoosterLevel2Button/LockedPanel", shop);
            // An unpaid attempt must leave the server inventory empty.
            Assert.Empty(player.Account()["Inventory"].AsArray());

            // Set writes a static field in the current run's load context, so it needs a started
            // run and affects only that run.
            player.Set("UnityEngine.Purchasing.UnityPurchasing", "payNextPurchase", true);
            string paid = player.Do("click BoosterLevel1Button", "wait 0.5", "screen");
            Assert.Contains("BoosterLevel1Button/PricePanel/PriceTag text \"ACTIVE\"", paid);
            Assert.Contains("BoosterLevel1Button button (not interactable)", paid);
            Assert.DoesNotContain("BoosterLevel2Button/LockedPanel", paid);
            Assert.Equal("booster.premiumcoin.level1", (string)player.Account()["Inventory"][0]["ItemId"]);

            // A fresh run still shows the booster active, so the state comes from the stored
            // inventory and not from the previous run.
            player.Start();
            Assert.Contains("BoosterLevel1Button/PricePanel/PriceTag text \"ACTIVE\"", player.Do("click ShopButton", "wait 0.5", "screen"));
        }

        [Fact]
        public void ShopNotInitialisedSaysSo()
        {
            // Offline makes each call set GAME_OFFLINE to "1" for the run, and the shop must
            // report that it was never initialised.
            Player player = new Player { Offline = true };
            player.Start();
            Assert.Contains("\"Shop is not Initialized. Please Check your connection.\"", player.Do("click ShopButton", "click BoosterLevel1Button", "show ErrorDescription"));
        }

        [Fact]
        public void SpeedBreakChallengeFromTheMenu()
        {
            // Three stars on level 1 make the Speed Break 1 challenge panel appear in the prologue
            // list.
            Player player = Player.WithLevels("\"PrologueLevel1\":3");
            string open = player.Do("click StartGameButton", "wait 1", "click PrologueButton", "show SpeedBreakLabel", "click SpeedBreakPanel(Clone)", "show ChallengeSpeedBreakDialog");
            Assert.Contains("SpeedBreakLabel text \"Challenge Speed Break 1\"", open);
            Assert.DoesNotContain("ChallengeSpeedBreakDialog (inactive)", open);

            // A fresh account has 0 coins, so buying the challenge must fail and leave its button
            // usable.
            string poor = player.Do("click BringItOnButton", "wait 0.5", "show ErrorDescription", "show BringItOnButton");
            Assert.Contains("\"Insufficient Premium Coins to Buy a SpeedBreak Challenge.\"", poor);
            Assert.DoesNotContain("not interactable", poor);

            // Playing normally enters the level with the Speed Break panel hidden.
            Assert.Contains("[scene] PrologueLevel1", player.Do("click NormalGameButton", "wait 4"));
            Assert.Contains("SpeedBreakPanel (inactive)", player.Do("show SpeedBreakPanel"));

            // With 150 coins the purchase succeeds. The record must drop to 50, so the challenge
            // costs 100.
            player.Edit(a => a["PC"] = 150);
            player.Start();
            string bought = player.Do("click StartGameButton", "wait 1", "click PrologueButton", "click SpeedBreakPanel(Clone)", "click BringItOnButton", "wait 4", "show SpeedBreakPanel");
            Assert.Contains("[scene] PrologueLevel1", bought);
            Assert.DoesNotContain("SpeedBreakPanel (inactive)", bought);
            Assert.Equal(50, (int)player.Account()["PC"]);
        }

        [Fact]
        public void RateOpensTheStoreLink()
        {
            // The rate button prints the store address it opens on a "[url]" line.
            Assert.Contains("[url] market://details?id=", Started().Do("click RateButton"));
        }
    }
}
