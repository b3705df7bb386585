/// <summary>An object that its InputListener serves: whatever it triggers runs on the listener's toRunOnPress.</summary>
public class InputListenerTrigger : MagicBehavior
{
    public InputListener inputListerner;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (inputListerner == null)
        {
            inputListerner = GetComponentInChildren<InputListener>(true);
        }
        if (inputListerner == null && controller != null)
        {
            inputListerner = controller.GetComponentInChildren<InputListener>(true);
        }
    }
}
