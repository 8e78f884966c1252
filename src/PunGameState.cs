using ExitGames.Client.Photon;

/// <summary>
/// The room's game state, kept in the room property "gs" so that rooms can be found by it.
/// </summary>
public class PunGameState
{
    public const string GameStateProp = "gs";

    public enum GameState { start, end }
}

/// <summary>
/// Room properties of a match: game state, team scores ("1Score" red, "2Score" blue) and timer.
/// </summary>
public static class PunGameStateExtensions
{
    public static Hashtable GetRoomPropertyHT(this PunGameState.GameState state)
    {
        return new Hashtable { { PunGameState.GameStateProp, (int)state } };
    }

    public static void SetGameState(this Room room, PunGameState.GameState state)
    {
        room.SetCustomProperties(state.GetRoomPropertyHT());
    }

    public static void SetTeamScore(this Room room, PunTeams.Team team, int score)
    {
        room.SetCustomProperties(new Hashtable { { (int)team + "Score", score } });
    }

    public static int GetTeamScore(this Room room, PunTeams.Team team)
    {
        object score = room.CustomProperties[(int)team + "Score"];
        return score == null ? 0 : (int)score;
    }

    public static void SetTimer(this Room room, float timer)
    {
        room.SetCustomProperties(new Hashtable { { "timer", timer } });
    }
}
