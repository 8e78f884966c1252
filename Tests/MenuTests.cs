/*
 * Each test drives the menu through the Host as a player would. Run feeds it text commands such as
 * wait, click, press and set, and returns what they printed. Show reports one object's state as a
 * line that the asserts match by prefix or substring, while the PlayFabWrapper and OnlineDatabase
 * singletons expose the data behind the screens. Every test starts from the fresh Host and data
 * folder that HostTest builds. Restart inside a test keeps the saved data and PlayerPrefs, which
 * the persistence checks rely on. The waits let replies arrive before the asserts read them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Digger.Database;
using Digger.UI;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The main menu's jobs, one test each.</summary>
    public class MenuTests : HostTest
    {
        /// <summary>
        /// Found anew on each read rather than cached, so it follows whichever ArsenalWindow exists
        /// at that moment.
        /// </summary>
        static ArsenalWindow Arsenal { get { return Object.FindObjectOfType<ArsenalWindow>(); } }

        /// <summary>Registers the kills at PlayFab and signs in again; returns what the sign-in printed.</summary>
        string KillAndSignInAgain(int kills)
        {
            // The kills are sent and given a short wait first; they are only read back by the
            // fresh sign-in below.
            for (int i = 0; i < kills; i++) PlayFabWrapper.Instance.CS_RegisterKill();
            Run("wait 0.1");
            PlayFabWrapper.Instance.LoginAtPlayfab();
            // Run cuts the output at its own start, so only what this last wait printed is
            // returned, i.e. the second sign-in's lines.
            return Run("wait 0.5");
        }

        [Fact]
        public void VersionCheck_SameVersionKeepsMainAndSignsIn()
        {
            SignIn();
            Assert.StartsWith("Main: active", Show("Main"));
            Assert.StartsWith("UpdateWarning: inactive", Show("UpdateWarning"));
            // HostTest clears GAME_SERVER_DATA, and with that default data the version is expected
            // to be 1.0.0; the mismatch case at the end of the class writes an older one.
            Assert.Equal("1.0.0", OnlineDatabase.Instance.GameSettings.version);
            Assert.True(PlayFabClientAPI.IsClientLoggedIn());

            // An unreachable balancer is reported.
            Restart();
            // Disposing right after Restart, before any wait, leaves the new start without its
            // services, yet Run still advances time afterwards, so the failed request gets to
            // print its error.
            Host.Dispose();
            Assert.Contains("Error:", Run("wait 1"));
        }

        [Fact]
        public void PlayFabSignIn_LoadsPlayerCatalogAndEquipment()
        {
            // The counters show how often each event fires: once on the first sign-in, and
            // NewPlayerLogin not again for the same account.
            int newPlayer = 0, authorized = 0;
            PlayFabWrapper.Instance.NewPlayerLogin.AddListener(() => newPlayer++);
            PlayFabWrapper.Instance.PlayfabAuthorized.AddListener(name => authorized++);
            SignIn();
            Assert.Equal(1, newPlayer);
            Assert.Equal(1, authorized);
            Assert.Equal(500, PlayFabWrapper.Instance.Gold);
            Assert.Equal(7, PlayFabWrapper.Instance.CatalogItems.Count);
            // The PlayFab sign-in also sets Photon's AuthValues, which must be the Custom type.
            Assert.Equal(CustomAuthenticationType.Custom, PhotonNetwork.AuthValues.AuthType);

            // One kill and a second sign-in must request the statistics and read back 1 kill,
            // while newPlayer stays 1 because the account already exists.
            Assert.Contains("Request Player Statistic", KillAndSignInAgain(1));
            Assert.Equal(1, PlayFabWrapper.Instance.GetPlayerStatistics("kills"));
            Assert.Equal(1, newPlayer);

            // After Restart the count is still 1, so it comes from the saved account and not from
            // this process's memory.
            Restart();
            SignIn();
            Assert.Equal(1, PlayFabWrapper.Instance.GetPlayerStatistics("kills"));
        }

        [Fact]
        public void Nickname_SetsDisplayNameOrReportsRefusal()
        {
            SignIn();
            bool ok = false, failed = false;
            PlayFabWrapper.Instance.UpdateNickName("Ann", () => ok = true, () => failed = true);
            Run("wait 0.1");
            Assert.True(ok);
            Assert.Equal("Ann", PlayFabWrapper.Instance.DisplayedNickname);

            // Reset so that a success from the second call would show up.
            ok = false;
            // An empty name must be refused: only the failure callback runs and the displayed name
            // stays Ann.
            PlayFabWrapper.Instance.UpdateNickName("", () => ok = true, () => failed = true);
            Run("wait 0.1");
            Assert.True(failed);
            Assert.False(ok);
            Assert.Equal("Ann", PlayFabWrapper.Instance.DisplayedNickname);
        }

        [Fact]
        public void GameServerSignIn_RegistersGuestOnceAndLoadsProfile()
        {
            // The game server goes down as registration starts: nothing is saved, the next start registers.
            Run("wait 0.04");
            Host.Dispose();
            // No exception may reach the output, and Authorization_Data must be absent, so the
            // next start has nothing half-made to reuse.
            Assert.DoesNotContain("Exception", Run("wait 1"));
            Assert.False(PlayerPrefs.HasKey("Authorization_Data"));
            Restart();

            int updates = 0;
            // The listener is added after Restart, so only this start's profile updates are
            // counted; one sign-in is expected to send 3.
            OnlineDatabase.Instance.EventProfileUpdated.AddListener(() => updates++);
            SignIn();
            Assert.True(OnlineDatabase.Instance.IsLogginedOnServer);
            Assert.Equal(3, updates);
            Assert.Equal("500", OnlineDatabase.Instance.PlayerProfile.gold);
            // The stored authorization and profile id are kept to compare after the next start.
            string authorization = PlayerPrefs.GetString("Authorization_Data");
            string id = OnlineDatabase.Instance.PlayerProfile.profile_id;

            Restart();
            // The next start must reuse the saved authorization: no RegisterNewGuest in its
            // output, and the same key and profile id afterwards.
            Assert.DoesNotContain("RegisterNewGuest", Run("wait 1"));
            Assert.True(OnlineDatabase.Instance.IsLogginedOnServer);
            Assert.Equal(authorization, PlayerPrefs.GetString("Authorization_Data"));
            Assert.Equal(id, OnlineDatabase.Instance.PlayerProfile.profile_id);
        }

        [Fact]
        public void BattleQuest_ShowsKillsUntilTheRewardIsOwned()
        {
            SignIn();
            // The quest counts kills toward 200, so with none it reads 0/200 and the done panel is
            // hidden.
            Assert.Contains("label \"0/200\"", Show("QuestLabel"));
            Assert.StartsWith("QuestDone: inactive", Show("QuestDone"));

            // 200 kills reach the goal; after the new sign-in the done panel replaces the active
            // one and the game server's premium slot is expected to be 6.
            KillAndSignInAgain(200);
            Assert.StartsWith("QuestDone: active", Show("QuestDone"));
            Assert.StartsWith("QuestActive: inactive", Show("QuestActive"));
            Assert.Equal(6, OnlineDatabase.Instance.PlayerEquipment.premium);
        }

        [Fact]
        public void Windows_ArsenalFillsPistolsAndBackClearsThem()
        {
            SignIn();
            Run("click ArsenalBtn");
            var menu = Object.FindObjectOfType<MainMenuController>();
            // Arsenal opens on the pistol category, whose slots list Glock and Desert Eagle in
            // that order.
            Assert.Equal("Arsenal", menu.CurrentWindow.Get());
            Assert.Equal(new[] { "Glock", "Desert Eagle" }, Engine.Objects.Where(g => g.name == "Name").Select(g => g.GetComponent<UILabel>().text));
            // With nothing selected yet, every action button and label of the panel is hidden.
            foreach (var hidden in new[] { "EquipBtn", "BuyBtn", "EquippedLbl", "AchieveLbl" })
                Assert.StartsWith(hidden + ": inactive", Show(hidden));

            Run("click BackBtn");
            Assert.Equal("Main", menu.CurrentWindow.Get());
            // Back must destroy the slots, not only hide the window, so no Slot object is left.
            Assert.DoesNotContain(Engine.Objects, g => g.name == "Slot");
        }

        [Fact]
        public void ArsenalList_ShowsTheCategorysItems()
        {
            SignIn();
            Run("click ArsenalBtn", "click CatMain");
            Assert.Equal(new[] { "Shotgun 1", "Rifle", "TMP" }, Engine.Objects.Where(g => g.name == "Name").Select(g => g.GetComponent<UILabel>().text));
            // Icon#2 and Cost#2 belong to the second slot, the Rifle, which shows its price of
            // 600; the third slot, the quest reward TMP, shows no price.
            Assert.Contains("sprite Rifle", Show("Icon#2"));
            Assert.StartsWith("Cost: active, label \"600\"", Show("Cost#2"));
            Assert.StartsWith("Cost: inactive", Show("Cost#3"));
            // Only the first slot, Shotgun 1, carries the Equipped mark.
            Assert.StartsWith("Equipped: active", Show("Equipped"));
            Assert.StartsWith("Equipped: inactive", Show("Equipped#2"));
        }

        [Fact]
        public void ArsenalSelection_HighlightsOneSlotAndSetsThePanel()
        {
            SignIn();
            // Selecting the Desert Eagle moves the highlight to its slot and fills the panel: zoom
            // enabled, Buy enabled, price 300.
            Run("click ArsenalBtn", "click Slot#2");
            Assert.StartsWith("Select: inactive", Show("Select"));
            Assert.StartsWith("Select: active", Show("Select#2"));
            Assert.DoesNotContain("(disabled)", Show("Zoom"));
            Assert.Contains("button enabled", Show("BuyBtn"));
            Assert.Contains("label \"300\"", Show("CostLbl"));

            // Selecting the first slot moves the highlight back, so only one Select is active at a
            // time.
            Run("click Slot");
            Assert.StartsWith("Select: active", Show("Select"));
            Assert.StartsWith("Select: inactive", Show("Select#2"));

            Run("click CatMain", "click Slot#3");
            // The quest-reward TMP shows the achievement label in place of a Buy button.
            Assert.StartsWith("AchieveLbl: active", Show("AchieveLbl"));
            Assert.StartsWith("BuyBtn: inactive", Show("BuyBtn"));

            // An item with no GD price can't be bought and shows no price.
            PlayFabWrapper.Instance.CatalogItems.Find(i => i.ItemId == "Rifle").VirtualCurrencyPrices.Remove("GD");
            // Reselecting the Rifle rebuilds the panel from the catalog entry just changed in
            // memory.
            Run("click Slot#2");
            Assert.Contains("button disabled", Show("BuyBtn"));
            Assert.Contains("label \"\"", Show("CostLbl"));
        }

        [Fact]
        public void Equip_PutsTheItemInItsSlotAndSavesIt()
        {
            SignIn();
            // The Desert Eagle has to be bought first; the wait lets the purchase finish so that
            // EquipBtn appears.
            Run("click ArsenalBtn", "click Slot#2", "click BuyBtn", "wait 0.1", "click EquipBtn");
            Assert.Equal("Desert Eagle", PlayFabWrapper.Instance.PlayerEquipment.pistol);
            // The Equipped mark moves from the Glock to the Desert Eagle, and the panel swaps
            // EquipBtn for EquippedLbl.
            Assert.StartsWith("Equipped: inactive", Show("Equipped"));
            Assert.StartsWith("Equipped: active", Show("Equipped#2"));
            Assert.StartsWith("EquippedLbl: active", Show("EquippedLbl"));
            Assert.StartsWith("EquipBtn: inactive", Show("EquipBtn"));

            string saved = null;
            // Reading the equipment back from PlayFab user data shows Equip saved it, not just
            // changed the local copy.
            PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = new List<string> { "equipment" } }, r => saved = r.Data["equipment"].Value, null);
            Run("wait 0.1");
            Assert.Contains("\"pistol\":\"Desert Eagle\"", saved);

            // The quest reward TMP goes to the main slot and into the battle's hotbar.
            KillAndSignInAgain(200);
            // After 200 kills and a new sign-in the TMP is owned, so it can be selected and
            // equipped in the main slot.
            Run("click CatMain", "click Slot#3");
            Assert.Contains("text \"TMP\"", Show("WeaponName"));
            // Back, Play and a wait carry the choice into the battle scene, where hot slot 2 holds
            // the TMP with ammo text 20/100.
            Run("click EquipBtn", "click BackBtn", "click PlayBtn", "wait 1", "click HotSlot2");
            Assert.Contains("label \"TMP\"", Show("HotSlot2"));
            Assert.Contains("label \"20/100\"", Show("AmmoText"));
        }

        [Fact]
        public void Buy_PaysTheCatalogPriceAndRebuildsThePanel()
        {
            SignIn();
            Run("click ArsenalBtn", "click Slot#2", "click BuyBtn");
            // The purchase screen shows while the request runs and is hidden once it completes.
            Assert.Contains("alpha 1", Show("PurchaseScreen"));
            Run("wait 0.1");
            Assert.Contains("alpha 0", Show("PurchaseScreen"));
            Assert.True(PlayFabWrapper.Instance.IsInInventory("Desert Eagle"));
            // The Desert Eagle's 300 is paid: 500 - 300 = 200; the panel then offers Equip instead
            // of Buy.
            Assert.Equal(200, PlayFabWrapper.Instance.Gold);
            Assert.StartsWith("BuyBtn: inactive", Show("BuyBtn"));
            Assert.StartsWith("EquipBtn: active", Show("EquipBtn"));

            Run("click CatSniper", "click Slot");
            // In the sniper category the first slot keeps Buy shown but disabled.
            Assert.Contains("button disabled", Show("BuyBtn"));
        }

        [Fact]
        public void ZoomAndRotate_ToggleModeAndTurnWhileHeld()
        {
            SignIn();
            Run("click ArsenalBtn", "click Slot", "click Zoom");
            // Each Zoom click toggles EventToogleZoome between 1 and 0 and swaps the button
            // sprite.
            Assert.Equal(1, Arsenal.EventToogleZoome.Get());
            Assert.Contains("sprite person", Show("Zoom"));
            Run("click Zoom");
            Assert.Equal(0, Arsenal.EventToogleZoome.Get());
            Assert.Contains("sprite magnifying-glass (1)", Show("Zoom"));

            var deltas = new List<float>();
            // The listener records every value set, repeats included, while a rotate button is
            // held.
            Arsenal.EventRotateDelta.AddChangeListener(() => deltas.Add(Arsenal.EventRotateDelta.Get()));
            Run("press RotateLeft", "wait 0.1", "release RotateLeft", "wait 0.1", "press RotateRight", "wait 0.04");
            // RotateLeft held for 0.1 s gives five deltas of 2 and none after release, and
            // RotateRight held for 0.04 s gives two of -2, i.e. one delta per 0.02 s.
            Assert.Equal(new[] { 2f, 2f, 2f, 2f, 2f, -2f, -2f }, deltas);
        }

        [Fact]
        public void WeaponParameters_FollowTheSelection()
        {
            SignIn();
            Run("click ArsenalBtn", "click Slot#2");
            // The parameter texts follow the selected item, here the Desert Eagle.
            Assert.Contains("text \"Desert Eagle\"", Show("WeaponName"));
            Assert.Contains("text \"45\"", Show("WeaponPower"));
            Assert.Contains("text \"55\"", Show("WeaponAccuracy"));
            Assert.Contains("text \"35\"", Show("WeaponDistance"));
            Assert.Contains("text \"7\"", Show("WeaponAmmunition"));
        }

        [Fact]
        public void GameServerShop_BuysThenEquipsTheSelectedItem()
        {
            SignIn();
            Run("click ArsenalBtn", "click Slot#2");
            // The game server's shop has its own buttons and price, also 300 for the Desert Eagle.
            Assert.StartsWith("ServerBuyBtn: active", Show("ServerBuyBtn"));
            Assert.Contains("text \"300\"", Show("ServerPrice"));
            Run("click ServerBuyBtn", "wait 0.2");
            Assert.StartsWith("ServerBuyBtn: inactive", Show("ServerBuyBtn"));
            Assert.StartsWith("ServerEquipBtn: active", Show("ServerEquipBtn"));
            // Game server gold is a string in the profile: "500" less 300 gives "200".
            Assert.Equal("200", OnlineDatabase.Instance.PlayerProfile.gold);
            Run("click ServerEquipBtn", "wait 0.2");
            Assert.StartsWith("ServerEquippedLbl: active", Show("ServerEquippedLbl"));
            // Equipping through the game server sets its pistol slot, expected to be 2.
            Assert.Equal(2, OnlineDatabase.Instance.PlayerEquipment.pistol);

            // The game server goes down after the login that follows a purchase: the failed item and
            // equipment loads change nothing.
            Run("click Slot", "click ServerBuyBtn", "wait 0.02");
            Host.Dispose();
            // No exception may leak, the pistol slot stays 2, and Buy is still offered for the
            // first slot.
            Assert.DoesNotContain("Exception", Run("wait 0.2"));
            Assert.Equal(2, OnlineDatabase.Instance.PlayerEquipment.pistol);
            Assert.StartsWith("ServerBuyBtn: active", Show("ServerBuyBtn"));
        }

        [Fact]
        public void Settings_AreSavedAndRestoredAtTheNextStart()
        {
            SignIn();
            // The Settings panel is activated and given a moment before the controls are set; the
            // values are stored as JSON under GameSettingJson.
            Run("active Settings on", "wait 0.1", "set Volume 0.3", "set Sensitivity 0.8", "set Autoshoot false");
            Assert.Contains("\"autoshoot\":false", PlayerPrefs.GetString("GameSettingJson"));
            Restart();
            Run("wait 0.1", "active Settings on");
            // After Restart the controls show the stored values, sliders at two decimals.
            Assert.Contains("slider 0.30", Show("Volume"));
            Assert.Contains("slider 0.80", Show("Sensitivity"));
            Assert.Contains("toggle False", Show("Autoshoot"));
        }

        [Fact]
        public void Play_CreatesARoomStartsTheBattleAndLoadsTheMap()
        {
            // Same steps as Battle, but the printed output is kept; the first player creates the
            // room and so is master.
            var output = Run("wait 1", "click PlayBtn", "wait 1");
            Assert.Contains("OnStartedBattle", output);
            Assert.Equal("MapLoading", Engine.ActiveScene);
            Assert.True(PhotonNetwork.isMasterClient);
            // The new room holds at most 6 players and carries gs set to start.
            Assert.Equal(6, PhotonNetwork.room.MaxPlayers);
            Assert.Equal((int)PunGameState.GameState.start, PhotonNetwork.room.CustomProperties["gs"]);
        }

        [Fact]
        public void FinishBattle_ShowsTheScoreAndPaysItOnce()
        {
            Battle();
            // Bob joins, is hit for 100 and dies, giving one kill; End on the end-of-match menu
            // returns to the main menu.
            Run("join Bob blue", "wait 0.1", "hit Bob 100", "rpc Bob SynhDeath", "active EndOfMatchMenu on", "click EndBtn", "wait 2");
            Assert.Equal("MainMenu", Engine.ActiveScene);
            Assert.Contains("alpha 1", Show("FinishBattle"));
            // The score of 1 shows as GoldCount and is added to the profile once: 500 + 1 = 501.
            Assert.Contains("text \"1\"", Show("GoldCount"));
            Assert.Equal("501", OnlineDatabase.Instance.PlayerProfile.gold);
            // Window.Start clears the start prop after the FinishBattle window has used it.
            Assert.False(PlayerPrefs.HasKey(MainMenuController.MainMenuProp));

            // Loading MainMenu again finds no prop, so the result is neither shown nor paid a
            // second time.
            Run("scene MainMenu", "wait 1");
            Assert.Contains("alpha 0", Show("FinishBattle"));
            Assert.Equal("501", OnlineDatabase.Instance.PlayerProfile.gold);
        }

        [Fact]
        public void VersionMismatch_ShowsTheUpdateWarningAndStillSignsIn()
        {
            var data = Path.Combine(Application.persistentDataPath, "old-version.json");
            // The file goes to GAME_SERVER_DATA, which only the Host built by the following
            // Restart reads.
            File.WriteAllText(data, "{\"version\":\"0.9.0\",\"gold\":500,\"items\":[]}");
            System.Environment.SetEnvironmentVariable("GAME_SERVER_DATA", data);
            Restart();
            SignIn();
            // A version mismatch swaps Main for UpdateWarning, yet the PlayFab sign-in still goes
            // ahead.
            Assert.StartsWith("Main: inactive", Show("Main"));
            Assert.StartsWith("UpdateWarning: active", Show("UpdateWarning"));
            Assert.True(PlayFabClientAPI.IsClientLoggedIn());
        }
    }
}
