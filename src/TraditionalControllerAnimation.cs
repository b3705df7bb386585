using UnityEngine;

/// <summary>
/// The animation of a character: its idle type parameter, and the renderer whose visibility follows
/// the renderer objects'.
/// </summary>
public class TraditionalControllerAnimation : ControllerAnimation
{
    private static readonly int idleTypeParam = Animator.StringToHash("idleType");

    public Renderer visibilityRenderer;

    /// <summary>The animator's idle type parameter: one of the IdleType values.</summary>
    public int IdleTypeAnimParam
    {
        get { return animator != null ? animator.GetInteger(idleTypeParam) : IdleType.normal; }
        set
        {
            if (animator != null)
            {
                animator.SetInteger(idleTypeParam, value);
            }
        }
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (visibilityRenderer == null)
        {
            visibilityRenderer = GetCurrentRendererObject().GetComponentInChildren<Renderer>(true);
        }
    }
}
