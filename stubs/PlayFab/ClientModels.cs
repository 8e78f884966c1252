// Sign-in and economy service stand-in (plain, not the PlayFab SDK): the request and result models that the game uses.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// These models carry only the fields listed; the SDK's LoginResult also holds a session ticket
    /// among others, and its CreateAccount fields are bool? rather than bool.
    /// </summary>
    public class LoginWithCustomIDRequest { public string CustomId; public bool CreateAccount; }
    public class LoginWithAndroidDeviceIDRequest { public string AndroidDevice, AndroidDeviceId; public bool CreateAccount; }
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }

    public class GetPhotonAuthenticationTokenRequest { public string PhotonApplicationId; }
    public class GetPhotonAuthenticationTokenResult { public string PhotonCustomAuthenticationToken; }

    public class GetPlayerProfileRequest { public string PlayFabId; }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }
    public class PlayerProfileModel { public string DisplayName; }

    public class GetPlayerStatisticsRequest { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }
    public class StatisticValue { public string StatisticName; public int Value; }

    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; }
    public class ItemInstance { public string ItemId; }

    public class GetCatalogItemsRequest { public string CatalogVersion; }
    public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }
    public class CatalogItem
    {
        public string ItemId, DisplayName, ItemImageUrl;
        public List<string> Tags = new List<string>();
        public Dictionary<string, uint> VirtualCurrencyPrices = new Dictionary<string, uint>();
    }

    public class GetUserDataRequest { public List<string> Keys; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UserDataRecord { public string Value; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }

    public class PurchaseItemRequest { public string CatalogVersion, ItemId, VirtualCurrency; public int Price; }
    public class PurchaseItemResult { }

    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public bool GeneratePlayStreamEvent; }
    public class ExecuteCloudScriptResult { }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
}
