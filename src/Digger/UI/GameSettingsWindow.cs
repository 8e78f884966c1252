/*
 * Connects the volume, sensitivity and auto-shoot controls to the shared game settings. Each time
 * the window is enabled, the controls are filled from the stored values. Change handlers
 * registered in Start then write each edit back.
 */
using UnityEngine;
using UltimateSurvival;

namespace Digger.UI
{
	public class GameSettingsWindow : MonoBehaviour 
	{
		[SerializeField] UISlider  	m_VolumeBar;
		[SerializeField] UISlider  	m_SensivityBar;
		[SerializeField] UIToggle  	m_AutoShootToogle;
		GameSettings GameSettings { get { return GameController.GameSettings; } }

		void Start () 
		{
			// In Unity, OnEnable runs before Start on the first activation, so the initial SetupUI
			// happens before these handlers are registered.
			m_AutoShootToogle.onChange.Add(new EventDelegate(OnChangeAutoshoot));

			m_VolumeBar.onChange.Add(new EventDelegate(OnChangeVolume));

			m_SensivityBar.onChange.Add(new EventDelegate(OnChangeSenc));
		}

		void OnChangeVolume()
		{
			GameSettings.Volume.Set(m_VolumeBar.value);
		}

		void OnChangeSenc()
		{
			GameSettings.Sencivity.Set(m_SensivityBar.value);
		}

		void OnChangeAutoshoot()
		{
			GameSettings.Autoshoot.Set(m_AutoShootToogle.value);
		}

		void OnEnable()
		{
			SetupUI();
		}

		void SetupUI()
		{
			m_VolumeBar.value = GameSettings.Volume.Get();

			m_SensivityBar.value = GameSettings.Sencivity.Get();

			m_AutoShootToogle.value = GameSettings.Autoshoot.Get();
		}
	}
}
