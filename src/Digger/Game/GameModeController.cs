/*
 * Runs a timed, two-team match over Photon. In Start it chooses a team, sets up scores, places the
 * player at a team spawn and creates the networked avatar. The master client advances the match
 * clock and awards kills. Other clients take the clock and scores from room property changes. Lost
 * connections and the end of the match show menus, and finishing the match stores the score and
 * loads the main menu behind a fade.
 */
using UnityEngine;
using UnityEngine.UI;

using UltimateSurvival;

using Digger.UI;
using System.Collections;
using PlayfulSystems.LoadingScreen;

namespace Digger.Game
{
    public class GameModeController : Photon.PunBehaviour
    {
        #region Variables

        [SerializeField] private GameObject m_MenuLostConnection;
        [SerializeField] private GameObject m_MenuEndOfMatch;
        [SerializeField] private GameObject m_FirePartices;
        [System.NonSerialized]public const int MATCH_LENGTH = 600;
        [System.NonSerialized]public const int KILLS_LIMITE = 25;


        GameObject              m_LocalPlayer;
        GameModeEventHandler    m_GameEvents;
        private string PlayerNetworkControllerRes = "PlayerAvatar/Stalker";

        #endregion

        #region Implementation

        private void Awake()
        {
            m_LocalPlayer = GameController.LocalPlayer.gameObject;
            m_GameEvents  = GameController.GameModeEvents;
        }

        private void Start()
        {
            PhotonNetwork.isMessageQueueRunning = true;
            m_GameEvents .DeathPlayer   .AddListener(OnDeathPlayer);
            m_GameEvents .MatchTime     .AddChangeListener(OnTickTimer);
            m_GameEvents .LostConnection.AddListener(OnConnectionLost);

            // The team must be set before SetSpawnPosition, which picks spawn tags by team. The
            // spawn must be set before SpawnPlayerNetwork, which creates the avatar at the local
            // player's position.
            ConnectToTeam();
            InitTeamScores();
            SetSpawnPosition();
            SpawnPlayerNetwork();

            // Ticks once per second from the start. Only the master client actually advances the
            // clock.
            InvokeRepeating("UpdateTimer", 0f, 1f);
        }

        private void OnConnectionLost ()
        {
            GameController.MobileControlls .HideHud();
            m_MenuLostConnection .SetActive( true );
        }

        private void SpawnPlayerNetwork ()
        {
            PhotonNetwork.player.SetScore(0);
            PhotonNetwork.Instantiate(this.PlayerNetworkControllerRes, m_LocalPlayer.transform.position, m_LocalPlayer.transform.rotation, 0);
        }

        private void InitTeamScores ()
        {
            if (PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.room.SetTeamScore(PunTeams.Team.red, 0);
                PhotonNetwork.room.SetTeamScore(PunTeams.Team.blue, 0);
            }
            else {
                // Non-master clients read scores that already exist in the room. The master resets
                // both scores to 0.
                m_GameEvents.Team1Score.Set(PhotonNetwork.room.GetTeamScore(PunTeams.Team.red));
                m_GameEvents.Team2Score.Set(PhotonNetwork.room.GetTeamScore(PunTeams.Team.blue));
            }
        }
        
        private void OnDeathPlayer (PlayerNetworkAvatar _player)
        {
            if (PhotonNetwork.isMasterClient)
            {
                // Deaths with no recorded damager award nothing. Otherwise the damager gets one
                // point, and the victim's opposing team gets one point on top of its cached score.
                // A victim with no team adds no team point.
                if(_player.DamageHandler.LastDamager!=null) {
                    _player.DamageHandler.LastDamager.AddScore(1);
                    PunTeams.Team team = _player.photonView.owner.GetTeam();
                    if(team == PunTeams.Team.red) {
                        PhotonNetwork.room.SetTeamScore(PunTeams.Team.blue, m_GameEvents.Team2Score.Get()+1);
                    }
                    if(team == PunTeams.Team.blue) {
                        PhotonNetwork.room.SetTeamScore(PunTeams.Team.red, m_GameEvents.Team1Score.Get()+1);
                    }
                }
            }
        }
        
