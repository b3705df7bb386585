/*
 * Plays a colour gradient on the renderer's material over duration seconds, then deactivates its
 * object; each enable restarts it.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class LightEmitterFx : MonoBehaviour
{
    public float duration = 1;
    public Gradient colorAnimation;
    public Renderer renderer;
    float localNormalizedTime;
    float invDuration;

    public void Reset()
    {
        renderer = GetComponent<Renderer>();
    }

    public void OnEnable()
    {
        localNormalizedTime = 0;
        invDuration = 1 / duration;
    }

    public void Update()
    {
        // With duration 2, time advances by half of deltaTime and reaches 1 after two seconds.
        localNormalizedTime += Time.deltaTime * invDuration;
        renderer.material.color = colorAnimation.Evaluate(localNormalizedTime);

        if (localNormalizedTime >= 1) gameObject.SetActive(false);
    }
}
