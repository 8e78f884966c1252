/*
 * When clicked, moves the local Photon player to the other team: red becomes blue, and any other
 * team becomes red. It then sets the player's HP to zero and shows the mobile HUD again.
 */
using UnityEngine;
using Digger.UI;
using UltimateSurvival;

namespace Digger.UI
{
    public class ReconnectBtn : MonoBehaviour
    {

        void Start()
        {

        }

        void OnClick()
        {
            PunTeams.Team playerTeam = PhotonNetwork.player.GetTeam();

            if (playerTeam == PunTeams.Team.red)
            {
                PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
            }
            else
            {
                PhotonNetwork.player.SetTeam(PunTeams.Team.red);
            }


            PhotonNetwork.player.SetHP(0);

            GameController.MobileControlls.ShowHud();
        }
    }

}
