/*
 * Fires the "shoot" animation trigger once an attack has run for its configured releaseAfter time,
 * and can speed up the prepare animation so it ends exactly at that release. OnAtkStart reads the
 * PrepareAttackDurationData and arms the state; OnAtkUpdate then checks each frame until the
 * trigger has fired. The done flag, the scaling flag and the remembered attack are shared between
 * the two calls, so OnAtkStart must run before the updates of each attack.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using MagicLoading.Runtime.Loading;
using UnityEngine;

public class PrepareAttackDurationBehaviour : GenericAttackBehavior
{
    public ControllerAnimation animation;
    
    public void Awake()
    {
        prepareAttackSpeed = Animator.StringToHash("PrepareAttackSpeed");
    }
    

    private bool done = false;
    private bool needScaleAnim = false;
    private Attack currentAtk;
    private int prepareAttackSpeed;

    /// <summary>
    /// Call when the attack starts.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="atk"></param>
    public override void OnAtkStart(AttackSubBehaviorData  data, Attack atk)
    {
        base.OnAtkStart(data, atk);
        // Cleared for every new attack so the trigger can fire again.
        done = false;
        PrepareAttackDurationData attackDurationData = data as PrepareAttackDurationData;
        // A release time of zero fires the trigger at the very start instead of waiting for an
        // update.
        if (attackDurationData && attackDurationData.releaseAfter == 0f)
        {
            animation.SetTriggerAndReset(AnimToHashCode.shoot, 0.1f);
            done = true;
        }

        if (attackDurationData && attackDurationData.scalePrepareAnimDuration)
        {
            needScaleAnim = true;
            currentAtk = atk;
        }
    }

    /// <summary>
    /// Call every frames while the attack is happening.
    /// </summary>
    /// <param name="atkTime"></param>
    /// <param name="duration"></param>
    /// <param name="data"></param>
    public override void OnAtkUpdate(float atkTime, float duration, AttackSubBehaviorData data)
    {
        base.OnAtkUpdate(atkTime, duration, data);

        // Once the trigger has fired, scaling stops too; this also keeps a zero releaseAfter from
        // reaching the division below.
        if (done) return;

        PrepareAttackDurationData attackDurationData = data as PrepareAttackDurationData;
        // The strict > means the trigger fires on the first frame after releaseAfter, e.g. at 0.52
        // s for a 0.5 s release.
        if (attackDurationData && attackDurationData.releaseAfter > 0 && atkTime > attackDurationData.releaseAfter)
        {
            animation.SetTriggerAndReset(AnimToHashCode.shoot, 0.1f);
            done = true;
        }

        if (needScaleAnim)
        {
            var current = animation.Animator.GetCurrentAnimatorStateInfo(currentAtk.CurrentData.visualAnimationLayerIndex);
            // Scaling waits until the attack's visual state is actually playing on its layer,
            // since the clip info would otherwise belong to a different state.
            if (current.IsName(currentAtk.CurrentData.visualAnimationStateName))
            {
                // With no positive override duration the check repeats on later frames.
                if (currentAtk.CurrentData.GetOverrideDuration(controller) > 0)
                {
                    var animClip = animation.Animator.GetCurrentAnimatorClipInfo(currentAtk.CurrentData.visualAnimationLayerIndex);
                    if (animClip.Length>0)
                    {
                        // A 1.2 s clip with releaseAfter 0.4 gives a speed multiplier of 3, so the
                        // clip ends at release.
                        float mult = animClip[0].clip.length / attackDurationData.releaseAfter;
                        animation.SetFloat(prepareAttackSpeed, mult);
                    }
                    // Cleared even when no clip is found, so the multiplier is set at most once
                    // per attack.
                    needScaleAnim = false;
                }
            }


        }
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        if(animation == null)
        {
            // Falls back to the first ControllerAnimation under the controller when none was
            // assigned.
            animation = controller.GetComponentInChildren<ControllerAnimation>();
        }
    }
}
