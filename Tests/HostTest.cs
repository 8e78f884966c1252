using System;
using System.IO;
using Host;
using UltimateSurvival;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the Host (services, scenes, MainMenu) with the test's own settings, and runs its
    /// commands; what the program prints is kept.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        protected Runner Host;
        readonly StringWriter m_Out = new StringWriter();
        readonly TextWriter m_Console = Console.Out;
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "shooter-tests", Guid.NewGuid().ToString("N"));

        protected HostTest()
        {
            Environment.SetEnvironmentVariable("BALANCER_URL", "http://127.0.0.1:8090/");
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", m_Data);
            Environment.SetEnvironmentVariable("GAME_SERVER_DATA", null);
            Console.SetOut(m_Out);
            Host = new Runner();
            // PlayFabWrapper keeps the equipment in a static field, which a new process starts afresh.
            var equipment = PlayFabWrapper.Instance.PlayerEquipment;
            var defaults = new PlayerEquipmentPF();
            (equipment.pistol, equipment.main, equipment.sniper) = (defaults.pistol, defaults.main, defaults.sniper);
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        protected string Run(params string[] lines)
        {
            int from = m_Out.GetStringBuilder().Length;
            foreach (var line in lines) Host.Run(line);
            return m_Out.ToString().Substring(from);
        }

        protected static string Show(string target) { return Runner.Show(Runner.Find(target)); }

        protected static PlayerEventHandler Player { get { return GameController.LocalPlayer; } }

        /// <summary>The player whose avatar has that name.</summary>
        protected static PhotonPlayer Remote(string nick) { return Runner.Find(nick).GetComponent<PhotonView>().owner; }

        protected void SignIn() { Run("wait 1"); }

        protected void Battle() { Run("wait 1", "click PlayBtn", "wait 1"); }

        /// <summary>The next start of the program, with the same settings and saved data.</summary>
        protected void Restart()
        {
            Host.Dispose();
            Host = new Runner();
        }

        public void Dispose()
        {
            Host.Dispose();
            Console.SetOut(m_Console);
            Directory.Delete(m_Data, true);
        }
    }
}
