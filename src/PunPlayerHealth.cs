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
