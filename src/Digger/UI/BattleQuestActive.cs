/*
 * Shows progress toward a fixed kill goal from the player's "kills" statistic, as a slider fill
 * and a count label.
 */
using UnityEngine;
using UltimateSurvival;

namespace Digger.UI
{
	public class BattleQuestActive : MonoBehaviour 
	{
		[SerializeField] UISlider  	m_QuestBar;
		[SerializeField] UILabel    m_QuestLabel;

		const int TOTAL_KILLS = 200;
		const string KILLS_FORMAT = "{0}/{1}";

		void Start () 
		{
			
		}
		
		public void Setup()
		{
			int kills = PlayFabWrapper.Instance.GetPlayerStatistics("kills");
			// The float cast avoids integer division; for example, 50 kills gives 0.25 and the
			// label "50/200".
			m_QuestBar.value = kills / (float)TOTAL_KILLS;
			m_QuestLabel.text = string.Format(KILLS_FORMAT, kills, TOTAL_KILLS);
		}
	}
}
