/*
 * Compares the status manager's AllEffects with the shown dictionary on each OnUpdate. Effects no
 * longer running are hidden, and newly running ones with useStatuFeedback get a HUD icon and an
 * effect instance. Every shown icon's fill is then refreshed. The dictionary owns the spawned
 * effect objects and destroys them on hide; DisplayVFXFeedbacks turns them on or off and remembers
 * the choice for effects spawned later.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the controller's running statuses that use a feedback: their icon on the HUD row of
/// UIManager, filled by the time left, and their effect on the controller.
/// </summary>
public class StatusFeedbackHandler : MagicBehavior, IOnUpdate
{
    public StatusBehavior statusBehavior;

    public EffectFeedbackUIManager UIManager { get; set; }

    /// <summary>
    /// The value is null when the settings have no vfxPrefab; the key still marks the effect as
    /// shown, so Show runs once per effect.
    /// </summary>
    private readonly Dictionary<GenericStatusBehavior, GameObject> shown = new Dictionary<GenericStatusBehavior, GameObject>();
    private bool displayVFX = true;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (statusBehavior == null && controller != null)
            statusBehavior = controller.GetComponentInChildren<StatusBehavior>();
    }

    public void OnUpdate()
    {
        // Without a StatusBehavior the list is empty, so everything shown is hidden.
        List<GenericStatusBehavior> running = statusBehavior ? statusBehavior.AllEffects : new List<GenericStatusBehavior>();
        // Iterates over a copy of the keys because Hide removes entries from the dictionary.
        foreach (GenericStatusBehavior effect in new List<GenericStatusBehavior>(shown.Keys))
        {
            if (!running.Contains(effect))
                Hide(effect);
        }
        foreach (GenericStatusBehavior effect in running)
        {
            if (effect.MyStatuData == null || !effect.MyStatuData.useStatuFeedback)
                continue;
            StatusFeedbackDataList.StatuFeedbackSettings settings = SingletonSerializedScriptableObject<StatusFeedbackDataList>.Instance.GetFeedbackSettings(effect.MyStatuData.statuFeedback);
            if (!shown.ContainsKey(effect))
                Show(effect, settings);
            if (UIManager && settings.useIcon)
            {
                float duration = effect.Duration;
                // The fill is the fraction of time left: Duration 10 and Timer 4 give 0.6, and a
                // non-positive duration shows a full icon.
                UIManager.SetFeedbackFill(effect, duration > 0 ? 1f - effect.Timer / duration : 1f);
            }
        }
    }

    private void Show(GenericStatusBehavior effect, StatusFeedbackDataList.StatuFeedbackSettings settings)
    {
        if (UIManager && settings.useIcon)
            UIManager.AddFeedback(effect, settings.iconSettings.icon);
        GameObject vfx = null;
        if (settings.vfxPrefab)
        {
            // Parented to the controller, so the effect follows it.
            vfx = Instantiate(settings.vfxPrefab, controller.transform);
            vfx.SetActive(displayVFX);
        }
        shown[effect] = vfx;
    }

    private void Hide(GenericStatusBehavior effect)
    {
        if (UIManager)
            UIManager.RemoveFeedback(effect);
        // Unity's bool test skips both a null entry and an effect destroyed elsewhere.
        if (shown[effect])
            Destroy(shown[effect]);
        shown.Remove(effect);
    }

    /// <summary>
    /// Hides or shows the effects worn by the controller; the HUD icons stay.
    /// </summary>
    public void DisplayVFXFeedbacks(bool display)
    {
        displayVFX = display;
        foreach (GameObject vfx in shown.Values)
        {
            if (vfx)
                vfx.SetActive(display);
        }
    }
}
