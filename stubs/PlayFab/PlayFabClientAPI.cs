// Stand-in for the game server (PlayFab): a plain in-process server whose state lives in a JSON
// file in the folder that GAME_SERVER_DIR names. Its answers come on a later frame; an offline
// device gets a connection error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        ConnectionError, NotAuthenticated, AccountNotFound, NameNotAvailable, LinkedAccountAlreadyClaimed,
        InsufficientFunds, ItemNotFound, InvalidParams, CloudScriptNotFound, InvalidReceipt
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public string GenerateErrorReport() => Error + ": " + ErrorMessage;
    }

    class PlayFabException : Exception
    {
        public readonly PlayFabErrorCode Code;
        public PlayFabException(PlayFabErrorCode code, string message) : base(message) { Code = code; }
    }

    class Account
    {
        public string PlayFabId, DisplayName, FacebookId, AvatarUrl;
        public int PC;
        public List<string> Devices = new List<string>();
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
    }

    public static class PlayFabClientAPI
    {
        const int SpeedBreakChallengePrice = 100, ChangeNamePrice = 1000, FacebookLinkReward = 500;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static string session;

        static string StateFile
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_SERVER_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BlocksGameServer");
                Directory.CreateDirectory(dir);
                return Path.Combine(dir, "server.json");
            }
        }

        static List<Account> Load() => File.Exists(StateFile) ? JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(StateFile), options) : new List<Account>();

        static void Fail(PlayFabErrorCode code, string message) => throw new PlayFabException(code, message);

        // Runs a request against the stored state and answers on a later frame.
        static void Call<T>(Func<List<Account>, Account, T> work, Action<T> ok, Action<PlayFabError> fail, bool login = true)
        {
            PlayFabError error = null;
            T result = default;
            if (Application.internetReachability == NetworkReachability.NotReachable)
                error = new PlayFabError { Error = PlayFabErrorCode.ConnectionError, ErrorMessage = "Cannot resolve destination host" };
            else
            {
                List<Account> all = Load();
                Account me = all.FirstOrDefault(a => a.PlayFabId == session);
                try
                {
                    if (login && me == null) Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    result = work(all, me);
                    File.WriteAllText(StateFile, JsonSerializer.Serialize(all, options));
                }
                catch (PlayFabException e) { error = new PlayFabError { Error = e.Code, ErrorMessage = e.Message }; }
            }
            Engine.Post(() => { if (error == null) ok?.Invoke(result); else fail?.Invoke(error); });
        }

        public static bool IsClientLoggedIn() => session != null;

        static GetPlayerCombinedInfoResultPayload Payload(Account a, GetPlayerCombinedInfoRequestParams p)
        {
            GetPlayerCombinedInfoResultPayload r = new GetPlayerCombinedInfoResultPayload();
            if (p == null) return r;
            if (p.GetPlayerProfile) r.PlayerProfile = new PlayerProfileModel { PlayerId = a.PlayFabId, DisplayName = a.DisplayName, AvatarUrl = a.AvatarUrl };
            if (p.GetUserAccountInfo) r.AccountInfo = new UserAccountInfo { FacebookInfo = a.FacebookId == null ? null : new UserFacebookInfo { FacebookId = a.FacebookId } };
            if (p.GetTitleData)
                r.TitleData = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "TitleData.json")));
            if (p.GetUserVirtualCurrency) r.UserVirtualCurrency["PC"] = a.PC;
            if (p.GetUserData) r.UserData = a.Data.ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value });
            if (p.GetUserReadOnlyData) r.UserReadOnlyData = a.ReadOnlyData.ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value });
            if (p.GetUserInventory) r.UserInventory = a.Inventory.ToList();
            return r;
        }

        static string FacebookUser(string token)
        {
            // Tokens of the Facebook stand-in read "fb|<user id>|<nonce>".
            string[] parts = (token ?? string.Empty).Split('|');
            if (parts.Length != 3 || parts[0] != "fb") Fail(PlayFabErrorCode.InvalidParams, "Invalid Facebook access token");
            return parts[1];
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                Account a = all.FirstOrDefault(x => x.Devices.Contains(request.AndroidDeviceId));
                bool created = a == null;
                if (created)
                {
                    if (request.CreateAccount != true) Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                    a = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
                    a.Devices.Add(request.AndroidDeviceId);
                    all.Add(a);
                }
                session = a.PlayFabId;
                return new LoginResult { NewlyCreated = created, PlayFabId = a.PlayFabId, InfoResultPayload = Payload(a, request.InfoRequestParameters) };
            }, resultCallback, errorCallback, false);

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                string user = FacebookUser(request.AccessToken);
                Account a = all.FirstOrDefault(x => x.FacebookId == user);
                if (a == null) Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                session = a.PlayFabId;
                return new LoginResult { PlayFabId = a.PlayFabId, InfoResultPayload = new GetPlayerCombinedInfoResultPayload() };
            }, resultCallback, errorCallback, false);

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                Account a = all.FirstOrDefault(x => x.PlayFabId == (request.PlayFabId ?? me.PlayFabId));
                if (a == null) Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                return new GetPlayerCombinedInfoResult { PlayFabId = a.PlayFabId, InfoResultPayload = Payload(a, request.InfoRequestParameters) };
            }, resultCallback, errorCallback);

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                if (string.IsNullOrEmpty(request.DisplayName) || request.DisplayName.Length < 3 || request.DisplayName.Length > 25) Fail(PlayFabErrorCode.InvalidParams, "Display name must be 3 to 25 characters");
                if (all.Any(a => a != me && string.Equals(a.DisplayName, request.DisplayName, StringComparison.OrdinalIgnoreCase))) Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
                me.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = me.DisplayName };
            }, resultCallback, errorCallback);

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                foreach (var d in request.Data) me.Data[d.Key] = d.Value;
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);

        public static void UpdateAvatarUrl(UpdateAvatarUrlRequest request, Action<UpdateAvatarUrlResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) => { me.AvatarUrl = request.ImageUrl; return new UpdateAvatarUrlResult(); }, resultCallback, errorCallback);

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                string user = FacebookUser(request.AccessToken);
                if (all.Any(a => a != me && a.FacebookId == user)) Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Another user is already linked to this Facebook account");
                me.FacebookId = user;
                return new LinkFacebookAccountResult();
            }, resultCallback, errorCallback);

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                Account owner = all.FirstOrDefault(a => a.Devices.Contains(request.AndroidDeviceId));
                if (owner != null && owner != me)
                {
                    if (request.ForceLink != true) Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Device already linked to another account");
                    owner.Devices.Remove(request.AndroidDeviceId);
                }
                if (!me.Devices.Contains(request.AndroidDeviceId)) me.Devices.Add(request.AndroidDeviceId);
                return new LinkAndroidDeviceIDResult();
            }, resultCallback, errorCallback);

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                // A statistic keeps the highest value that the player posted.
                foreach (StatisticUpdate s in request.Statistics)
                    me.Statistics[s.StatisticName] = me.Statistics.TryGetValue(s.StatisticName, out int best) ? Math.Max(best, s.Value) : s.Value;
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);

        static PlayerLeaderboardEntry Entry(Account a, int position, int value) => new PlayerLeaderboardEntry
        {
            DisplayName = a.DisplayName, PlayFabId = a.PlayFabId, Position = position, StatValue = value,
            Profile = new PlayerProfileModel { PlayerId = a.PlayFabId, DisplayName = a.DisplayName, AvatarUrl = a.AvatarUrl }
        };

        // Highest value first, positions from 0.
        static List<PlayerLeaderboardEntry> Board(List<Account> all, string statistic) =>
            all.Where(a => a.Statistics.ContainsKey(statistic)).OrderByDescending(a => a.Statistics[statistic])
                .Select((a, i) => Entry(a, i, a.Statistics[statistic])).ToList();

        // The boards reset weekly, on Monday at midnight UTC.
        static DateTime NextReset()
        {
            DateTime today = DateTime.UtcNow.Date;
            int days = ((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7;
            return today.AddDays(days == 0 ? 7 : days);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) => new GetLeaderboardResult
            {
                Leaderboard = Board(all, request.StatisticName).Skip(request.StartPosition ?? 0).Take(request.MaxResultsCount ?? 100).ToList(),
                NextReset = NextReset()
            }, resultCallback, errorCallback);

        // A player without a value stands at position 0 with the value 0.
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                List<PlayerLeaderboardEntry> board = Board(all, request.StatisticName);
                int index = board.FindIndex(e => e.PlayFabId == me.PlayFabId);
                int count = request.MaxResultsCount ?? 10;
                List<PlayerLeaderboardEntry> around = index < 0 ? new List<PlayerLeaderboardEntry> { Entry(me, 0, 0) }
                    : board.Skip(Math.Max(0, Math.Min(index - count / 2, board.Count - count))).Take(count).ToList();
                return new GetLeaderboardAroundPlayerResult { Leaderboard = around, NextReset = NextReset() };
            }, resultCallback, errorCallback);

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                if (request.ItemId != "SpeedBreakChallenge") Fail(PlayFabErrorCode.ItemNotFound, "Item not found in catalog");
                if (request.VirtualCurrency != "PC" || request.Price != SpeedBreakChallengePrice) Fail(PlayFabErrorCode.InvalidParams, "Wrong price or currency");
                if (me.PC < request.Price) Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
                me.PC -= request.Price;
                ItemInstance item = new ItemInstance { ItemId = request.ItemId, ItemInstanceId = Guid.NewGuid().ToString("N") };
                me.Inventory.Add(item);
                return new PurchaseItemResult { Items = new List<ItemInstance> { item } };
            }, resultCallback, errorCallback);

        // Grants the product named in the receipt.
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) =>
            {
                string product = null;
                try { product = JsonNode.Parse(request.ReceiptJson)?["productId"]?.GetValue<string>(); } catch (JsonException) { }
                if (string.IsNullOrEmpty(product) || string.IsNullOrEmpty(request.Signature)) Fail(PlayFabErrorCode.InvalidReceipt, "Invalid receipt");
                me.Inventory.Add(new ItemInstance { ItemId = product, ItemInstanceId = Guid.NewGuid().ToString("N") });
                return new ValidateGooglePlayPurchaseResult();
            }, resultCallback, errorCallback);

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call((all, me) => new ExecuteCloudScriptResult { FunctionName = request.FunctionName, FunctionResult = CloudScript(me, request.FunctionName, JsonSerializer.SerializeToNode(request.FunctionParameter)) }, resultCallback, errorCallback);

        static JsonNode CloudScript(Account me, string name, JsonNode args)
        {
            switch (name)
            {
                case "RewardPremiumCoinsADS":
                    // Ten coins a star, multiplied by the best premium coin booster owned.
                    int stars = args?["starScore"]?.GetValue<int>() ?? 0;
                    float multiplier = me.Inventory.Any(i => i.ItemId == "booster.premiumcoin.level3") ? 3f
                        : me.Inventory.Any(i => i.ItemId == "booster.premiumcoin.level2") ? 2f
                        : me.Inventory.Any(i => i.ItemId == "booster.premiumcoin.level1") ? 1.5f : 1f;
                    int coins = (int)(stars * 10 * multiplier);
                    me.PC += coins;
                    return new JsonObject { ["totalStars"] = stars, ["multiplier"] = multiplier, ["premiumCoins"] = coins };
                case "ConsumeSpeedBreakChallengeTicket":
                    string id = args?.GetValue<string>();
                    me.Inventory.RemoveAll(i => i.ItemInstanceId == id);
                    return null;
                case "DeductPremiumCoinsChangeName":
                    // The first change is free; each later one costs 1000.
                    if (me.ReadOnlyData.TryGetValue("CHANGENAME", out string changed) && changed == "true")
                    {
                        if (me.PC < ChangeNamePrice) Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
                        me.PC -= ChangeNamePrice;
                    }
                    me.ReadOnlyData["CHANGENAME"] = "true";
                    return null;
                case "RewardPremiumCoinsForFBLink":
                    me.PC += FacebookLinkReward;
                    return null;
            }
            Fail(PlayFabErrorCode.CloudScriptNotFound, "No function named " + name);
            return null;
        }
    }
}
