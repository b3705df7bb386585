/// <summary>
/// Phase durations in seconds, state on enable, and one-way mode flag.
/// </summary>
public class TimedPlatformData : GameData {
    public float timeStaysActive;
    public float timeStaysDeactivated;
    public bool startingState;
    public bool isOneWay;

}
