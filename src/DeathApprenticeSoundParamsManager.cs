/*
 * Subclass of GameplaySoundParamsManager that adds no members.
 */
using Magic;

public class DeathApprenticeSoundParamsManager : GameplaySoundParamsManager
{
}
