/*
 * Toggles a camera influence on ClassicPlayerCamera each time an activable event arrives, with an
 * optional delay for activating or deactivating. While active, it pulls the camera back along
 * local Z when the screen is narrower than 16:9, and recomputes this whenever Camera.main's aspect
 * changes. Deactivation removes the influence and resets the offset; pool instantiation clears the
 * active flag.
 */
using System.Collections;
using System.Collections.Generic;
using Magic;
using Magic.Characters;
using Magic.GPE;
using Magic.GPE.Link;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Rewired;
using UnityEngine;

public class BossInfluenceCamOnTrigger : GPETrigger, ILinkedObject, IPooled
{
    bool activated;
    public InfluenceTarget influence;
    public float delayOnActivate = 0;
    public float delayOnDeactivate = 0;
    /// <summary>
    /// Aspect ratio used for the last zoom, compared every frame in Update.
    /// </summary>
    public float lastAspectRatio;

    /// <summary>
    /// The toggle direction is read from activated when the event arrives. activated changes only
    /// when the delayed call runs, so events that arrive during a delay still see the old value.
    /// </summary>
    public void ReceiveEvent(MagicEvent magicEvent)
    {
        if (magicEvent == null)
            return;
        if (magicEvent.eventName == MagicEventName.activableEvent)
        {
            if (activated == false)
            {
                if (delayOnActivate == 0)
                {
                    Activate();
                    return;
                }
                MagicUtility.RunAfter(() => { Activate(); }, delayOnActivate, true);
            }
            else 
            {
                if (delayOnDeactivate == 0)
                {
                    Deactivate();
                    return;
                }
                MagicUtility.RunAfter(() => { Deactivate(); }, delayOnDeactivate, true);
            }           
        }
    }

    private void Activate()
    {
        SerializedSingletonMagic<ClassicPlayerCamera>.singleton.AddInfluence(influence);
        activated = true;
        ComputeAspectRatioZoom();
    }

    private void Deactivate()
    {
        SerializedSingletonMagic<ClassicPlayerCamera>.singleton.RemoveInfluence(influence);
        ReinitZoom();
        activated = false;
    }

    /// <summary>
    /// 1.7777778 is 16/9 and 0.44444442 is 16/9 minus 4/3. At 4:3 the ratio is 1 and the pull-back
    /// is 5.5. At 1.5 it is 0.625, giving 3.4375. Screens wider than 16:9 get 0, and Lerp clamps
    /// anything narrower than 4:3 to 5.5.
    /// </summary>
    void ComputeAspectRatioZoom()
    {
        lastAspectRatio = Camera.main.aspect;

        float addForZoom = 0;

        float aspectDiff = 1.7777778f - lastAspectRatio;

        if (aspectDiff > 0)
        {
            addForZoom = Mathf.Lerp(0, 5.5f, aspectDiff / 0.44444442f);
        }


        SerializedSingletonMagic<ClassicPlayerCamera>.singleton.SetCineLocalPosition(new Vector3(0, 0, -addForZoom));
    }

    void ReinitZoom()
    {
        SerializedSingletonMagic<ClassicPlayerCamera>.singleton.SetCineLocalPosition(new Vector3(0, 0, 0));
    }
    /// <summary>
    /// Nothing happens while inactive; when active, the zoom is recomputed only after the aspect
    /// changes.
    /// </summary>
    public void Update()
    {
        if(activated == false)
        {
            return;
        }

        if(lastAspectRatio != Camera.main.aspect)
        {
            ComputeAspectRatioZoom();
        }
    }

    public MagicEvent SendEvent()
    {
        return null;
    }

    public IEnumerator OnPrePool()
    {
        yield return MagicSlicer.ReturnInstant;
    }

    public void OnInstantiate()
    {
        activated = false;
    }

    public void OnRelease()
    {
    }

    public void Connect(ILinkedObject connectedObject)
    {
    }

    public void UseEvent()
    {
    }
}