        private void OnTickTimer()
        {
            float matchTime = m_GameEvents.MatchTime.Get ();

            // At 600 seconds every client hides the HUD and shows the end menu and fire particles.
            if (matchTime == GameModeController.MATCH_LENGTH)
            {
                GameController.MobileControlls .HideHud();
                m_MenuEndOfMatch .SetActive( true );
                m_FirePartices   .SetActive( true );
            }

            // Only the master changes the room state, once the timer reads 585.
            if (PhotonNetwork.isMasterClient && matchTime == 585)
            {
                PhotonNetwork.room.SetGameState(PunGameState.GameState.end);
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // When the app resumes and Photon is no longer connected, the lost-connection flow
            // runs.
            if(!pauseStatus && PhotonNetwork.connected==false) {
                m_GameEvents.LostConnection.Send();
            }
        }

        void OnDisconnectedFromPhoton()
        {
            
            m_GameEvents.LostConnection.Send();
        }

        public void FinishGameModeAndGoToMenu ()
        {
            // Both menu values are saved before leaving the room. The score is read while the
            // player is still in it.
            PlayerPrefs.SetString(MainMenuController.MainMenuProp, MainMenuController.NameFinishBattle);
            
            FinishBattleData obj = new FinishBattleData();
            obj.score = PhotonNetwork.player.GetScore();
            PlayerPrefs.SetString(MainMenuController.FinishBattleProp, JsonUtility.ToJson(obj));
            
            PhotonNetwork.LeaveRoom();

            GoToFinishMenu();
        }

        public void GoToFinishMenu()
        {
			LoadingScreenConfig.loadingSceneName   = "MainMenu";

			CameraFade fade = gameObject.AddComponent<CameraFade>();

			fade.Init();
			// Fades to black over 1 second, then loads MainMenu through the loading screen.
			fade.StartFadeTo(Color.black, 1f, LoadFinishMenu);
        }

		private void LoadFinishMenu()
		{
			LoadingScreenProBase.LoadScene("MainMenu");
		}

        private void UpdateTimer ()
        {
            if (PhotonNetwork.isMasterClient)
            {
                float matchTime = m_GameEvents.MatchTime.Get ();
                // MatchTime starts at -1, so the first tick sets it to 0. Reaching 600 takes 601
                // ticks, and the clock then stays at 600.
                if (matchTime < GameModeController.MATCH_LENGTH)
                {
                    m_GameEvents.MatchTime.Set(matchTime + 1);
					// Writes the room timer as well, which other clients pick up in
					// OnPhotonCustomRoomPropertiesChanged.
					PhotonNetwork.room.SetTimer(matchTime + 1);
                }
            }
        }

        private void ConnectToTeam () {
			
			int team1Count = PunTeams.PlayersPerTeam[PunTeams.Team.red].Count;
			int team2Count = PunTeams.PlayersPerTeam[PunTeams.Team.blue].Count;
			Debug.Log("Team one");
			
			for (int i = 0; i < PunTeams.PlayersPerTeam[PunTeams.Team.red].Count ; i++) {
				Debug.Log(PunTeams.PlayersPerTeam[PunTeams.Team.red][i].NickName);
			}

			Debug.Log("Team two");

			for (int i = 0; i < PunTeams.PlayersPerTeam[PunTeams.Team.blue].Count ; i++) {
				Debug.Log(PunTeams.PlayersPerTeam[PunTeams.Team.blue][i].NickName);
			}

			Debug.Log(team1Count);
			Debug.Log(team2Count);

			PunTeams.Team newTeam = PunTeams.Team.none;

			// Ties go to red. For example, red 2 and blue 2 gives red, while red 3 and blue 2
			// gives blue.
			if(team1Count <= team2Count) {
				newTeam = PunTeams.Team.red;
			}
			else {
				newTeam = PunTeams.Team.blue;
			}

			Debug.Log("My Choice : ");
			Debug.Log(newTeam);
			PhotonNetwork.player.SetTeam(newTeam);
		}

        public void SetSpawnPosition () {
            // A player with no team falls back to the red spawns.
            string spawnStr = "Spawn Red Team";
            PunTeams.Team team = PhotonNetwork.player.GetTeam();
            if (team == PunTeams.Team.red) {
                spawnStr = "Spawn Red Team";
            }
            if (team == PunTeams.Team.blue) {
                spawnStr = "Spawn Blue Team";
            }
            GameObject[] spawns = GameObject.FindGameObjectsWithTag(spawnStr);

            // When no object carries the tag, the player stays where it is.
            if(spawns!=null && spawns.Length > 0) {
                GameObject spawn = spawns[Random.Range(0,spawns.Length)];
               m_LocalPlayer.transform.position = spawn.transform.position;
               GameController.LocalPlayer.BodyRotation.SetAndForceUpdate(spawn.transform.eulerAngles.y);
            }
        }

        private void OnPhotonCustomRoomPropertiesChanged (ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
            // The master owns the clock, so it ignores timer updates. Score updates apply on every
            // client, the master included.
            if (!PhotonNetwork.isMasterClient)
            {
                if (propertiesThatChanged.ContainsKey("timer"))
                {
                    float timer = (float) propertiesThatChanged["timer"];
                    m_GameEvents.MatchTime.Set(timer);
                }
            }
            // "2Score" maps to Team2Score (blue) and "1Score" to Team1Score (red).
            if (propertiesThatChanged.ContainsKey("2Score")) {
                int score = (int)propertiesThatChanged["2Score"];
                m_GameEvents.Team2Score.Set(score);
            }
            if (propertiesThatChanged.ContainsKey("1Score")) {
                int score = (int)propertiesThatChanged["1Score"];
                m_GameEvents.Team1Score.Set(score);
            }

        }

        #endregion
    }
}
