using UnityEngine;

/// <summary>
/// The base of the game's behaviours. It finds its controller and links its dependencies when it
/// wakes, then hands the engine's messages on to the IOn* interfaces that the behaviour has.
/// A subclass that declares one of these messages itself takes it over, as in the engine.
/// </summary>
public abstract class MagicBehavior : MonoBehaviour
{
    public MagicCustomController controller;

    protected virtual void LinkAllDependencies()
    {
    }

    protected void Awake()
    {
        if (controller == null)
            controller = GetComponentInParent<MagicCustomController>();
        LinkAllDependencies();
        if (this is IOnAwake onAwake)
            onAwake.OnAwake();
    }

    protected void Start()
    {
        if (this is IOnStart onStart)
            onStart.OnStart();
    }

    protected void OnEnable()
    {
        if (this is IOnEnable onEnable)
            onEnable.OnEnableBehavior();
    }

    protected void OnDisable()
    {
        if (this is IOnDisable onDisable)
            onDisable.OnDisableBehavior();
    }

    protected void Update()
    {
        if (this is IOnUpdate onUpdate)
            onUpdate.OnUpdate();
    }

    protected void FixedUpdate()
    {
        if (this is IOnFixedUpdate onFixedUpdate)
            onFixedUpdate.OnFixedUpdate();
    }

    protected void OnDestroy()
    {
        if (this is IOnDestroy onDestroy)
            onDestroy.OnDestroyBehavior();
    }
}
