/*
 * On each hit, spawns pooled damage text at the receiver's position plus offset and writes the
 * attack collider's CurrentDamage with format.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the damage of a hit as a floating text above the receiver.
/// </summary>
public class OnHitDisplayDamageAction : OnHitAction
{
    public MagicAsset damageTextPrefab;
    public Vector3 offset = Vector3.up;
    public string format = "0";

    public override void Action(DamageReceiver receiver, FightCollider atkCol)
    {
        if (receiver == null || atkCol == null || !CanDisplayDamage())
        {
            return;
        }
        GameObject text = PoolManager.InstantiateAtPos(damageTextPrefab, receiver.transform.position + offset, Quaternion.identity).Item1;
        // Searches inactive children as well; if no spawn or label is found, nothing more is done.
        TMP_Text label = text != null ? text.GetComponentInChildren<TMP_Text>(true) : null;
        if (label != null)
        {
            // The default "0" format rounds to a whole number, for example 12.6 shows as "13".
            label.text = atkCol.CurrentDamage.ToString(format);
        }
    }

    /// <summary>
    /// Hook for subclasses: returning false skips spawning the text.
    /// </summary>
    protected virtual bool CanDisplayDamage()
    {
        return true;
    }
}
