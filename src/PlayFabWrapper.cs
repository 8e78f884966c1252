/*
 * Signs a device into PlayFab, hands the PlayFab identity to Photon, and then loads the profile,
 * statistics, inventory, catalog and saved equipment one step at a time. Each request's success
 * callback starts the next, so the order is login, Photon token, profile, statistics, inventory,
 * catalog, then user data. An error is only logged and ends the chain. When the chain completes,
 * PlayfabAuthorized is sent with the nickname. All account state lives in static fields, so each
 * lookup helper works only after its step has filled the matching field, and purchases and
 * equipment changes are written back through PlayFab client calls.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using System;
using UnityEngine.SceneManagement;

[System.Serializable]
public class PlayerEquipmentPF
{
    /// <summary>
    /// These defaults stand until OnGetUserData finds a saved equipment entry; each value is a
    /// catalog ItemId.
    /// </summary>
    public string pistol = "Glock";
    public string main = "Shotgun 1";
    public string sniper = "Sniper 1"; 
}

public class PlayFabWrapper : MonoSingleton<PlayFabWrapper> {
	/// <summary>
	/// Static, so this id and the fields below are shared by every instance of the class.
	/// </summary>
	static string m_PlayFabID = string.Empty;
	/// <summary>
	/// Set from NewlyCreated at login; OnGetProfileSuccess uses it to decide whether to send
	/// NewPlayerLogin.
	/// </summary>
	static bool m_NewPlayer = false;

	static PlayerEquipmentPF m_PlayerEquipment = new PlayerEquipmentPF();
    static string m_DisplayerNickname = string.Empty;

    static List<StatisticValue> m_PlayerStatistic;
    static List<ItemInstance> m_PlayerInventory;
    static Dictionary<string, int> m_VirtualCurrency;
    static List<CatalogItem> m_CatalogItems;
	/// <summary>
	/// User-data key under which the equipment JSON is saved and read back.
	/// </summary>
	static string USER_DATA_EQUIPMENT = "equipment";
	/// <summary>
	/// Catalog version used both for loading the catalog and for purchases.
	/// </summary>
	static string CATALOG_VERSION = "TestCatalog";
    static string ACHIEVE_ITEM_TAG = "achieve";


    /// <summary>
    /// Stored by UpdateNickName and invoked by its result handlers; a second call made before the
    /// first one answers replaces them.
    /// </summary>
    private Action callbackOnSuccessUpdateEmale;
    private Action callbackOnErrorUpdateEmale;
    #region properties
    public List<StatisticValue> PlayerStatistics
    {
        get
        {
            return m_PlayerStatistic;
        }
    }
    public List<ItemInstance> PlayerInventory
    {
        get
        {
            return m_PlayerInventory;
        }
    }
    public List<CatalogItem> CatalogItems
    {
        get
        {
            return m_CatalogItems;
        }
    }
    public PlayerEquipmentPF PlayerEquipment
    {
        get
        {
            return m_PlayerEquipment;
        }
    }
    /// <summary>
    /// Reads the GD currency filled in by the inventory requests. For example, {GD: 150} gives 150
    /// and a missing GD entry gives 0. m_VirtualCurrency must already be loaded.
    /// </summary>
    public int Gold
	{
		get
		{
			if (m_VirtualCurrency.ContainsKey("GD"))
				return m_VirtualCurrency["GD"];

			return 0;
		}
	}
    public string DisplayedNickname
    {
        get
        {
            return m_DisplayerNickname;
        }
    }
    #endregion
    #region Messages
    public Message NewPlayerLogin = new Message();
	public Message<string> PlayfabAuthorized = new Message<string>();
    /// <summary>
    /// Started by PurchaseItem and stopped after the inventory refresh, or when the purchase fails.
    /// </summary>
    public Activity PurchaseProcess = new Activity();
    #endregion
    #region UnityCallbacks
    void Awake()
	{
		DontDestroyOnLoad(this);
	}

	// Use this for initialization
	void Start()
	{
        // Keeps m_DisplayerNickname in step with each nickname sent through PlayfabAuthorized,
        // including one set by UpdateNickName.
        PlayfabAuthorized.AddListener(OnLoadedNickname);
        SceneManager.sceneLoaded += onLevelLoaded;
    } 
    #endregion

    //This checks if the player has the item in their inventory 
    public bool IsInInventory(string itemId)
	{
			// Compares catalog ItemIds; m_PlayerInventory stays null until the inventory step of
			// the chain has run.
			for (int index = 0; index < m_PlayerInventory.Count; index++)
				if (m_PlayerInventory[index].ItemId == itemId)
					return true;

		return false;
	}

	public bool IsEquiped(string itemId)
	{
		// Matches by ItemId across the three slots, so an item equipped in any slot counts.
		if (m_PlayerEquipment.main == itemId) return true;
		if (m_PlayerEquipment.pistol == itemId) return true;
		if (m_PlayerEquipment.sniper == itemId) return true;

		return false;
	}

	public bool EquipItem(CatalogItem item)
	{
		// Tags are tested in the order main, pistol, sniper, so an item carrying several of them
		// fills only the first matching slot. An item with no slot tag returns false and nothing
		// is saved.
		if (ItemHasTag(item, "main"))
		{
			m_PlayerEquipment.main = item.ItemId;
			SavePlayerEquipment();
			return true;
		}
		if (ItemHasTag(item, "pistol"))
		{
			m_PlayerEquipment.pistol = item.ItemId;
			SavePlayerEquipment();
			return true;
		}
		if (ItemHasTag(item, "sniper"))
		{
			m_PlayerEquipment.sniper = item.ItemId;
			SavePlayerEquipment();
			return true;
		}

		return false;
	}

	void SavePlayerEquipment()
	{
		Dictionary<string, string> objDicData = new Dictionary<string, string>();
		
		// The whole equipment object is written as one JSON string, so each save replaces all
		// three slots on the server.
		string jsn = JsonWrapper.SerializeObject(m_PlayerEquipment);
		objDicData.Add(USER_DATA_EQUIPMENT, jsn);

		UpdateUserDataRequest request = new UpdateUserDataRequest()
		{
			Data = objDicData
		};
		PlayFabClientAPI.UpdateUserData(request, OnUpdatedUserData, OnErrorShared);
	}

	void LoadPlayerData()
	{
		var request = new GetUserDataRequest()
		{
			Keys = new List<string>() { USER_DATA_EQUIPMENT }
		};
		PlayFabClientAPI.GetUserData(request, OnGetUserData, OnErrorShared);
	}

	void OnUpdatedUserData(UpdateUserDataResult result)
	{ 
    }

	void OnGetUserData(GetUserDataResult result)
	{
        // Without a saved entry, the current values stay: either the defaults or those set by
        // earlier EquipItem calls.
        if (result.Data.ContainsKey(USER_DATA_EQUIPMENT))
		    m_PlayerEquipment = JsonWrapper.DeserializeObject<PlayerEquipmentPF>(result.Data[USER_DATA_EQUIPMENT].Value);
		// Last step of the login chain: listeners learn that the account is ready, along with the
		// current nickname.
		PlayfabAuthorized.Send(m_DisplayerNickname);
    }

    void onLevelLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "MapLoading")
        {
            PlayfabAuthorized.RemoveListener();
        }
    }

    #region Cloud Scripts
    /// <summary>
    /// Runs the cloud function IncKill with a fixed name parameter. The result handler does
    /// nothing, and failures are only logged.
    /// </summary>
    public void CS_RegisterKill()
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "IncKill",
            FunctionParameter = new { name = "YOUR NAME" },
            GeneratePlayStreamEvent = true,
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnRegisterKill, OnErrorShared);
    }  

	/// <summary>
	/// Runs AddGold on the server; the local Gold value changes only when an inventory request
	/// refreshes m_VirtualCurrency.
	/// </summary>
	public void CS_AddGold(int _ammount)
	{
		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
		{
			FunctionName = "AddGold",
			FunctionParameter = new { p_ammount = _ammount },
			GeneratePlayStreamEvent = true,
		};
		PlayFabClientAPI.ExecuteCloudScript(request, OnRegisterKill, OnErrorShared);
	}

	static void OnRegisterKill(ExecuteCloudScriptResult result)
    { 
    }

	static void OnErrorShared(PlayFabError error)
	{
		Debug.Log(error.GenerateErrorReport());
	}

	void OnLoadedNickname(string nickname)
    {
        m_DisplayerNickname = nickname;
	}


	void GetPlayerStatistic()
	{
		// Only the kills statistic is requested; when it succeeds, the chain continues with the
		// inventory.
		PlayFabClientAPI.GetPlayerStatistics(
			request: new GetPlayerStatisticsRequest()
			{
				StatisticNames = new List<string>()
				{
					"kills",
				}
			},
			resultCallback: RequestPlayerStatistic,
			errorCallback: OnPlayfabError
		);
	}

    public void PurchaseItem(CatalogItem item)
    {
        PurchaseProcess.ForceStart();
        // The item must list a GD price, because the dictionary lookup throws KeyNotFoundException
        // otherwise; HasVcToBuyItem tests the same key.
        PurchaseItemRequest request = new PurchaseItemRequest()
        {
            CatalogVersion = CATALOG_VERSION,
            ItemId = item.ItemId,
            Price = (int)item.VirtualCurrencyPrices["GD"],
            VirtualCurrency = "GD"
        };
        PlayFabClientAPI.PurchaseItem(request, OnPurchaseItem, OnPurchaseItemError);
    }
   
    void OnPurchaseItem(PurchaseItemResult result)
    {
        // Refreshing the inventory updates both items and gold; PurchaseProcess stops in
        // OnUpdatePlayerInventory, not here.
        UpdatePlayerInventory();
    }

    void OnPurchaseItemError(PlayFabError error)
    {
        Debug.Log("PurchaseItem ERROR");
        Debug.Log(error.ErrorMessage);
        PurchaseProcess.ForceStop();
    }

    public int GetPlayerStatistics(string name)
    {
        // Looks up a statistic by name, such as kills; a name that is not present yields 0.
        for(int i = 0; i < m_PlayerStatistic.Count; i++)
            if(m_PlayerStatistic[i].StatisticName == name)
                return m_PlayerStatistic[i].Value;
        return 0;
    }
    public bool HasInventoryItem(string name)
    {
        for (int i = 0; i < m_PlayerInventory.Count; i++)
            if (m_PlayerInventory[i].ItemId == name)
                return true;
        return false;
    }

    public bool ItemHasTag(CatalogItem item,string tag)
    {
        for (int i = 0; i < item.Tags.Count; i++)
            if (item.Tags[i] == tag)
                return true;
        return false;
    }

    public bool HasVcToBuyItem(CatalogItem item)
    {
        if (!item.VirtualCurrencyPrices.ContainsKey("GD"))
            return false;
        // Example: with a GD price of 100, Gold 150 returns true and Gold 99 returns false.
        int item_vc_price = (int)item.VirtualCurrencyPrices["GD"];
        if (Gold >= item_vc_price)
            return true;
        return false;
    }

    public bool IsAchievmentItem(CatalogItem item)
	{
		for (int i = 0; i < item.Tags.Count; i++)
			if (item.Tags[i] == ACHIEVE_ITEM_TAG)
				return true;
		return false;
	}

    public List<CatalogItem> GetItemsFromCatalogWithTag(string tag)
    {
        List<CatalogItem> items = new List<CatalogItem>();
        // An item is added once per matching tag entry, so a tag listed twice on one item adds
        // that item twice.
        for(int i = 0; i< m_CatalogItems.Count; i++)
        {
            for(int j = 0;j< m_CatalogItems[i].Tags.Count;j++)
            if (m_CatalogItems[i].Tags[j] == tag)
                items.Add(m_CatalogItems[i]);
        }
        return items;
    }

	#endregion


	#region Server Requests
    void GetPrimaryCatalog()
    {
        PlayFabClientAPI.GetCatalogItems(
			request: new GetCatalogItemsRequest()
			{
				CatalogVersion = CATALOG_VERSION
			},
			resultCallback: RequestGetCatalog,
			errorCallback: OnPlayfabError
		);
    }
    void RequestGetCatalog(GetCatalogItemsResult result)
    {
        m_CatalogItems = result.Catalog;
        // When the catalog arrives, the chain continues to the saved user data.
        LoadPlayerData();
    }

    public void UpdatePlayerInventory()
    {
        GetUserInventoryRequest request = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(request, OnUpdatePlayerInventory, OnPlayfabError);
    }
    void OnUpdatePlayerInventory(GetUserInventoryResult result)
    {
        // Unlike RequestUserInventory, this refresh does not continue the login chain; it also
        // ends PurchaseProcess.
        m_PlayerInventory = result.Inventory;
        m_VirtualCurrency = result.VirtualCurrency;
        PurchaseProcess.ForceStop();
    }

    public void GetPlayerInventory()
    {
        GetUserInventoryRequest request = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(request, RequestUserInventory, OnPlayfabError);
    }

    void RequestPlayerStatistic(GetPlayerStatisticsResult result)
    {
        Debug.Log("Request Player Statistic ");
        m_PlayerStatistic = result.Statistics;
        GetPlayerInventory();
    }

    void RequestUserInventory(GetUserInventoryResult result)
    {
        Debug.Log("Request User Inventory ");
        m_PlayerInventory = result.Inventory;
        m_VirtualCurrency = result.VirtualCurrency;
        GetPrimaryCatalog();
    }

    void RequestPhotonToken(LoginResult obj)
    {
        Debug.Log("PlayFab authenticated. Requesting photon token...");

        m_PlayFabID = obj.PlayFabId;
        // Kept for AuthenticateWithPhoton and OnGetProfileSuccess, which run later in the chain.
        m_NewPlayer = obj.NewlyCreated;

        PlayFabClientAPI.GetPhotonAuthenticationToken(new GetPhotonAuthenticationTokenRequest()
        {
            PhotonApplicationId = PhotonNetwork.PhotonServerSettings.AppID
        }, AuthenticateWithPhoton, OnPlayfabError);
    }

    void AuthenticateWithPhoton(GetPhotonAuthenticationTokenResult obj)
    {
        Debug.Log("Photon token acquired: " + obj.PhotonCustomAuthenticationToken + "  Authentication complete.");

        var customAuth = new AuthenticationValues();
        customAuth.AuthType = CustomAuthenticationType.Custom;
        customAuth.AddAuthParameter("username", m_PlayFabID);    // expected by PlayFab custom auth service
        customAuth.AddAuthParameter("token", obj.PhotonCustomAuthenticationToken);
        // We finally tell Photon to use this authentication parameters throughout the entire application.
        PhotonNetwork.AuthValues = customAuth;
        // The profile is loaded only after Photon has its credentials.
        GetPlayerProfile(m_PlayFabID);
    }

    #endregion

    #region Login
    public void LoginAtPlayfab()
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            // In the editor a fixed custom id logs in, and on devices the Android device id does;
            // either way the account is created if it does not exist.
            if (Application.isEditor)
            {
                var request = new LoginWithCustomIDRequest
                {
                    CustomId = "Admin2",
                    CreateAccount = true
                };
                PlayFabClientAPI.LoginWithCustomID(request, RequestPhotonToken, OnPlayfabError);
            }
            else
            {
                var request = new LoginWithAndroidDeviceIDRequest
                {
                    AndroidDevice = SystemInfo.deviceModel,
                    AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
                    CreateAccount = true
                };
                PlayFabClientAPI.LoginWithAndroidDeviceID(request, RequestPhotonToken, OnPlayfabError);
            }
        }
        else
        {
            // An existing session skips the login and Photon token steps and resumes the chain at
            // statistics.
            GetPlayerStatistic();
        }
    }

    public void UpdateNickName(string nickname, System.Action onSuccess, System.Action OnError)
    {
        callbackOnSuccessUpdateEmale = onSuccess;
        callbackOnErrorUpdateEmale = OnError;

        var request = new UpdateUserTitleDisplayNameRequest { DisplayName = nickname };

        PlayFabClientAPI.UpdateUserTitleDisplayName(request, OnUpdateNicknameSuccess, OnUpdateNicknameFailure);
    }

    private void OnUpdateNicknameSuccess(UpdateUserTitleDisplayNameResult result)
    {
        PlayfabAuthorized.Send(result.DisplayName);
        // The nickname goes out through PlayfabAuthorized first, so OnLoadedNickname has stored it
        // before onSuccess runs.
        callbackOnSuccessUpdateEmale();
    }

    private void OnUpdateNicknameFailure(PlayFabError error)
    {
        callbackOnErrorUpdateEmale();
        Debug.LogError("UpdateNickname Error : ");
        Debug.LogError(error.GenerateErrorReport());
    }

    /// <summary>
    /// A new account only triggers NewPlayerLogin; an existing one goes on to profile loading.
    /// </summary>
    void OnLoginSuccess(LoginResult result)
    {
        m_PlayFabID = result.PlayFabId;

        if (result.NewlyCreated)
            NewPlayerLogin.Send();
        else
            GetPlayerProfile(m_PlayFabID);
    }

    public void GetPlayerProfile(string playfabId)
    {
        PlayFabClientAPI.GetPlayerProfile(request:
            new GetPlayerProfileRequest
            {
                PlayFabId = playfabId
            },
            resultCallback: OnGetProfileSuccess,
            errorCallback: OnPlayfabError);
    }

    private void OnGetProfileSuccess(GetPlayerProfileResult result)
    {
        m_DisplayerNickname = result.PlayerProfile.DisplayName;

        // NewPlayerLogin is sent for a new account or an empty display name, and the chain
        // continues to statistics in both cases.
        if (m_NewPlayer || string.IsNullOrEmpty(m_DisplayerNickname))
            NewPlayerLogin.Send();

        GetPlayerStatistic();
    }

  
    private void OnPlayfabError(PlayFabError error)
    {
        Debug.LogError(error.GenerateErrorReport());
    }

    #endregion
}
