/*
 * Keeps a two-point LineRenderer stretched between two transforms, each with an offset and
 * optionally a forced z, and can fade it in and out through a material float as the end target
 * appears or disappears. Update rewrites both points every frame, then calls FadeUpdate, a small
 * state machine over AdaptLineState that calls StartFade on each transition. StartFade runs one
 * fade coroutine at a time and switches to visible when a fade-in finishes. After a fade-out it
 * releases the whole root object to the pool, but only if FadeUpdate had seen the visible state
 * since the last OnEnable.
 */
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

[ExecuteInEditMode]
public class AdaptLineRenderer : MonoBehaviour
{
    /// <summary>
    /// States of the fade machine; with fading enabled, the first FadeUpdate moves init to fadein
    /// or fadeout.
    /// </summary>
    public enum AdaptLineState
    {
        init,
        visible,
        fadein,
        fadeout,
    }

    /// <summary>
    /// Name of the material float driven by the fades; it is turned into an ID in Awake, so
    /// changing it afterwards has no effect.
    /// </summary>
    public string shaderParamFade = "_Dissolver";

    public LineRenderer lineRenderer;
    public Transform start;
    public Vector3 startOffset;
    public Transform end;
    public Vector3 endOffset;
    public bool fadeOnEnableDisableEnd;
    public bool setZToValue;
    public float zValue;

    /// <summary>
    /// Set once FadeUpdate runs in the visible state; it decides whether a fade-out ends by
    /// returning the root object to the pool.
    /// </summary>
    private bool hasBeenVisible;
    private AdaptLineState currentState = AdaptLineState.init;
    /// <summary>
    /// Handle of the running fade, kept so StartFade can stop it before starting the next one and
    /// two fades never drive the property together.
    /// </summary>
    private Coroutine fadeRun;
    private int shaderId;
    private void Awake()
    {
        shaderId = Shader.PropertyToID(shaderParamFade);
    }
    void OnEnable()
    {
        if (lineRenderer == null)
            lineRenderer = GetComponent<LineRenderer>();

        if (start == null)
            start = transform;

        // Each enable restarts the machine, so a pooled object fades in again and must reach
        // visible anew before a fade-out can release it.
        currentState = AdaptLineState.init;
        hasBeenVisible = false;
    }

    private void Update()
    {
        // Update stops here while end is unset, so once FadeUpdate clears end, the line's points
        // and its fade state stay frozen until end is assigned again.
        if (!lineRenderer || !start || !end)
            return;

        Vector3 startPos = start.position + startOffset;
        if (setZToValue)
            startPos.z = zValue;

        Vector3 endPos = end.position + endOffset;
        if (setZToValue)
            endPos.z = zValue;

        // In local-space mode the world points are converted into the renderer's own space, so
        // both modes show the same line.
        if (lineRenderer.useWorldSpace)
        {
            lineRenderer.SetPosition(0, startPos);
            lineRenderer.SetPosition(1, endPos);
        }
        else
        {
            lineRenderer.SetPosition(0, lineRenderer.transform.InverseTransformPoint(startPos));
            lineRenderer.SetPosition(1, lineRenderer.transform.InverseTransformPoint(endPos));
        }

        FadeUpdate();
    }

    public void FadeUpdate()
    {
        // With this off, the state stays at init and nothing fades unless StartFade is called
        // directly.
        if (fadeOnEnableDisableEnd)
        {
            switch (currentState)
            {
                case AdaptLineState.init:

                    if (end && end.gameObject.activeInHierarchy)
                    {
                        StartFade(AdaptLineState.fadein);
                    }
                    else
                    {
                        end = null;
                        StartFade(AdaptLineState.fadeout);
                    }
                    break;

                case AdaptLineState.visible:

                    hasBeenVisible = true;

                    // A target that is destroyed or deactivated counts as gone: end is cleared and
                    // the line fades out.
                    if (!end || !end.gameObject.activeInHierarchy)
                    {
                        end = null;
                        StartFade(AdaptLineState.fadeout);
                    }
                    break;
                                
                case AdaptLineState.fadein:

                    if (!end || !end.gameObject.activeInHierarchy)
                    {
                        end = null;
                        StartFade(AdaptLineState.fadeout);
                    }

                    break;
                
                case AdaptLineState.fadeout:

                    // A target that comes back during a fade-out interrupts it with a fade-in.
                    if(end && end.gameObject.activeInHierarchy)
                        StartFade(AdaptLineState.fadein);
                    break;
            }
        }
    }

    public void StartFade(AdaptLineState newType)
    {
        if (fadeRun != null)
            StopCoroutine(fadeRun);
            
        // The state changes at once; the later switch to visible, or the release, happens only
        // through the callbacks queued behind the fade coroutine.
        currentState = newType;

        switch (newType)
        {
            case AdaptLineState.fadein:
                // Uses lineRenderer.material, which in Unity gives this renderer its own material
                // instance, so the fade does not touch other renderers sharing the asset.
                fadeRun = StartCoroutine(MagicAnimation.FadeMatParam(lineRenderer.material, lineRenderer.material.GetFloat(shaderId), 0, 1, shaderId));
                MagicUtility.RunAfterCoroutine(this, () =>
                {
                    currentState = AdaptLineState.visible;
                }, fadeRun);
                break;
            case AdaptLineState.fadeout:
                fadeRun = StartCoroutine(MagicAnimation.FadeMatParam(lineRenderer.material, lineRenderer.material.GetFloat(shaderId), 1, 3, shaderId));
                // A line that fades out before ever being visible stays in the scene instead of
                // being released.
                if (hasBeenVisible)
                {
                    MagicUtility.RunAfterCoroutine(this, () =>
                    {
                        PoolManager.Release(transform.root.gameObject, false);
                    }, fadeRun);
                }
                break;
        }
    }
}
