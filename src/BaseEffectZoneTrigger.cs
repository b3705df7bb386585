/*
 * Base for zones that apply an effect to controllers touching them; subclasses supply
 * ApplyOnControllerEnter and ApplyOnControllerExit. Collision events from the CollidingEnumerator
 * add controllers. When the current data requires grounded controllers, touching ones wait in
 * groundToCheck until their GroundCheck reports grounded. OnUpdate then moves them between
 * groundToCheck and affectedGround as they land and leave the ground, applying enter or exit each
 * time. OnUpdate also closes the zone after its duration, playing the exit trigger and releasing
 * the pooled controller after exitDuration. Disabling applies exit to every affected controller
 * and clears all three lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Magic.Helpers;

public abstract class BaseEffectZoneTrigger : MagicBehavior, IOnEnable, IOnDisable, IOnUpdate
{
    [Serializable]
    public class EffectCouple : FlagDataCouple<BaseEffectZoneTriggerData> { }

    [Serializable]
    public class EffectCustomFlagToData : FlagToDataList<BaseEffectZoneTriggerData, EffectCouple> { }

    public EffectCustomFlagToData allData = new EffectCustomFlagToData();

    #region Links
    public ControllerAnimation anim;
    public CollidingEnumerator enumerator;
    #endregion

    #region Behavior
    float timer;
    bool doClose = false;
    /// <summary>
    /// Controllers currently under the effect. Each add or remove goes through a helper that also
    /// calls the matching Apply method.
    /// </summary>
    private List<MagicCustomController> affectedController = new List<MagicCustomController>();
    /// <summary>
    /// Ground checks of touching controllers that are grounded and currently affected.
    /// </summary>
    private List<GroundCheck> affectedGround = new List<GroundCheck>();
    /// <summary>
    /// Ground checks of touching controllers that are not yet grounded and so not yet affected.
    /// </summary>
    private List<GroundCheck> groundToCheck = new List<GroundCheck>();

    public virtual void OnEnableBehavior()
    {
        enumerator.StartCollidingEvent += OnControllerEnter;
        enumerator.ExitCollidingEvent += OnControllerExit;        

        // Reset on each enable so a reused zone starts its lifetime and close state fresh.
        timer = 0f;
        doClose = false;
    }

    public virtual void OnDisableBehavior()
    {
        enumerator.StartCollidingEvent -= OnControllerEnter;
        enumerator.ExitCollidingEvent -= OnControllerExit;

        // Exit is applied before the lists are cleared so each controller still inside has the
        // effect removed.
        for (int i = 0; i < affectedController.Count; i++)
        {
            ApplyOnControllerExit(affectedController[i]);
        }
        affectedController.Clear();
        affectedGround.Clear();
        groundToCheck.Clear();
    }    
    #endregion

    #region Close Behavior
    public void CloseEffectZone()
    {
        // Set first so OnUpdate stops counting the lifetime and cannot start a second close.
        doClose = true;
        anim.SetTrigger(Animator.StringToHash(allData.CurrentData.ExitTriggerName));
        MagicUtility.RunAfter(() => 
        {
            // Release waits exitDuration seconds so the exit animation can play first.
            Magic.Packages.MagicLoading.Runtime.Loading.PoolManager.Release(controller.pooled, immediat: true);
        }, allData.CurrentData.exitDuration);
    }
    #endregion

    #region Update
    public void OnUpdate()
    {
        // A duration of -1 keeps the zone until something else closes it. With a duration of 3,
        // the zone closes on the first frame after 3 seconds have passed.
        if (!doClose && allData.CurrentData.duration != -1)
        {
            timer += Time.deltaTime;
            if (timer > allData.CurrentData.duration)
            {
                CloseEffectZone();
            }
        }

        if (allData.CurrentData.groundedController)
        {
            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // entry into slot i.
            for (int i = 0; i < groundToCheck.Count; )
            {
                if (groundToCheck[i].IsGrounded)
                {
                    affectedGround.Add(groundToCheck[i]);
                    AddAffectedController(groundToCheck[i].controller);
                    groundToCheck.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            // Controllers that leave the ground lose the effect and return to waiting, using the
            // same index rule as the loop above.
            for (int i = 0; i < affectedGround.Count;)
            {
                if (!affectedGround[i].IsGrounded)
                {
                    RemoveAffectedController(affectedGround[i].controller);
                    groundToCheck.Add(affectedGround[i]);
                    affectedGround.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }
    #endregion

    #region Effect Track
    protected abstract void ApplyOnControllerEnter(MagicCustomController targetController);
    protected abstract void ApplyOnControllerExit(MagicCustomController targetController);
    private void OnControllerEnter(GameObject obj, Collider2D col)
    {
        MagicCustomController controller = obj.GetComponentInParent<MagicCustomController>();
        if (controller)
        {
            // When grounding is required, a controller without a GroundCheck is ignored. Otherwise
            // any controller gets the effect at once.
            if (allData.CurrentData.groundedController)
            {
                GroundCheck ground = null;
                if (controller.TryGetSpecificBehavior(out ground))
                {
                    if (ground.IsGrounded)
                    {
                        affectedGround.Add(ground);
                        AddAffectedController(controller);
                    }
                    else
                    {
                        groundToCheck.Add(ground);
                    }
                }
            }
            else
            {
                AddAffectedController(controller);
            }

        }

    }

    private void AddAffectedController(MagicCustomController afController)
    {
        affectedController.Add(afController);
        ApplyOnControllerEnter(afController);
    }
    private void RemoveAffectedController(MagicCustomController afController)
    {
        affectedController.Remove(afController);
        ApplyOnControllerExit(afController);
    }

    /// <summary>
    /// Exit is handled only when grounding is required. An affected controller loses the effect,
    /// and a waiting one just stops waiting.
    /// </summary>
    private void OnControllerExit(GameObject obj)
    {
        MagicCustomController controller = obj.GetComponentInParent<MagicCustomController>();
        if (controller)
        {
            GroundCheck ground = null;
            if (allData.CurrentData.groundedController && controller.TryGetSpecificBehavior(out ground))
            {
                if (affectedGround.Contains(ground))
                {
                    RemoveAffectedController(controller);
                    affectedGround.Remove(ground);
                }
                else
                {
                    groundToCheck.Remove(ground);
                }
            }

        }
    }
    #endregion

    #region Dependency Management
    /// <summary>
    /// Fills links left empty in the inspector from the controller's children.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        if (anim == null)
        {
            anim = controller.GetComponentInChildren<ControllerAnimation>();
        }
        if (enumerator == null)
        {
            enumerator = controller.GetComponentInChildren<CollidingEnumerator>();
        }
    }
    #endregion
}
