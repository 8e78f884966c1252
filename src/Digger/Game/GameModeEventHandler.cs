/*
 * Shared event hub for the match. It holds the player spawn, death and health messages, the two
 * team scores, the match clock and a lost-connection signal.
 */
using UnityEngine;
using UltimateSurvival;

namespace Digger.Game
{
    public class GameModeEventHandler : MonoBehaviour
    {
        // Photon
         public Message<PlayerNetworkAvatar>  SpawnPlayer           = new Message<PlayerNetworkAvatar>();
         public Message<PlayerNetworkAvatar>  RespawnPlayer         = new Message<PlayerNetworkAvatar>();
         public Message<PlayerNetworkAvatar>  DeathPlayer           = new Message<PlayerNetworkAvatar>();
         public Message<DamageEventData>      ChangeHealthPlayer    = new Message<DamageEventData>();

         /// <summary>
         /// The scores and match time start at -1 until they are first set. UpdateTimer counts from
         /// that -1.
         /// </summary>
         public Value<int>                    Team1Score            = new Value<int>(-1);
         public Value<int>                    Team2Score            = new Value<int>(-1);
         public Value<float>                  MatchTime             = new Value<float>(-1);
         public Message                       LostConnection        = new Message();
    }
}
