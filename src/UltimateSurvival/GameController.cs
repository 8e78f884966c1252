using Digger.Database;
using Digger.Game;
using Digger.UI;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Static access points to the scene's main objects. Each is looked up on first use (and again
    /// after its scene is gone), so a behaviour may read them in Awake whatever the order of Awakes.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        static PlayerEventHandler m_LocalPlayer;
        static GameModeEventHandler m_GameModeEvents;
        static MobileControlls m_MobileControlls;
        static SurfaceDatabase m_SurfaceDatabase;
        static GameSettings m_GameSettings;

        public static PlayerEventHandler LocalPlayer { get { return Find(ref m_LocalPlayer); } }
        public static GameModeEventHandler GameModeEvents { get { return Find(ref m_GameModeEvents); } }
        public static OnlineDatabase OnlineDatabase { get { return MonoSingleton<OnlineDatabase>.Instance; } }
        public static MobileControlls MobileControlls { get { return Find(ref m_MobileControlls); } }
        public static SurfaceDatabase SurfaceDatabase { get { return Find(ref m_SurfaceDatabase); } }
        public static GameSettings GameSettings { get { return Find(ref m_GameSettings); } }

        static T Find<T>(ref T cached) where T : Object
        {
            if (cached == null) cached = FindObjectOfType<T>();
            return cached;
        }
    }
}
