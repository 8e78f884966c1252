/*
 * Once the player is authorized, shows either the active battle quest banner or the completed one,
 * depending on whether the inventory holds a "TMP" item.
 */
using UnityEngine;
using UltimateSurvival;

namespace Digger.UI
{
	public class BattleQuestsBanner : MonoBehaviour 
	{
		[SerializeField] GameObject m_BannerActive;
		[SerializeField] GameObject m_BannerComplitted;

		void Start () 
		{
			// The banner is chosen only when the authorization event fires, so it stays in its
			// scene state until then.
			PlayFabWrapper.Instance.PlayfabAuthorized.AddListener(OnAuthorize);

		}

		void OnAuthorize(string nickname)
		{
			if(!PlayFabWrapper.Instance.HasInventoryItem("TMP"))
			{
				m_BannerActive.SetActive(true);
				m_BannerComplitted.SetActive(false);

				// Setup runs after activation so the progress bar is filled in on a visible
				// banner.
				m_BannerActive.GetComponent<BattleQuestActive>().Setup();
			}
			else
			{
				m_BannerActive.SetActive(false);
				m_BannerComplitted.SetActive(true);
			}
		}
		
		void Update () 
		{
			
		}
	}
}
