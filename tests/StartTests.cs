/*
 * End-to-end startup tests that drive a Player, whose Start and Do calls return text logs. Do
 * takes commands such as show, click and wait. Assertions check that text for loading and scene
 * lines, object text and "(inactive)" markers, and also check files under Data and Server and the
 * Account dictionary. Offline can be switched between steps, so a test can start offline and then
 * reload online, or the reverse.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartLoadsSavesLogsInAndOpensTheMenu()
        {
            Player player = new Player();
            string start = player.Start();
            Assert.Contains("[loading] LOADING - 100%", start);
            Assert.Contains("[scene] GameMenuScene", start);
            Assert.True(File.Exists(Path.Combine(player.Data, "HammerBlocksData.dat")));
            string name = (string)player.Account()["DisplayName"];
            // "Player" followed by exactly six digits, such as Player042917.
            Assert.Matches("^Player[0-9]{6}$", name);
            Assert.Contains("PlayerName text \"" + name + "\"", player.Do("show AccountPanelOnline/PlayerName"));

            // A second start logs into the same account; a corrupt save is deleted.
            File.WriteAllText(Path.Combine(player.Data, "HammerBlocksData.dat"), "corrupt");
            // This is a second Start on the same Player after the save was overwritten. The name
            // must match the first start, and the file must be gone.
            player.Start();
            Assert.Contains("PlayerName text \"" + name + "\"", player.Do("show AccountPanelOnline/PlayerName"));
            Assert.False(File.Exists(Path.Combine(player.Data, "HammerBlocksData.dat")));
        }

        [Fact]
        public void OfflineStartShowsTheOfflineAccountPanel()
        {
            Player player = new Player { Offline = true };
            player.Start();
            string panel = player.Do("show AccountPanelOffline", "show AccountPanelOffline/WifiIcon", "show AccountPanelOnline");
            Assert.DoesNotContain("AccountPanelOffline (inactive)", panel);
            Assert.DoesNotContain("WifiIcon (inactive)", panel);
            Assert.Contains("AccountPanelOnline (inactive)", panel);
            // An offline start is expected to leave no server.json in the Server directory.
            Assert.False(File.Exists(Path.Combine(player.Server, "server.json")));
        }

        [Fact]
        public void AccountPanelShowsTheAccountAndReloadsIt()
        {
            Player player = new Player();
            player.Start();
            string id = (string)player.Account()["PlayFabId"];
            // Each show adds its object's line to the returned text, so the single DoesNotContain
            // below covers all four objects.
            string details = player.Do("click AccountButton", "show AccountDetailsPanel/PlayerID", "show PremiumCoinsLabel", "show ChangeNameFreeLabel", "show LinkFacebookButton");
            Assert.Contains("text \"PLAYERID : " + id + "\"", details);
            Assert.Contains("PremiumCoinsLabel text \"0\"", details);
            Assert.DoesNotContain("(inactive)", details);

            // Logged in: the details are fetched again and the menu reloaded.
            Assert.Contains("[scene] GameMenuScene", player.Do("click AccountDetailsPanel/ReloadButton", "wait 5"));

            // Offline device: the no-internet dialog.
            player.Offline = true;
            // Going offline after start should make the reload open an active NoInternetDialog
            // instead of reloading the menu.
            Assert.DoesNotContain("(inactive)", player.Do("click AccountButton", "click AccountDetailsPanel/ReloadButton", "show NoInternetDialog"));
        }

        [Fact]
        public void ReloadAfterAnOfflineStartRunsTheWholeStartAgain()
        {
            Player player = new Player { Offline = true };
            player.Start();
            player.Offline = false;
            // The 20% loading line shows the whole load ran again, not just a panel refresh.
            string reload = player.Do("click AccountPanelOffline/ReloadButton", "wait 9", "show AccountPanelOnline");
            Assert.Contains("[loading] LOADING - 20%", reload);
            Assert.DoesNotContain("AccountPanelOnline (inactive)", reload);
            Assert.NotNull(player.Account());
        }
    }
}
