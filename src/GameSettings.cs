/*
 * Keeps the volume, sensitivity and autoshoot settings as observable values and persists them as
 * one JSON string in PlayerPrefs. Start loads any saved string first and only then attaches
 * listeners. After that, any change rewrites all three fields.
 */
using UnityEngine;
using UltimateSurvival;


[System.Serializable]
public class GameSettingsJSON
{
	/// <summary>
	/// These defaults stay in effect when no saved string exists.
	/// </summary>
	public float volume     = 0.75f;
    public float sencivity  = 0.5f;
	public bool  autoshoot = true;
}


public class GameSettings : MonoBehaviour
{
    #region Constants

	const string GameSettingsProp = "GameSettingJson";

    #endregion

    #region Variables

    GameSettingsJSON m_GameSettings = new GameSettingsJSON();

    public Value<float> Volume      = new Value<float>(0.75f);
    public Value<float> Sencivity   = new Value<float>(0.5f);
	public Value<bool>  Autoshoot   = new Value<bool>(true);

    #endregion

    #region Implementation
    
    private void Start ()
    {
        // Load from storage

        LoadGameSettingsFromLocalStorage();
        
        
        // Register callbacks

        Volume      .AddChangeListener(OnChangeSetting);
        // The listeners are attached after loading, so the Set calls during load run before any
        // save callback is in place.
        Sencivity   .AddChangeListener(OnChangeSetting);
		Autoshoot   .AddChangeListener(OnChangeSetting);
    }


    void OnChangeSetting ()
    {
        SaveSettingsToLocalStore();
    }

    void SaveSettingsToLocalStore ()
    {
        // Every change saves all three settings, not just the one that changed.
        m_GameSettings.volume     = Volume.Get();
        m_GameSettings.sencivity  = Sencivity.Get();
		m_GameSettings.autoshoot  = Autoshoot.Get();
		Debug.Log(m_GameSettings.autoshoot);
        PlayerPrefs.SetString(GameSettingsProp, JsonUtility.ToJson(m_GameSettings));
    }

    void LoadGameSettingsFromLocalStorage ()
    {
        // Without a saved key, the values keep their initial 0.75, 0.5 and true.
        if (PlayerPrefs.HasKey(GameSettingsProp))
        {
			Debug.Log(" Has Local Game Settings ");
            m_GameSettings = JsonUtility.FromJson<GameSettingsJSON> (PlayerPrefs.GetString(GameSettingsProp));

            Volume     .Set(m_GameSettings.volume);
            Sencivity  .Set(m_GameSettings.sencivity);
			
			Debug.Log(m_GameSettings.autoshoot);
			Autoshoot  .Set(m_GameSettings.autoshoot);
        }
    }

    #endregion
}
