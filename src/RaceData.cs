using UnityEngine;

/// <summary>
/// The race on "WaypointMaster": its cars, the player's first, and the kind of race.
/// </summary>
public class RaceData : MonoBehaviour
{
    public enum RaceType
    {
        Race,
        TimeTrial
    }
    public MCar[] players;
    public RaceType raceType;

    void Awake()
    {
        Globals.numberOfPlayers = players.Length;
    }
}
