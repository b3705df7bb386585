using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// A floating text that lives animDuration seconds from when it is taken from the pool, then goes
/// back to it. timer counts down from animDuration.
/// </summary>
public class FeedbackTextBehaviour : MonoBehaviour, IPooled
{
    public float animDuration = 1f;

    protected bool init;
    protected float timer;

    public virtual void Awake()
    {
    }

    public virtual void Update()
    {
        if (!init)
            return;
        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            timer = 0f;
            init = false;
            PoolManager.Release(gameObject);
        }
    }

    protected virtual void Init()
    {
        timer = animDuration;
        init = true;
    }

    public void OnInstantiate()
    {
        Init();
    }

    public void OnRelease()
    {
        init = false;
    }
}
