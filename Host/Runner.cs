using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ControlFreak2;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;
using Button = UnityEngine.UI.Button;
using Text = UnityEngine.UI.Text;

namespace Host
{
    /// <summary>
    /// Starts the engine's part (services, scenes, prefabs, MainMenu) and runs the Host's commands.
    /// </summary>
    public sealed class Runner : IDisposable
    {
        readonly GameServer m_GameServer;

        public Runner()
        {
            Engine.Reset();
            PhotonNetwork.Reset();
            PlayFab.PlayFabClientAPI.Reset();
            Application.version = typeof(Runner).Assembly.GetName().Version.ToString(3);
            m_GameServer = new GameServer(8090, System.IO.Path.Combine(Application.persistentDataPath, "GameServer.json"));
            Scenes.Register();
            SceneManager.LoadScene("MainMenu");
            Engine.LoadPendingScene();
        }

        public void Dispose() { m_GameServer.Dispose(); }

        /// <summary>Runs one command line; `#` at the start of a word starts a comment.</summary>
        public void Run(string line)
        {
            var words = Regex.Replace(line, @"(^|\s)#.*", "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            try { Command(words[0], words.Skip(1).ToArray()); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
            catch (Exception e) { Engine.LogException(e); }
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        static Vector3 V(string[] a, int i) { return new Vector3(F(a[i]), F(a[i + 1]), F(a[i + 2])); }

        /// <summary>An object by name; `Name#2` is the second of that name in scene order.</summary>
        public static GameObject Find(string target)
        {
            var parts = target.Split('#');
            int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
            var found = Engine.Objects.Where(g => g.name == parts[0]).Skip(n - 1).FirstOrDefault();
            if (found == null) throw new ArgumentException("no object " + target);
            return found;
        }

        static GameObject Active(string target)
        {
            var go = Find(target);
            if (!go.activeInHierarchy) throw new InvalidOperationException(target + " is not active");
            return go;
        }

        static PhotonView Avatar(string nick) { return Find(nick).GetComponent<PhotonView>(); }

        void Command(string name, string[] a)
        {
            switch (name)
            {
                case "scene": SceneManager.LoadScene(a[0]); Engine.LoadPendingScene(); break;
                case "wait": for (int i = Engine.Frames(F(a[0])); i > 0; i--) Engine.Frame(); break;
                case "click": Click(Active(a[0])); break;
                case "press":
                case "release":
                    var pressed = Active(a[0]);
                    var state = pressed.GetComponent<UIButtonColor>();
                    if (state != null) state.state = name == "press" ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal;
                    pressed.SendMessage("OnPress", name == "press");
                    break;
                case "set":
                    var input = Active(a[0]);
                    if (input.GetComponent<UISlider>() != null) input.GetComponent<UISlider>().value = F(a[1]);
                    else input.GetComponent<UIToggle>().value = bool.Parse(a[1]);
                    break;
                case "active": Find(a[0]).SetActive(a[1] == "on"); break;
                case "show": Console.WriteLine(Show(Find(a[0]))); break;
                case "join":
                    var player = PhotonNetwork.JoinRemote(a[0]);
                    var team = (PunTeams.Team)Enum.Parse(typeof(PunTeams.Team), a[1]);
                    player.SetTeam(team);
                    player.SetHP(100);
                    var spawn = GameObject.FindGameObjectsWithTag(team == PunTeams.Team.red ? "Spawn Red Team" : "Spawn Blue Team").FirstOrDefault();
                    var avatar = PhotonNetwork.InstantiateAs(player, "PlayerAvatar/Stalker", spawn != null ? spawn.transform.position : Vector3.zero, Quaternion.identity);
                    avatar.name = a[0];
                    break;
                case "rpc": Avatar(a[0]).RpcFrom(Avatar(a[0]).owner, a[1]); break;
                case "hurt":
                    var from = Avatar(a[0]);
                    var mine = UnityEngine.Object.FindObjectsOfType<PhotonView>().First(v => v.isMine && v.GetComponent<Digger.Game.PlayerNetworkAvatar>() != null);
                    mine.RpcFrom(from.owner, "SynhReceiveDamage", -F(a[1]), mine.transform.position - from.transform.position, mine.transform.position);
                    PhotonNetwork.player.ChangeHP(-(int)F(a[1]));
                    break;
                case "hit":
                    var hit = Active(a[0]);
                    hit.GetComponent<IDamageable>().ReceiveDamage(new HealthEventData(-F(a[1]), null, hit.transform.position, hit.transform.position - GameController.LocalPlayer.transform.position));
                    break;
                case "throw": PhotonNetwork.Instantiate("Grenade", V(a, 0), Quaternion.identity, 0); break;
                case "move":
                    var moved = Find(a[0]);
                    if (moved.GetComponent<PhotonTransformView>() != null && !moved.GetComponent<PhotonView>().isMine) moved.GetComponent<PhotonTransformView>().Receive(V(a, 1));
                    else moved.transform.position = V(a, 1);
                    break;
                case "shoot":
                    if (GameController.LocalPlayer.EquippedWeapon.Get() == null) throw new InvalidOperationException("no weapon equipped");
                    GameController.LocalPlayer.EquippedWeapon.Get().Shoot();
                    break;
                case "player":
                    var member = typeof(PlayerEventHandler).GetField(a[0]).GetValue(GameController.LocalPlayer);
                    if (member is Attempt attempt) attempt.Try();
                    else if (member is Activity activity) activity.TryStart();
                    else ((Message)member).Send();
                    break;
                case "disconnect": PhotonNetwork.DropConnection(); break;
                case "pause":
                case "resume":
                    foreach (var b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) Engine.Call(b, "OnApplicationPause", name == "pause");
                    break;
                default: throw new ArgumentException("unknown command " + name);
            }
        }

        static void Click(GameObject go)
        {
            var button = go.GetComponent<UIButton>();
            if (button != null && !button.isEnabled) return;
            go.SendMessage("OnClick");
            if (button != null) EventDelegate.Execute(button.onClick);
            if (go.GetComponent<Button>() != null) go.GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>One line: what a user or a tester can see of the object.</summary>
        public static string Show(GameObject go)
        {
            var s = go.name + ": " + (go.activeInHierarchy ? "active" : "inactive");
            foreach (var c in go.GetComponents<Component>())
            {
                var off = c is Behaviour b && !b.enabled ? " (disabled)" : "";
                switch (c)
                {
                    case UILabel l: s += ", label \"" + l.text + "\"" + off; break;
                    case UISprite p: s += ", sprite " + p.spriteName + " fill " + p.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + off; break;
                    case UISlider l: s += ", slider " + l.value.ToString("0.00", CultureInfo.InvariantCulture); break;
                    case UIToggle t: s += ", toggle " + t.value; break;
                    case UIPanel p: s += ", alpha " + p.alpha; break;
                    case UIButton u: s += ", button " + (u.isEnabled ? "enabled" : "disabled"); break;
                    case UITweener t: s += ", tween" + (t.enabled ? " playing" : " stopped"); break;
                    case Text t: s += ", text \"" + t.text + "\""; break;
                    case TouchControl t: s += t.hidden ? ", control hidden" : ", control shown"; break;
                    case ParticleSystem p: s += p.isPlaying ? ", particles playing" : ", particles stopped"; break;
                    case Animator an: s += ", animator" + string.Concat(an.Parameters.Select(kv => " " + kv.Key + "=" + kv.Value)); break;
                    case Collider col: s += ", collider " + (col.enabled ? "on" : "off"); break;
                    case PhotonTransformView v: s += ", transform view " + (v.enabled ? "on" : "off"); break;
                    case InventoryController i: s += ", state " + i.State.Get(); break;
                }
            }
            return s + ", at " + go.transform.position;
        }
    }
}
