/*
 * Displays the team scores and the remaining match time. Awake subscribes to the match time and to
 * both team scores. Team 1 is treated as red and team 2 as blue. A score change for the local
 * player's own team goes to the player label and tween, and any other change goes to the enemy
 * ones. The timer counts down from a fixed 600 seconds and is shown as minutes and zero-padded
 * seconds.
 */
using UnityEngine;

namespace Digger.UI
{
    public class TeamScoreInfo : MonoBehaviour
    {

        #region Inspector
        [SerializeField]
        private UILabel m_PlayerScore;
        [SerializeField]
        private UILabel m_EnemyScore;

        [SerializeField]
        private UILabel m_Timer;


        [SerializeField]
        private UISlider m_PlayerBar;
        [SerializeField]
        private UISlider m_EnemyBar;

        [SerializeField]
        private UITweener m_PlayerTween;
        [SerializeField]
        private UITweener m_EnemyTween;
        #endregion
        #region Fields
        private const string SCORE_TEXT = "{0}";
        private const string TIMER_TEXT = "{0}:{1:00}";
        #endregion
        #region Methods

        private void Awake()
        {
            UltimateSurvival.GameController.GameModeEvents.MatchTime.AddChangeListener(OnChangeTimer);
            UltimateSurvival.GameController.GameModeEvents.Team2Score.AddChangeListener(OnChangeTeam2Score);
            UltimateSurvival.GameController.GameModeEvents.Team1Score.AddChangeListener(OnChangeTeam1Score);
        }

        public void OnChangeTeam1Score()
        {
            PunTeams.Team playerTeam = PhotonNetwork.player.GetTeam();
            int score = UltimateSurvival.GameController.GameModeEvents.Team1Score.Get();

            if (playerTeam == PunTeams.Team.red)
            {
                m_PlayerScore.text = string.Format(SCORE_TEXT, score);
                // Play(true) runs the tween forward and ResetToBeginning rewinds it, so each score
                // change replays it from the start.
                m_PlayerTween.Play(true);
                m_PlayerTween.ResetToBeginning();
            }
            else
            {
                // Any team other than red, including no team, makes team 1 the enemy.
                m_EnemyScore.text = string.Format(SCORE_TEXT, score);
                m_EnemyTween.Play(true);
                m_EnemyTween.ResetToBeginning();
            }
        }

        public void OnChangeTeam2Score()
        {
            PunTeams.Team playerTeam = PhotonNetwork.player.GetTeam();
            int score = UltimateSurvival.GameController.GameModeEvents.Team2Score.Get();

            if (playerTeam == PunTeams.Team.blue)
            {
                m_PlayerScore.text = string.Format(SCORE_TEXT, score);
                m_PlayerTween.Play(true);
                m_PlayerTween.ResetToBeginning();
            }
            else
            {
                // In the same way, any team other than blue, red or none alike, puts team 2 on the
                // enemy side.
                m_EnemyScore.text = string.Format(SCORE_TEXT, score);
                m_EnemyTween.Play(true);
                m_EnemyTween.ResetToBeginning();
            }


        }

        public void OnChangeTimer()
        {
            float maxTime = 600f;
            // With 125.4 seconds elapsed, 474.6 remain, rounded to 475: minutes 7 and seconds 55,
            // shown as "7:55".
            float timer = Mathf.Round(maxTime - UltimateSurvival.GameController.GameModeEvents.MatchTime.Get());

            float minutes = Mathf.FloorToInt(timer / 60F);
            // The timer was already rounded to whole seconds, so the remainder is whole. Once more
            // than 600 seconds have passed, the timer is negative and so are both parts.
            float seconds = (timer % 60);

            m_Timer.text = string.Format(TIMER_TEXT, minutes, seconds);
        }

        #endregion
    }
}
