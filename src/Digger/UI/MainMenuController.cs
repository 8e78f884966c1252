/*
 * Drives the main menu. On start it fetches server information, then game settings. It shows an
 * update warning when the server's version differs from the app's, and then logs in at PlayFab and
 * the game server. ConnectToRoom begins Photon matchmaking: it joins a random room in the start
 * state or creates one. After joining, it pauses incoming network messages, starts the battle on
 * the server and loads the map scene. Window switching goes through the CurrentWindow value.
 */
using UnityEngine;
using DG.Tweening;
using UltimateSurvival;
using Digger.Database;

namespace Digger.UI
{
	public class MainMenuController : Photon.MonoBehaviour 
	{
		#region Constants
			public static string MainMenuProp = "MenuStartProp";
			
			public static string FinishBattleProp = "FinishBattleProp";

			public static string NameFinishBattle = "FinishBattle";

			public static string NameMenuMain = "Main";
		#endregion

		public GameObject mnUpdateWarning;
		public GameObject mnMain;
		public Value<string> CurrentWindow = new Value<string>("Main");
		public Message ProfileUpdated = new Message(); 
		bool ConnectInUpdate = true;

		void Awake()
		{

		}

		void Start () 
		{		
			StartCoroutine(OnlineDatabase.Instance.GetServerInformation(() => StartCoroutine(OnlineDatabase.Instance.GetGameSettings(OnGetGameSettings))));
		}

		void OnGetGameSettings()
		{
			// On a version mismatch, only the panels are swapped; both logins below still run.
			if(OnlineDatabase.Instance.GameSettings.version != Application.version)
			{
				mnMain.SetActive(false);
				mnUpdateWarning.SetActive(true);
			}

			PlayFabWrapper.Instance.LoginAtPlayfab();
			StartCoroutine(OnlineDatabase.Instance.LoginAtServer());
		}
		    
		public static void ClearPlayerPrefs()
		{
			PlayerPrefs.DeleteKey(MainMenuController.MainMenuProp);
			PlayerPrefs.DeleteKey(MainMenuController.FinishBattleProp);
		}

		#region Photon Main

		public void ConnectToRoom()
		{
			if (!PhotonNetwork.connected)
			{				
				PhotonNetwork.autoJoinLobby = false;
				PhotonNetwork.ConnectUsingSettings("19.09.2018");
			}
			else
			{			
				// When already connected, matchmaking starts directly instead of waiting for the
				// Photon callback.
				OnConnectedToMaster();
			}
		}
		
   		// Photon
    	public void OnConnectedToMaster()
        {
			PhotonNetwork.playerName = PlayFabWrapper.Instance.DisplayedNickname;
            // Only rooms whose properties match the start state are joined.
            PhotonNetwork.JoinRandomRoom(PunGameState.GameState.start.GetRoomPropertyHT());
        }

    	public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    	{
        	Debug.Log("OnPhotonJoimRoomFailed");

			RoomOptions roomOptions = new RoomOptions();

			roomOptions.MaxPlayers = 6;
			roomOptions.IsVisible = true;
			// Listing "gs" for the lobby lets the filtered random join above match rooms created
			// here.
			roomOptions.CustomRoomPropertiesForLobby = new string[] {"gs"};
			roomOptions.CustomRoomProperties = PunGameState.GameState.start.GetRoomPropertyHT();
			
			PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    	}

    	public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    	{
        	Debug.Log("OnPhotonCreateRoomFailed");
    	}

    	public void OnCreatedRoom()
    	{
        	Debug.Log("OnCreatedRoom");
    	}

    	public void OnJoinedRoom()
    	{
        	Debug.Log("OnJoinedRoom");
			// Incoming Photon messages stop being dispatched while the server registers the battle
			// and the next scene loads.
			PhotonNetwork.isMessageQueueRunning = false;
			StartCoroutine(OnlineDatabase.Instance.StartBattle(OnStartedBattle));
    	}

		void OnStartedBattle()
		{
			Debug.Log("OnStartedBattle");
			GetComponent<LoadSceneButton>().SetLoadingScene("MapLoading");
        }

		#endregion	
	
		
		public void SetWindow(string name)
		{
			CurrentWindow.Set(name);		
		}

		public void SetArsenalWindow()
		{
			CurrentWindow.Set("Arsenal");		
		}

		public void SetMainWindow()
		{
			CurrentWindow.Set("Main");		
		}
	}
}
