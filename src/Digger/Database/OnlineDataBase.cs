/*
 * Talks over HTTP to a balancer and a set of game servers for a guest account, and keeps the
 * results in one persistent singleton. GetServerInformation must finish first, because every later
 * request picks its server by indexing m_ServersInfo with a server_id. LoginAtServer registers a
 * guest when PlayerPrefs holds no authorization JSON, then logs in, loads items and equipment, and
 * only then marks the database as logged in. Every per-account request posts the stored
 * authorization JSON unchanged. Listeners of EventProfileUpdated are told each time the profile,
 * item list or equipment is replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;
using UltimateSurvival;

namespace Digger.Database
{
    [Serializable]
    public class AuthorizationData
    {
        public string profile_key;
        public int profile_id;
        /// <summary>
        /// Index into the server list from GetServerInformation: server_id 2 sends requests to
        /// m_ServersInfo[2].url.
        /// </summary>
        public int server_id;
    }

    [Serializable]
    public class PlayerProfile
    {
        public string profile_id;
        public string profile_key;
        public string nick_name = "GUEST";
        public string gold = "0";

        public string reg_date;
        public string last_date;
    }

    [Serializable]
    public class PlayerEquipment
    {
        public int pistol;//редкий
        public int premium;// премиум

        public int main = 5;
        public int sniper = 14;
    }

    [Serializable]
    public class GameServerInfo
    {
        public string url;
    }

    // Версия игры ( обновлять сервер тут )
    [Serializable]
    public class GameSetting
    {
        public string version;
    }

    [Serializable]
    public class RegisterServer
    {
        public int server_id;
    }

    [Serializable]
    public class StartBattle
    {
        public int battle_id;
    }

    [Serializable]
    public class Item
    {
        public int item_id;
    }

    public class OnlineDatabase : MonoSingleton<OnlineDatabase>
    {
        #region Const

        /// <summary>
        /// Each balancer request appends a script name straight onto this base, so a value taken
        /// from the environment needs its trailing slash.
        /// </summary>
        [Header("Const")]
        static string BALANCER_URL = Environment.GetEnvironmentVariable("BALANCER_URL") ?? "http://203.0.113.10/GAME_ANDROID/Scripts/Balancer/";// Сервер с балансировкой ( получение игровых серверов )

        #endregion

        #region Variables

        [Header("Variables")]
        PlayerProfile m_Profile = new PlayerProfile();

        PlayerEquipment m_Equipment = new PlayerEquipment();

        Item[] m_Items = new Item[0];// все предметы
        StartBattle m_LastBattle = null;// Id последней битвы

        static OnlineDatabase m_Database;

        GameServerInfo[] m_ServersInfo = null;//информация о всех доступных серверах ( создано потому что сервера разделены на несколько баз данных ) 
        GameSetting m_GameSettings = null;// настройки игры ( нужно чтобы потом проверить версию игры и скачать обновления обновления )
        RegisterServer m_RegisterServer = null;// регистрировать профиль можно лишь на определенном сервере здесь отмечаем на какой
        AuthorizationData m_AuthorizationData = null;// данные об аккаунте ( нужны для авторизации )
        /// <summary>
        /// Set to true only as the last step of LoginAtServer, after that method's callback has
        /// already run.
        /// </summary>
        bool m_IsLogginedOnServer = false;

        #endregion

        #region Events

        [Header("Events")]
        public Message EventProfileUpdated = new Message();

        #endregion

        #region Properties

        public bool IsLogginedOnServer
        {
            get
            {
                return m_IsLogginedOnServer;
            }
        }

        public PlayerProfile PlayerProfile
        {
            get
            {
                return m_Profile;
            }
        }

        public PlayerEquipment PlayerEquipment
        {
            get
            {
                return m_Equipment;
            }
        }

        public GameSetting GameSettings
        {
            get
            {
                return m_GameSettings;
            }
        }

        #endregion

        #region UnityCallBacks

        private void Awake()
        {
            // Keeps this object, and the server and profile data it has fetched, alive across
            // scene loads.
            DontDestroyOnLoad(this);
        }

        void Start()
        {
            // OnAuthorized is invoked when PlayFabWrapper sends PlayfabAuthorized, which it does
            // at the end of its login chain and after a nickname change.
            PlayFabWrapper.Instance.PlayfabAuthorized.AddListener(OnAuthorized);
        }

        /// <summary>
        /// Fill only Premium level
        /// </summary>
        /// <param name="name"></param>
        void OnAuthorized(string name)
        {
            // Without that item, premium keeps whatever value it had. A later GetEquipment
            // replaces the whole m_Equipment object.
            if (PlayFabWrapper.Instance.HasInventoryItem("TMP"))
            {
                PlayerEquipment.premium = 6;
            }
        }

        #endregion

        #region Server methods

        /// <summary>
        /// 1. Входим в игру
        /// 2.GetServerInformation
        /// 3.GetGameSettings
        /// 4.Авторизируем акаунт на сервере 
        /// </summary>
        public IEnumerator GetServerInformation(Action onEndCallback = null)
        {
            WWW php = new WWW(BALANCER_URL + "GetServersInformation.php");

            yield return php;
            // On failure only the error is logged and onEndCallback is not called, so code placed
            // in the callback does not run.
            if (php.error == null)
            {
                // The response is a bare JSON array, which JsonHelper wraps so that JsonUtility
                // can parse it.
                m_ServersInfo = JsonHelper.getJsonArray<GameServerInfo>(php.text);

                if (onEndCallback != null) onEndCallback();
            }
            else Debug.LogError(php.error);
        }
        public IEnumerator GetGameSettings(Action onEndCallback = null)
        {
            WWW php = new WWW(BALANCER_URL + "GetGameSettings.php");

            yield return php;
            if (php.error == null)
            {
                m_GameSettings = JsonUtility.FromJson<GameSetting>(php.text);

                if (onEndCallback != null) onEndCallback();
            }
            else Debug.LogError(php.error);
        }

        public IEnumerator StartBattle(Action OnEndCallBack = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("authorization_data", GetAuthorization());
            WWW php = new WWW(m_ServersInfo[m_AuthorizationData.server_id].url + "StartBattle.php", form);
            yield return php;
            m_LastBattle = JsonUtility.FromJson<StartBattle>(php.text);

            if (OnEndCallBack != null) OnEndCallBack();
            yield return 0;
        }

        public IEnumerator FinishBattle(int score, Action OnEndCallBack = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("authorization_data", GetAuthorization());

            form.AddField("score", score);
            // Needs m_LastBattle from a completed StartBattle; if StartBattle has not run, it is
            // still null here.
            form.AddField("battle_id", m_LastBattle.battle_id);

            WWW php = new WWW(m_ServersInfo[m_AuthorizationData.server_id].url + "FinishBattle.php", form);

            yield return php;
            if (OnEndCallBack != null) OnEndCallBack();
        }

        public IEnumerator SetEquipment(int item_id, Action OnEndCallBack = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("authorization_data", GetAuthorization());

            form.AddField("item_id", item_id);

            WWW php = new WWW(m_ServersInfo[m_AuthorizationData.server_id].url + "SetEquipment.php", form);

            yield return php;

            // The response text is only logged. The local m_Equipment changes only when
            // GetEquipment runs.
            Debug.Log(php.text);
            if (OnEndCallBack != null) OnEndCallBack();
        }

        public IEnumerator GetEquipment(Action OnEndCallBack = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("authorization_data", GetAuthorization());

            WWW php = new WWW(m_ServersInfo[m_AuthorizationData.server_id].url + "GetEquipment.php", form);

            yield return php;
            Debug.Log(php.text);

            if (php.error == null)
            {
                // Replaces the whole object, so a premium value set earlier by OnAuthorized is
                // kept only if the server returns it.
                m_Equipment = JsonUtility.FromJson<PlayerEquipment>(php.text);
                EventProfileUpdated.Send();
            }

            if (OnEndCallBack != null) OnEndCallBack();
        }

        public bool IsItemId(int item_id)
        {
            // m_Items starts as an empty array, so this returns false until GetItems has loaded
            // the list.
            foreach (var item in m_Items)
                if (item.item_id == item_id) return true;

            return false;
        }

        public bool IsEquipedItem(int item_id)
        {
            // Only pistol, main and sniper are compared; the premium field never counts as
            // equipped.
            if (m_Equipment.pistol == item_id) return true;
            if (m_Equipment.main == item_id) return true;
            if (m_Equipment.sniper == item_id) return true;

            return false;
        }

        public IEnumerator BuyItem(int p_ind, Action OnEndCallBack = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("authorization_data", GetAuthorization());
            form.AddField("p_ind", p_ind);

            WWW php = new WWW(m_ServersInfo[m_AuthorizationData.server_id].url + "BuyItem.php", form);

            yield return php;
            // Only the reply is logged, so IsItemId reflects the purchase only after GetItems
            // reloads m_Items.
            Debug.Log(php.text);

            if (OnEndCallBack != null) OnEndCallBack();
        }

        public IEnumerator GetItems(Action OnEndCallBack = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("authorization_data", GetAuthorization());

            WWW php = new WWW(m_ServersInfo[m_AuthorizationData.server_id].url + "GetItems.php", form);

            yield return php;
            Debug.Log(php.text);

            if (php.error == null)
            {
                m_Items = JsonHelper.getJsonArray<Item>(php.text);
                EventProfileUpdated.Send();
            }

            if (OnEndCallBack != null) OnEndCallBack();
        }
        #endregion

        #region Login methods

        public IEnumerator LoginAtServer(Action onEndCallback = null)
        {
            // Unity waits for the nested coroutine here. Registration saves the key only when both
            // of its requests succeed.
            if (!PlayerPrefs.HasKey("Authorization_Data")) yield return RegisterNewGuest();
            // If registration failed, no key exists, so login stops without calling onEndCallback
            // or setting the logged-in flag.
            if (!PlayerPrefs.HasKey("Authorization_Data")) yield break;
            yield return LoginAsGuest();
            // Items and equipment load after login because LoginAsGuest fills m_AuthorizationData,
            // and their server lookup needs it.
            yield return GetItems();
            yield return GetEquipment();
            if (onEndCallback != null) onEndCallback();
            m_IsLogginedOnServer = true;
            yield return 0;
        }

        IEnumerator LoginAsGuest(Action OnEndCallBack = null)
        {
            // This must run before the server lookup below. When registration was skipped in this
            // session, m_AuthorizationData is still null at this point.
            LoadAuthorization();

            WWWForm form = new WWWForm();

            form.AddField("authorization_data", GetAuthorization());

            WWW php = new WWW(m_ServersInfo[m_AuthorizationData.server_id].url + "LoginAsGuest.php", form);

            yield return php;
            m_Profile = JsonUtility.FromJson<PlayerProfile>(php.text);
            EventProfileUpdated.Send();

            if (OnEndCallBack != null) OnEndCallBack();
        }

        IEnumerator RegisterNewGuest(Action OnEndCallback = null)
        {
            // The balancer chooses which server may register new profiles, and its server_id
            // indexes the same m_ServersInfo list.
            WWW php = new WWW(BALANCER_URL + "GetRegisterServer.php");
            yield return php;
            if (php.error == null)
            {
                m_RegisterServer = JsonUtility.FromJson<RegisterServer>(php.text);
            }
            else yield break;

            // Example: if GetRegisterServer returns {"server_id":0}, registration goes to
            // m_ServersInfo[0].url followed by RegisterNewGuest.php.
            php = new WWW(m_ServersInfo[m_RegisterServer.server_id].url + "RegisterNewGuest.php");
            Debug.Log(php.url);

            yield return php;
            if (php.error == null)
            {
                m_AuthorizationData = JsonUtility.FromJson<AuthorizationData>(php.text);
                // The raw response text is saved rather than a re-serialized copy, so
                // GetAuthorization later sends exactly what the server returned.
                SaveAuthorization(php.text);
            }

            // Runs even when the second request failed; LoginAtServer checks PlayerPrefs instead
            // of relying on this callback.
            if (OnEndCallback != null) OnEndCallback();
        }

        #endregion

        #region LoadSave

        void LoadAuthorization()
        {
            // Parses the JSON saved by SaveAuthorization; its profile_key, profile_id and
            // server_id fill AuthorizationData.
            m_AuthorizationData = JsonUtility.FromJson<AuthorizationData>(PlayerPrefs.GetString("Authorization_Data"));
        }

        string GetAuthorization()
        {
            // Returns the stored JSON string unchanged for the authorization_data form field.
            return PlayerPrefs.GetString("Authorization_Data");
        }

        void SaveAuthorization(string jsnData)
        {
            // Overwrites any earlier authorization stored under the same PlayerPrefs key.
            PlayerPrefs.SetString("Authorization_Data", jsnData);
        }

        #endregion

    }

}
