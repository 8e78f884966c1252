/*
 * The helpers and room extensions are checked directly, then battle rules through Run commands
 * that add remote players (join), deal damage (hit, hurt), send RPCs, move avatars and throw
 * grenades. Battle() leaves the local player in a room as master, so room properties set here can
 * be read back at once. Last come the refused purchases and authorization, and the empty-weapon
 * cases, which SetAmmo forces by editing an item's ammo properties in place.
 */
using System.Linq;
using Digger.Database;
using Digger.UI;
using Host;
using UltimateSurvival;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests : HostTest
    {
        /// <summary>
        /// For each name the current value is read, its Current changed, and the result written
        /// back through SetValue with the Int type so the item keeps it.
        /// </summary>
        static void SetAmmo(SavableItem item, int charged, int total)
        {
            foreach (var (name, value) in new[] { ("Ammo Charged", charged), ("Ammo Total", total) })
            {
                var property = item.GetPropertyValue(name);
                var ammo = property.Int;
                ammo.Current = value;
                property.SetValue(ItemProperty.Type.Int, ammo);
            }
        }

        [Fact]
        public void SharedHelpers_JsonArraysCatalogQueriesAndAddGold()
        {
            // getJsonArray reads a top-level JSON array, here giving item ids 5 and 14.
            Assert.Equal(new[] { 5, 14 }, JsonHelper.getJsonArray<Item>("[{\"item_id\":5},{\"item_id\":14}]").Select(i => i.item_id));
            Assert.Equal((int)PunGameState.GameState.end, PunGameState.GameState.end.GetRoomPropertyHT()["gs"]);
            SignIn();
            var wrapper = PlayFabWrapper.Instance;
            // Only the two items tagged sniper are returned.
            Assert.Equal(new[] { "Sniper 1", "Sniper 2" }, wrapper.GetItemsFromCatalogWithTag("sniper").Select(i => i.ItemId));
            var tmp = wrapper.CatalogItems.Single(i => i.ItemId == "TMP");
            Assert.True(wrapper.IsAchievmentItem(tmp));
            Assert.True(wrapper.ItemHasTag(tmp, "main"));
            Assert.True(wrapper.IsEquiped("Sniper 1"));
            // Sniper 2 is out of reach at the starting 500 gold.
            Assert.False(wrapper.HasVcToBuyItem(wrapper.CatalogItems.Single(i => i.ItemId == "Sniper 2")));

            // Gold is not refreshed by CS_AddGold itself; UpdatePlayerInventory reads it again,
            // giving 500 + 450 = 950, now enough for Sniper 2.
            wrapper.CS_AddGold(450);
            Run("wait 0.1");
            wrapper.UpdatePlayerInventory();
            Run("wait 0.1");
            Assert.Equal(950, wrapper.Gold);
            Assert.True(wrapper.HasVcToBuyItem(wrapper.CatalogItems.Single(i => i.ItemId == "Sniper 2")));
        }

        [Fact]
        public void RoomExtensions_KeepHpInRangeAndTeamScoresUnderTheirKeys()
        {
            Battle();
            // SetHP clamps 150 to 100, and ChangeHP(-130) from 100 stops at 0 instead of -30.
            PhotonNetwork.player.SetHP(150);
            Assert.Equal(100, PhotonNetwork.player.GetHP());
            PhotonNetwork.player.ChangeHP(-130);
            Assert.Equal(0, PhotonNetwork.player.GetHP());

            // red is 1 and blue 2, so the keys are 1Score and 2Score, and the GameModeEvents
            // scores follow them.
            PhotonNetwork.room.SetTeamScore(PunTeams.Team.red, 3);
            PhotonNetwork.room.SetTeamScore(PunTeams.Team.blue, 5);
            Assert.Equal(3, PhotonNetwork.room.CustomProperties["1Score"]);
            Assert.Equal(5, PhotonNetwork.room.CustomProperties["2Score"]);
            Assert.Equal(3, GameController.GameModeEvents.Team1Score.Get());
            Assert.Equal(5, GameController.GameModeEvents.Team2Score.Get());
            // A missing key reads as 0 through GetTeamScore.
            PhotonNetwork.room.CustomProperties.Remove("2Score");
            Assert.Equal(0, PhotonNetwork.room.GetTeamScore(PunTeams.Team.blue));
        }

        [Fact]
        public void HealFromNinetyFive_StaysAtFullHealthSoTheNextHitCounts()
        {
            Battle();
            // A hurt of 5 leaves 95; healing must stop at 100, so the later hurt of 10 lands at
            // exactly 90.
            Run("join Bob blue", "wait 0.1", "hurt Bob 5", "player Heal", "wait 1.5");
            Assert.Equal(100, PhotonNetwork.player.GetHP());
            Run("hurt Bob 10");
            Assert.Equal(90, PhotonNetwork.player.GetHP());
            Assert.Contains("label \"90/100\"", Show("HealthText"));
        }

        [Fact]
        public void TimerText_ShowsTimeLeftInMinutesAndSeconds()
        {
            Battle();
            // The Timer label shows time left rather than MatchTime itself: 125.4 set here reads
            // 7:55.
            GameController.GameModeEvents.MatchTime.Set(125.4f);
            Assert.Contains("label \"7:55\"", Show("Timer"));
        }

        [Fact]
        public void JoiningAStartedRoom_BalancesTeamsAndFollowsTheMaster()
        {
            Battle();
            // Cy's death scores the first round; after leaving, Play joins the still-running room
            // as a fourth player.
            Run("join Al red", "join Bo red", "join Cy blue", "wait 0.1", "hit Cy 100", "rpc Cy SynhDeath",
                "active EndOfMatchMenu on", "click EndBtn", "wait 2", "click PlayBtn", "wait 1");
            Assert.Equal("MapLoading", Engine.ActiveScene);
            // Joining makes the player not master, and he goes to blue, the smaller team with Cy
            // alone against Al and Bo.
            Assert.False(PhotonNetwork.isMasterClient);
            Assert.Equal(4, PhotonNetwork.room.PlayerCount);
            Assert.Equal(PunTeams.Team.blue, PhotonNetwork.player.GetTeam());
            // The earlier round's score of 1 for red is picked up from the room.
            Assert.Equal(1, GameController.GameModeEvents.Team1Score.Get());
            Assert.Equal(0, GameController.GameModeEvents.Team2Score.Get());

            Run("wait 2");
            // MatchTime stays -1 on the joiner until the room timer is set; setting it to 300
            // shows 5:00.
            Assert.Equal(-1f, GameController.GameModeEvents.MatchTime.Get());
            PhotonNetwork.room.SetTimer(300f);
            Assert.Contains("label \"5:00\"", Show("Timer"));
        }

        [Fact]
        public void KillByAnotherPlayer_ScoresHimAndRegistersNothingHere()
        {
            Battle();
            Run("join Al red", "join Bob blue", "wait 0.1");
            // The damage RPC comes from Al, so Al is the damager: his death scores Al and red, and
            // the fresh PlayFab sign-in shows no kill registered for the local player.
            Runner.Find("Bob").GetComponent<PhotonView>().RpcFrom(Remote("Al"), "SynhReceiveDamage", -100f, Vector3.zero, Vector3.zero);
            Run("rpc Bob SynhDeath", "wait 0.1");
            Assert.Equal(1, Remote("Al").GetScore());
            Assert.Equal(0, PhotonNetwork.player.GetScore());
            Assert.Equal(1, PhotonNetwork.room.GetTeamScore(PunTeams.Team.red));
            PlayFabWrapper.Instance.LoginAtPlayfab();
            Run("wait 0.5");
            Assert.Equal(0, PlayFabWrapper.Instance.GetPlayerStatistics("kills"));
        }

        [Fact]
        public void KillOfTheMaster_ScoresTheLastDamager()
        {
            Battle();
            // The master's own hit names him the damager before his HP reaches 0.
            Run("hit Stalker 100");
            // The local player's score and blue's score both reach 1, which the EnemyScore label
            // shows.
            Assert.Equal(1, PhotonNetwork.player.GetScore());
            Assert.Equal(1, PhotonNetwork.room.GetTeamScore(PunTeams.Team.blue));
            Assert.Contains("label \"1\"", Show("EnemyScore"));
        }

        [Fact]
        public void PlayFabPurchase_RefusedWhenGoldIsShortChangesNothing()
        {
            SignIn();
            Run("click ArsenalBtn", "click CatSniper", "click Slot#2", "click BuyBtn");
            // Buy for the unaffordable Sniper 2 shows no purchase screen, so the request is sent
            // by calling OnPurchaseBtnClick directly to reach PlayFab's refusal.
            Assert.Contains("alpha 0", Show("PurchaseScreen"));
            Object.FindObjectOfType<ArsenalWindow>().OnPurchaseBtnClick();
            Assert.Contains("Insufficient funds", Run("wait 0.1"));
            Assert.Contains("alpha 0", Show("PurchaseScreen"));
            // Gold, inventory and the Buy button stay as they were.
            Assert.Equal(500, PlayFabWrapper.Instance.Gold);
            Assert.False(PlayFabWrapper.Instance.IsInInventory("Sniper 2"));
            Assert.StartsWith("BuyBtn: active", Show("BuyBtn"));
        }

        [Fact]
        public void GameServerPurchase_RefusedWhenGoldIsShortChangesNothing()
        {
            SignIn();
            // The game server refuses Sniper 2 too: gold stays "500", Buy stays offered, item 15
            // is not added.
            Run("click ArsenalBtn", "click CatSniper", "click Slot#2", "click ServerBuyBtn", "wait 0.2");
            Assert.Equal("500", OnlineDatabase.Instance.PlayerProfile.gold);
            Assert.StartsWith("ServerBuyBtn: active", Show("ServerBuyBtn"));
            Assert.False(OnlineDatabase.Instance.IsItemId(15));
        }

        [Fact]
        public void UnknownAuthorization_IsRefusedByTheGameServer()
        {
            // An authorization the game server doesn't know: login fails, and gold stays "0" as no
            // profile is loaded.
            PlayerPrefs.SetString("Authorization_Data", "{\"profile_key\":\"nobody\",\"profile_id\":7,\"server_id\":0}");
            SignIn();
            Assert.False(OnlineDatabase.Instance.IsLogginedOnServer);
            Assert.Equal("0", OnlineDatabase.Instance.PlayerProfile.gold);
        }

        [Fact]
        public void Grenade_SparesFriendsAndExplodesOnTouchingAnAvatar()
        {
            Battle();
            // Cy is moved to x = 12 first; the throw at x = -9 lands by Al, whose HP stays 100.
            Run("join Al red", "join Bob blue", "join Cy blue", "wait 0.1", "move Cy 12 0 0", "wait 1", "throw -9 0 0", "wait 3");
            Assert.Equal(100, Remote("Al").GetHP());
            // The throw at x = 10 touches an avatar and explodes within 0.04 s: one Explosion at x
            // 10, Bob drops to 0, and Cy, 2 units away, to 40.
            Run("throw 10 0 0", "wait 0.04");
            Assert.Single(Engine.Objects, g => g.name == "Explosion" && g.transform.position.x == 10);
            Assert.Equal(0, Remote("Bob").GetHP());
            Assert.Equal(40, Remote("Cy").GetHP());
            Run("wait 3");
            // Two Explosion objects in all after the extra wait.
            Assert.Equal(2, Engine.Objects.Count(g => g.name == "Explosion"));
        }

        [Fact]
        public void EmptyWeapon_SwitchesToOneWithAmmoElseWarns()
        {
            Battle();
            // With 1 round loaded and none spare, one shot empties the first hotbar weapon and the
            // player switches to Shotgun 1, which still has ammo.
            Run("click HotSlot1");
            SetAmmo(Player.EquippedItem.Get(), 1, 0);
            Run("shoot", "wait 0.1");
            Assert.Equal("Shotgun 1", Player.EquippedWeapon.Get().name);

            // Once the equipped weapon is empty too, the out-of-ammo label plays its tween
            // instead.
            SetAmmo(Player.EquippedItem.Get(), 0, 0);
            Run("wait 0.1");
            Assert.Contains("label \"Out of ammo\", tween playing", Show("OutOfAmmoText"));
        }
    }
}
