/*
 * Pickable object whose data and UI come from the basicData and basicUI fields. On enable, if the
 * data asks for UI, it fills that UI with the localized title and description, a sprite, and a
 * value string drawn from the pick actions.
 */
using Magic.Helpers;
using Magic.UI;
using UnityEngine;

public class BasicPickableBehavior : PickableObjectBehavior 
{
    public BasicPickableData basicData;
    public BasicPickableUI basicUI;

    protected override UIModule UIModule => basicUI;

    public override PickableObjectData Data => basicData;

    protected override void OnEnable()
    {
        // Base.
        base.OnEnable();
        
        // Prepare the UI.
        if (basicData.hasUI)
        {
            InitUI();
        }
    }

    private void InitUI()
    {
        // Check if the UI is available.
        if (UIModule == null)
        {
            // Logs and returns so that Init is not called when no UI module is set.
            MagicDebug.DebugLogError($"No UI for {Data.name} on {controller.name}", this);
            return;
        }
        
        // Search value action.
        string value = ExtractValueFromAction();
        
        // Init the UI.
        basicUI.Init(basicData.titleTextLoc, basicData.descriptionTextLoc, value, 
            basicData.imageSprite);
    }

    /// <summary>
    /// Returns the string of the first pick action that implements IGameActionWithValue; any later
    /// ones are ignored. When no action does, null is returned and passed to Init as is.
    /// </summary>
    private string ExtractValueFromAction()
    {
        foreach (var action in Data.onPickActions)
        {
            if (action is IGameActionWithValue actionWithValue)
            {
                return actionWithValue.GetValueAsString();
            }
        }

        return null;
    }
}
