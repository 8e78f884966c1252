// Networking stand-in (plain, not Photon PUN): players, their custom properties, teams and scores.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public object TagObject;

    internal PhotonPlayer(int id)
    {
        ID = id;
        PhotonNetwork.s_Players.Add(this);
    }

    public int ID { get; private set; }
    public string NickName { get; set; } = "";
    public Hashtable CustomProperties { get; } = new Hashtable();

    /// <summary>Merges the values in; every client, this one too, gets OnPhotonPlayerPropertiesChanged.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var kv in propertiesToSet) CustomProperties[kv.Key] = kv.Value;
        PunTeams.Refresh();
        PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
    }
}

/// <summary>
/// Static here and refreshed on every join, leave and player property change, unlike PUN, where
/// PunTeams is a component that fills PlayersPerTeam only while it is in the scene.
/// </summary>
public static class PunTeams
{
    public enum Team : byte { none, red, blue }

    public static Dictionary<Team, List<PhotonPlayer>> PlayersPerTeam =
        Enum.GetValues<Team>().ToDictionary(t => t, t => new List<PhotonPlayer>());

    /// <summary>Sorts the players of the current room (or just the local player when not in one) by team.</summary>
    internal static void Refresh()
    {
        foreach (var list in PlayersPerTeam.Values) list.Clear();
        foreach (var p in PhotonNetwork.room != null ? PhotonNetwork.room.players : new List<PhotonPlayer> { PhotonNetwork.player })
            PlayersPerTeam[p.GetTeam()].Add(p);
    }
}

public static class TeamExtensions
{
    public const string TeamProp = "team";

    public static PunTeams.Team GetTeam(this PhotonPlayer player)
    {
        object team = player.CustomProperties[TeamProp];
        return team == null ? PunTeams.Team.none : (PunTeams.Team)(byte)team;
    }

    public static void SetTeam(this PhotonPlayer player, PunTeams.Team team)
    {
        player.SetCustomProperties(new Hashtable { { TeamProp, (byte)team } });
    }
}

public static class ScoreExtensions
{
    public const string ScoreProp = "score";

    public static int GetScore(this PhotonPlayer player)
    {
        object score = player.CustomProperties[ScoreProp];
        return score == null ? 0 : (int)score;
    }

    public static void SetScore(this PhotonPlayer player, int newScore)
    {
        player.SetCustomProperties(new Hashtable { { ScoreProp, newScore } });
    }

    public static void AddScore(this PhotonPlayer player, int scoreToAddToCurrent)
    {
        player.SetScore(player.GetScore() + scoreToAddToCurrent);
    }
}
