/*
 * Switches the first player's controller maps between menu and in-game input.
 */
using Rewired;
using Rewired.ControllerExtensions;               

public class DAPauseManager : PauseManager
{
	public static bool menuInputActivated;

	/// <summary>
	/// Null when the registered pause manager is not a DAPauseManager.
	/// </summary>
	public new static DAPauseManager singleton => SingletonNoEdit<PauseManager>.singleton as DAPauseManager;

	protected override void Pause()
	{
		base.Pause();

	}

	protected override void Resume()
	{
		base.Resume();

	}
	
	public override void EnableMenuInputRule(bool enable)
	{
		try
		{
            // Set before the lookups, so the flag changes even if the rule sets below are missing
            // and the exception is swallowed.
            menuInputActivated = enable;
			ReInput.players.Players[0].controllers.maps.mapEnabler.ruleSets.Find(ruleset => ruleset.tag == "MenuRule").enabled = enable;
            ReInput.players.Players[0].controllers.maps.mapEnabler.ruleSets.Find(ruleset => ruleset.tag == "IngameRule").enabled = !enable;
            ReInput.players.Players[0].controllers.maps.mapEnabler.Apply();

        }
		catch { }
	}


}
