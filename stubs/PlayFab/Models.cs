// Stand-in for the game server's client models (PlayFab.ClientModels): the requests and results
// that src/ sends and reads, with the fields it uses.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace PlayFab.ClientModels
{
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetPlayerProfile, GetUserVirtualCurrency, GetUserData, GetUserReadOnlyData, GetUserAccountInfo, GetTitleData, GetUserInventory;
    }

    public class PlayerProfileModel { public string PlayerId, DisplayName, AvatarUrl; }
    public class UserFacebookInfo { public string FacebookId; }
    public class UserAccountInfo { public UserFacebookInfo FacebookInfo; }
    public class UserDataRecord { public string Value; }
    public class ItemInstance { public string ItemId, ItemInstanceId; }

    public class GetPlayerCombinedInfoResultPayload
    {
        public PlayerProfileModel PlayerProfile;
        public UserAccountInfo AccountInfo;
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public Dictionary<string, int> UserVirtualCurrency = new Dictionary<string, int>();
        public Dictionary<string, UserDataRecord> UserData = new Dictionary<string, UserDataRecord>();
        public Dictionary<string, UserDataRecord> UserReadOnlyData = new Dictionary<string, UserDataRecord>();
        public List<ItemInstance> UserInventory = new List<ItemInstance>();
    }

    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDevice, AndroidDeviceId, TitleId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithFacebookRequest { public string AccessToken, TitleId; }

    /// <summary>
    /// Only three fields are kept; PlayFab's LoginResult also carries the session ticket and entity
    /// token.
    /// </summary>
    public class LoginResult
    {
        public bool NewlyCreated;
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class GetPlayerCombinedInfoRequest
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoResult { public string PlayFabId; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }
    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    /// <summary>
    /// FunctionResult is a JsonNode here, whereas PlayFab's model types it as object, so code
    /// reading it receives System.Text.Json nodes.
    /// </summary>
    public class ExecuteCloudScriptResult { public string FunctionName; public JsonNode FunctionResult; }
    public class LinkFacebookAccountRequest { public string AccessToken; }
    public class LinkFacebookAccountResult { }

    public class LinkAndroidDeviceIDRequest
    {
        public string AndroidDevice, AndroidDeviceId;
        public bool? ForceLink;
    }

    public class LinkAndroidDeviceIDResult { }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }
    public class PlayerProfileViewConstraints { public bool ShowAvatarUrl, ShowDisplayName; }

    public class GetLeaderboardRequest
    {
        public int? MaxResultsCount, StartPosition;
        public string StatisticName;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public int? MaxResultsCount;
        public string StatisticName;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class PlayerLeaderboardEntry
    {
        public string DisplayName, PlayFabId;
        public int Position, StatValue;
        public PlayerProfileModel Profile;
    }

    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; public DateTime? NextReset; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; public DateTime? NextReset; }
    public class UpdateAvatarUrlRequest { public string ImageUrl; }
    public class UpdateAvatarUrlResult { }

    public class PurchaseItemRequest
    {
        public string ItemId, VirtualCurrency;
        public int Price;
    }

    public class PurchaseItemResult { public List<ItemInstance> Items; }

    public class ValidateGooglePlayPurchaseRequest
    {
        public string CurrencyCode, ReceiptJson, Signature;
        public uint? PurchasePrice;
    }

    public class ValidateGooglePlayPurchaseResult { }
}
