/*
 * Bundles which player was damaged, by which player, and the float Delta for that event.
 */
using UnityEngine;
 
public class DamageEventData  {
    public PhotonPlayer Player;
    public PhotonPlayer Damager;
    public float Delta;

    public DamageEventData(PhotonPlayer player, PhotonPlayer damager, float delta)
    {
        Player = player;
        Damager = damager;
        Delta = delta;
    }
}
