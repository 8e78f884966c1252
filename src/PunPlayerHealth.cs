using ExitGames.Client.Photon;
using UltimateSurvival;
using UnityEngine;

/// <summary>
/// Supporting class to maintain players HP including custom Properties of PUN.
/// </summary>
public class PunPlayerHealth : MonoBehaviour {

    /// <summary>
    /// Custom player property key under which HP is stored and watched for changes.
    /// </summary>
    public const string PlayerHealthProp = "hp";
}

/// <summary>
/// A player's HP in his custom property PunPlayerHealth.PlayerHealthProp, kept within 0..100.
/// </summary>
public static class PunPlayerHealthExtensions
{
    public static void SetHP(this PhotonPlayer player, int hp)
    {
        player.SetCustomProperties(new Hashtable { { PunPlayerHealth.PlayerHealthProp, Mathf.Clamp(hp, 0, 100) } });
    }

    public static int GetHP(this PhotonPlayer player)
    {
        object hp = player.CustomProperties[PunPlayerHealth.PlayerHealthProp];
        return hp == null ? 0 : (int)hp;
    }

    public static void ChangeHP(this PhotonPlayer player, int delta)
    {
        player.SetHP(player.GetHP() + delta);
    }
}
