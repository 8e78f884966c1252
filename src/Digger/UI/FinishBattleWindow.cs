/*
 * Reads a battle result saved as JSON in PlayerPrefs, shows its score as the gold count, and
 * submits the score to the online database, logging in again at the server once the submission
 * completes.
 */
using System;
using UltimateSurvival;
using Digger.Database;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;

namespace Digger.UI
{
	[System.Serializable]
	public class FinishBattleData
	{
		public int score;
	}
	

	public class FinishBattleWindow : Window 
	{
		[Header("Window Elements")]
		[SerializeField] Text 	m_GoldCount;

		protected override void UsePrefs ()
		{
			// If the key is absent, nothing is submitted and the gold text keeps its current
			// value.
			if(PlayerPrefs.HasKey(MainMenuController.FinishBattleProp))
			{
				string battle_result = PlayerPrefs.GetString(MainMenuController.FinishBattleProp);

				FinishBattleData result = JsonUtility.FromJson<FinishBattleData>(battle_result);

				StartCoroutine(OnlineDatabase.Instance.FinishBattle(result.score, OnFinishBattle));

				m_GoldCount.text = result.score.ToString();
			}
		}

		void OnFinishBattle()
		{
			StartCoroutine(OnlineDatabase.Instance.LoginAtServer());
		}
	}
}
