using UnityEngine;

public static class MagicBehaviorExtensions
{
    /// <summary>
    /// The behaviour of type T on the controller that the given behaviour belongs to (or on the
    /// behaviour's own object when it has no controller); null when there is none.
    /// </summary>
    public static T GetSpecificMagicBehavior<T>(this MonoBehaviour behaviour) where T : Component
    {
        if (behaviour == null)
            return null;
        MagicCustomController controller = behaviour as MagicCustomController;
        if (controller == null && behaviour is MagicBehavior magicBehavior)
            controller = magicBehavior.controller;
        if (controller == null)
            controller = behaviour.GetComponentInParent<MagicCustomController>();
        return controller != null ? controller.GetComponentInChildren<T>() : behaviour.GetComponentInChildren<T>();
    }
}
