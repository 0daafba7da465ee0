using System.Collections.Generic;

// The player's account on the game server, as the last login or fetch left it. A new instance
// replaces SERVERDATA.
public class PlayFabData
{
    public static PlayFabData SERVERDATA;

    public bool accountOnline;
    public string playFabID = string.Empty;
    public string playerName = string.Empty;
    public string playerID = string.Empty;
    public string avatarURL = string.Empty;
    public string facebookID = string.Empty;
    public Dictionary<string, string> speedBreakLevels = new Dictionary<string, string>();
    public int premiumCoins;
    public bool nameChanged;
    public bool premiumCoinBoosterLevel1;
    public bool premiumCoinBoosterLevel2;
    public bool premiumCoinBoosterLevel3;
    public string selectedSpeedBreakLevel = string.Empty;

    public PlayFabData()
    {
        SERVERDATA = this;
    }
}
