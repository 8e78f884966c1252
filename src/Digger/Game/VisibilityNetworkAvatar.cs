using UnityEngine;

namespace Digger.Game
{
    /// <summary>
    /// Marks an avatar whose visibility can be checked.
    /// </summary>
    public class VisibilityNetworkAvatar : MonoBehaviour
    {
    }
}
