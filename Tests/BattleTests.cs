using System.Linq;
using Digger.Game;
using Host;
using UltimateSurvival;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The battle's jobs, one test each.</summary>
    public class BattleTests : HostTest
    {
        public BattleTests() { Battle(); }

        [Fact]
        public void MatchSetup_JoinsATeamSpawnsAndStartsTheTimer()
        {
            Assert.Equal(PunTeams.Team.red, PhotonNetwork.player.GetTeam());
            Assert.Contains(PhotonNetwork.player, PunTeams.PlayersPerTeam[PunTeams.Team.red]);
            Assert.Equal(0, PhotonNetwork.room.GetTeamScore(PunTeams.Team.red));
            Assert.Equal(0, PhotonNetwork.room.GetTeamScore(PunTeams.Team.blue));
            Assert.Equal(Runner.Find("SpawnRed").transform.position.ToString(), Player.transform.position.ToString());
            Assert.True(Runner.Find("Stalker").GetComponent<PhotonView>().isMine);
            Assert.Equal(100, PhotonNetwork.player.GetHP());
            Assert.Contains("label \"10:00\"", Show("Timer"));
        }

        [Fact]
        public void Timer_EndsTheMatchAtTenMinutes()
        {
            Run("wait 585");
            Assert.Equal((int)PunGameState.GameState.end, PhotonNetwork.room.CustomProperties["gs"]);
            Assert.StartsWith("EndOfMatchMenu: inactive", Show("EndOfMatchMenu"));
            Run("wait 15");
            Assert.Contains("label \"0:00\"", Show("Timer"));
            Assert.StartsWith("EndOfMatchMenu: active", Show("EndOfMatchMenu"));
            Assert.StartsWith("Fire: active", Show("Fire"));
            Assert.StartsWith("PlayerControls: inactive", Show("PlayerControls"));
            Assert.Contains("control hidden", Show("TouchMove"));
        }

        [Fact]
        public void LeaveMatch_SavesScoreLeavesRoomAndFadesToMenu()
        {
            PhotonNetwork.player.SetScore(3);
            Run("active EndOfMatchMenu on", "click EndBtn");
            Assert.Null(PhotonNetwork.room);
            Assert.Equal("FinishBattle", PlayerPrefs.GetString("MenuStartProp"));
            Assert.Equal("{\"score\":3}", PlayerPrefs.GetString("FinishBattleProp"));
            Run("wait 0.9");
            Assert.Equal("MapLoading", Engine.ActiveScene);
            Run("wait 0.2");
            Assert.Equal("MainMenu", Engine.ActiveScene);
        }

        [Fact]
        public void Hitting_LowersEnemyAndOwnHpButNotATeamMates()
        {
            Run("join Bob blue", "join Al red", "wait 0.1", "hit Bob 30", "hit Al 30", "hit Stalker 10");
            Assert.Equal(70, Remote("Bob").GetHP());
            Assert.Equal(PhotonNetwork.player, Runner.Find("Bob").GetComponent<DamageNetworkAvatar>().LastDamager);
            Assert.Equal(100, Remote("Al").GetHP());
            Assert.Null(Runner.Find("Al").GetComponent<DamageNetworkAvatar>().LastDamager);
            Assert.Equal(90, PhotonNetwork.player.GetHP());
        }

        [Fact]
        public void BeingHit_ShowsHealthAndPassesTheDirection()
        {
            Vector3 direction = Vector3.zero;
            Player.ChangeHealth.AddListener(d => { if (d.Delta == 0) direction = d.HitDirection; });
            Run("join Bob blue", "wait 0.1", "hurt Bob 20");
            Assert.Contains("label \"80/100\"", Show("HealthText"));
            Assert.Contains("slider 0.80", Show("HealthBar"));
            Assert.Equal(new Vector3(-20, -0.038f, 0).ToString(), direction.ToString());
        }

        [Fact]
        public void LocalDeath_PlaysTheAnimationAndTellsTheOthers()
        {
            int deaths = 0;
            GameController.GameModeEvents.DeathPlayer.AddListener(p => deaths++);
            var output = Run("join Bob blue", "wait 0.1", "hurt Bob 100");
            Assert.Contains("Death=True", Show("Stalker"));
            Assert.Contains("Photon: RPC SynhDeath to others", output);
            Assert.Equal(1, deaths);
        }

        [Fact]
        public void RemoteDeath_DisablesTheAvatarAndRegistersTheKill()
        {
            Run("join Bob blue", "wait 0.1", "hit Bob 100", "rpc Bob SynhDeath", "wait 0.1");
            Assert.Contains("collider off, transform view off", Show("Bob"));
            Assert.Equal(1, PhotonNetwork.player.GetScore());
            Assert.Equal(1, PhotonNetwork.room.GetTeamScore(PunTeams.Team.red));
            Assert.Contains("label \"1\", tween playing", Show("PlayerScore"));
            PlayFabWrapper.Instance.LoginAtPlayfab();
            Run("wait 0.5");
            Assert.Equal(1, PlayFabWrapper.Instance.GetPlayerStatistics("kills"));
        }

        [Fact]
        public void Respawn_RestoresHpAvatarAndAmmo()
        {
            Run("join Bob blue", "wait 0.1", "click HotSlot1", "shoot", "shoot", "hurt Bob 100");
            var output = Run("player Respawn");
            Assert.Equal(100, PhotonNetwork.player.GetHP());
            Assert.Contains("label \"100/100\"", Show("HealthText"));
            Assert.Contains("Death=False", Show("Stalker"));
            Assert.Contains("Photon: RPC SynhRespawn to others", output);
            Assert.Contains("label \"12/48\"", Show("AmmoText"));

            Run("rpc Bob SynhDeath", "rpc Bob SynhRespawn");
            Assert.Contains("collider on, transform view on", Show("Bob"));
        }

        [Fact]
        public void Heal_AddsFiveSixTimesOnlyBelowFullHealth()
        {
            Assert.DoesNotContain("SynhHealEffect", Run("player Heal"));
            Run("join Bob blue", "wait 0.1", "hurt Bob 40");
            var output = Run("player Heal");
            Assert.Contains("Photon: RPC SynhHealEffect to others", output);
            Assert.Equal(65, PhotonNetwork.player.GetHP());
            Run("wait 1.3");
            Assert.Equal(90, PhotonNetwork.player.GetHP());
            Assert.Contains("label \"90/100\"", Show("HealthText"));

            Run("rpc Bob SynhHealEffect");
            Assert.StartsWith("HealEffect: active, particles playing", Show("HealEffect#2"));
        }

        [Fact]
        public void Grenade_ExplodesOnceAfterItsTimerAndHurtsEnemiesByDistance()
        {
            Run("join Bob blue", "wait 0.1", "throw 9 0 0", "wait 2.4");
            Assert.DoesNotContain(Engine.Objects, g => g.name == "Explosion");
            var output = Run("wait 0.2");
            Assert.Contains("Sound Explosion at (9.00, 0.00, 0.00)", output);
            Assert.Equal(20, Remote("Bob").GetHP());
            Assert.DoesNotContain(Engine.Objects, g => g.name == "Grenade");
        }

        [Fact]
        public void Footsteps_PlayWhileARemoteAvatarMoves()
        {
            Run("join Bob blue", "wait 1");
            Assert.DoesNotContain("Sound Footstep", Run("wait 1"));
            Assert.Contains("Sound Footstep Grass", Run("move Bob 14 0 0", "wait 1"));
        }

        [Fact]
        public void Hotbar_ShowsThePlayFabEquipmentAndEquipsASlot()
        {
            var equipment = PlayFabWrapper.Instance.PlayerEquipment;
            Assert.Contains("label \"" + equipment.pistol + "\"", Show("HotSlot1"));
            Assert.Contains("label \"" + equipment.main + "\"", Show("HotSlot2"));
            Assert.Contains("label \"" + equipment.sniper + "\"", Show("HotSlot3"));
            Run("click HotSlot3");
            Assert.Equal("Sniper 1", Player.EquippedWeapon.Get().name);
            Assert.Contains("label \"5/20\"", Show("AmmoText"));
        }

        [Fact]
        public void AmmoHud_ShowsAmmoReloadAndZoom()
        {
            Run("click HotSlot1");
            Assert.Contains("(disabled), collider off", Show("ZoomBtn"));
            Run("click ReloadBtn");
            Assert.StartsWith("ReloadBar: inactive", Show("ReloadBar"));
            Run("shoot");
            Assert.Contains("label \"11/48\"", Show("AmmoText"));
            Run("click ReloadBtn", "wait 0.5");
            Assert.StartsWith("ReloadBar: active", Show("ReloadBar"));
            Assert.Contains("fill 0.3", Show("ReloadBar"));
            Run("wait 1.1");
            Assert.Contains("label \"12/47\"", Show("AmmoText"));
            Assert.StartsWith("ReloadBar: inactive", Show("ReloadBar"));

            Run("click HotSlot3");
            Assert.Contains("collider on", Show("ZoomBtn"));
            Run("press ZoomBtn");
            Assert.True(Player.Aim.Active);
            Run("release ZoomBtn", "press ZoomBtn");
            Assert.False(Player.Aim.Active);

            Player.EquippedItem.Set(null);
            Assert.Contains("label \"\"", Show("AmmoText"));
        }

        [Fact]
        public void TeamScores_ShowOwnAndEnemyTeam()
        {
            Run("join Bob blue", "wait 0.1", "hit Bob 100", "rpc Bob SynhDeath");
            Assert.Contains("label \"1\"", Show("PlayerScore"));
            Assert.Contains("label \"0\"", Show("EnemyScore"));
            PhotonNetwork.room.SetTeamScore(PunTeams.Team.blue, 4);
            Assert.Contains("label \"4\", tween playing", Show("EnemyScore"));
        }

        [Fact]
        public void LostConnection_ShowsTheMenuOnDropOrResumeWhileOffline()
        {
            Run("pause", "resume");
            Assert.StartsWith("LostConnectionMenu: inactive", Show("LostConnectionMenu"));
            Run("disconnect");
            Assert.StartsWith("LostConnectionMenu: active", Show("LostConnectionMenu"));
            Assert.StartsWith("PlayerControls: inactive", Show("PlayerControls"));
            Assert.Contains("control hidden", Show("TouchMouse"));
            Run("active LostConnectionMenu off", "pause", "resume");
            Assert.StartsWith("LostConnectionMenu: active", Show("LostConnectionMenu"));
        }

        [Fact]
        public void ReconnectAndNo_SwitchTeamAndShowTheHud()
        {
            Run("disconnect", "click NoBtn");
            Assert.StartsWith("PlayerControls: active", Show("PlayerControls"));
            Run("disconnect", "click ReconnectBtn");
            Assert.Equal(PunTeams.Team.blue, PhotonNetwork.player.GetTeam());
            Assert.Equal(0, PhotonNetwork.player.GetHP());
            Assert.StartsWith("MenuBtn: active", Show("MenuBtn"));
            Assert.Contains("control shown", Show("TouchHit"));
        }

        [Fact]
        public void InventoryTopMenu_SetsTheState()
        {
            Run("click CraftingBtn");
            Assert.Contains("state Craft", Show("Inventory"));
            Run("click InventoryBtn");
            Assert.Contains("state Normal", Show("Inventory"));
        }

        [Fact]
        public void DebugTools_LogVisibilityAndAddGridSlots()
        {
            Assert.Contains("Untagged", Run("active VisibilityProbe on", "wait 0.02"));
            Assert.Contains("NotInView", Run("move VisibilityProbe 0 1.6 -20", "wait 0.02"));
            Run("active VisibilityProbe off", "scene MainMenu", "click TestGridBtn", "click TestGridBtn");
            Assert.Equal(2, Runner.Find("TestGrid").transform.childCount);
            Assert.EndsWith("at (1.00, 0.00, 0.00)", Show("TestSlot#2"));
            Assert.DoesNotContain("Exception", Run("click PlayBtn", "wait 1"));
        }
    }
}
