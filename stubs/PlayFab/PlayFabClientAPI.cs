// Sign-in and economy service stand-in (plain, not the PlayFab SDK): the client calls, answered on a later frame; accounts kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;
        internal string Api;
        public string GenerateErrorReport() { return Api + ": " + ErrorMessage; }
    }

    /// <summary>Runs the queued callbacks, each on a frame after the one of its call.</summary>
    class PlayFabDispatcher : MonoBehaviour
    {
        void Update() { PlayFabClientAPI.Dispatch(); }
    }

    /// <summary>Accounts, inventories, statistics and user data kept in PlayFab.json under Application.persistentDataPath; title data from TitleData.json.</summary>
    public static class PlayFabClientAPI
    {
        class Account
        {
            public string PlayFabId, DisplayName;
            public int Gold;
            public List<string> Items = new List<string>();
            public Dictionary<string, int> Stats = new Dictionary<string, int>();
            public Dictionary<string, string> Data = new Dictionary<string, string>();
        }

        class TitleData { public string CatalogVersion; public int StartingGD; public List<CatalogItem> Catalog; }

        class Refusal : Exception { public Refusal(string message) : base(message) { } }

        const string Currency = "GD", KillStatistic = "kills", KillReward = "TMP";
        const int KillsForReward = 200;

        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };
        static Dictionary<string, Account> s_Accounts = new Dictionary<string, Account>();
        static readonly Queue<(int Frame, Action Run)> s_Queue = new Queue<(int, Action)>();
        static Account s_Login;
        static TitleData s_Title;
        static PlayFabDispatcher s_Dispatcher;

        static TitleData Title
        {
            get
            {
                if (s_Title == null)
                    using (var stream = typeof(PlayFabClientAPI).Assembly.GetManifestResourceStream("TitleData.json"))
                        s_Title = JsonSerializer.Deserialize<TitleData>(stream, new JsonSerializerOptions { IncludeFields = true });
                return s_Title;
            }
        }

        static string AccountsFile { get { return Path.Combine(Application.persistentDataPath, "PlayFab.json"); } }

        static void Save() { File.WriteAllText(AccountsFile, JsonSerializer.Serialize(s_Accounts, s_Options)); }

        /// <summary>Host hook: reads the accounts back from their file and forgets the login and the queued callbacks.</summary>
        public static void Reset()
        {
            s_Accounts = File.Exists(AccountsFile) ? JsonSerializer.Deserialize<Dictionary<string, Account>>(File.ReadAllText(AccountsFile), s_Options) : new Dictionary<string, Account>();
            s_Login = null;
            s_Queue.Clear();
        }

        public static bool IsClientLoggedIn() { return s_Login != null; }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login("LoginWithCustomID", "custom:" + request.CustomId, request.CreateAccount, resultCallback, errorCallback);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login("LoginWithAndroidDeviceID", "device:" + request.AndroidDeviceId, request.CreateAccount, resultCallback, errorCallback);
        }

        public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetPhotonAuthenticationToken", a => new GetPhotonAuthenticationTokenResult
            {
                PhotonCustomAuthenticationToken = "token-" + a.PlayFabId + "-" + request.PhotonApplicationId
            }, resultCallback, errorCallback);
        }

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetPlayerProfile", a =>
            {
                var player = s_Accounts.Values.FirstOrDefault(x => x.PlayFabId == request.PlayFabId);
                if (player == null) throw new Refusal("Player not found");
                return new GetPlayerProfileResult { PlayerProfile = new PlayerProfileModel { DisplayName = player.DisplayName } };
            }, resultCallback, errorCallback);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetPlayerStatistics", a => new GetPlayerStatisticsResult
            {
                Statistics = request.StatisticNames.Where(a.Stats.ContainsKey).Select(n => new StatisticValue { StatisticName = n, Value = a.Stats[n] }).ToList()
            }, resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetUserInventory", a => new GetUserInventoryResult
            {
                Inventory = a.Items.Select(id => new ItemInstance { ItemId = id }).ToList(),
                VirtualCurrency = new Dictionary<string, int> { { Currency, a.Gold } }
            }, resultCallback, errorCallback);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetCatalogItems", a =>
            {
                // The version must equal the title data's exactly, so a null CatalogVersion is
                // refused here, where PlayFab falls back to the title's primary catalog.
                if (request.CatalogVersion != Title.CatalogVersion) throw new Refusal("Unknown catalog version " + request.CatalogVersion);
                return new GetCatalogItemsResult { Catalog = Title.Catalog.ToList() };
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetUserData", a => new GetUserDataResult
            {
                Data = request.Keys.Where(a.Data.ContainsKey).ToDictionary(k => k, k => new UserDataRecord { Value = a.Data[k] })
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("UpdateUserData", a =>
            {
                foreach (var pair in request.Data) a.Data[pair.Key] = pair.Value;
                Save();
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("PurchaseItem", a =>
            {
                if (request.CatalogVersion != Title.CatalogVersion) throw new Refusal("Unknown catalog version " + request.CatalogVersion);
                var item = Title.Catalog.FirstOrDefault(i => i.ItemId == request.ItemId);
                if (item == null) throw new Refusal("Item not found: " + request.ItemId);
                uint price;
                if (!item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out price)) throw new Refusal(item.ItemId + " has no price in " + request.VirtualCurrency);
                if (request.Price != price) throw new Refusal("Wrong price for " + item.ItemId);
                if (a.Gold < price) throw new Refusal("Insufficient funds");
                a.Gold -= (int)price;
                a.Items.Add(item.ItemId);
                Save();
                return new PurchaseItemResult();
            }, resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("ExecuteCloudScript", a =>
            {
                // Only these two functions are known, both coded here, with IncKill also granting
                // the reward item once kills reach 200; PlayFab runs the title's uploaded
                // CloudScript instead.
                if (request.FunctionName == "IncKill")
                {
                    int kills;
                    a.Stats.TryGetValue(KillStatistic, out kills);
                    a.Stats[KillStatistic] = ++kills;
                    if (kills >= KillsForReward && !a.Items.Contains(KillReward)) a.Items.Add(KillReward);
                }
                else if (request.FunctionName == "AddGold")
                    a.Gold += JsonSerializer.SerializeToElement(request.FunctionParameter).GetProperty("p_ammount").GetInt32();
                else throw new Refusal("Unknown cloud script function " + request.FunctionName);
                Save();
                return new ExecuteCloudScriptResult();
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("UpdateUserTitleDisplayName", a =>
            {
                // Only an empty name is refused; PlayFab also demands 3 to 25 characters and a
                // name no other player holds.
                if (string.IsNullOrEmpty(request.DisplayName)) throw new Refusal("Display name is empty");
                a.DisplayName = request.DisplayName;
                Save();
                return new UpdateUserTitleDisplayNameResult { DisplayName = a.DisplayName };
            }, resultCallback, errorCallback);
        }

        /// <summary>The account is made now; the client counts as logged in once the result arrives.</summary>
        static void Login(string api, string key, bool create, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Account account;
            bool created = !s_Accounts.TryGetValue(key, out account) && create;
            if (created)
            {
                s_Accounts[key] = account = new Account { PlayFabId = (s_Accounts.Count + 1).ToString("X16"), Gold = Title.StartingGD };
                Save();
            }
            Send(() =>
            {
                if (account == null) { errorCallback?.Invoke(new PlayFabError { Api = api, ErrorMessage = "User not found" }); return; }
                s_Login = account;
                resultCallback?.Invoke(new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created });
            });
        }

        /// <summary>Handles the request now, as the logged-in player, and sends back its result or refusal later.</summary>
        static void Call<T>(string api, Func<Account, T> handle, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            T result = default(T);
            string error = null;
            try
            {
                // Not being logged in arrives through errorCallback on a later frame; the PlayFab
                // Unity SDK throws from the call instead.
                if (s_Login == null) throw new Refusal("Not logged in");
                result = handle(s_Login);
            }
            catch (Refusal e) { error = e.Message; }
            Send(() =>
            {
                if (error == null) resultCallback?.Invoke(result);
                else errorCallback?.Invoke(new PlayFabError { Api = api, ErrorMessage = error });
            });
        }

        static void Send(Action run)
        {
            s_Queue.Enqueue((Engine.FrameCount, run));
            if (s_Dispatcher != null) return;
            var go = new GameObject("PlayFabDispatcher");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Dispatcher = go.AddComponent<PlayFabDispatcher>();
        }

        internal static void Dispatch()
        {
            while (s_Queue.Count > 0 && s_Queue.Peek().Frame < Engine.FrameCount) s_Queue.Dequeue().Run();
        }
    }
}
