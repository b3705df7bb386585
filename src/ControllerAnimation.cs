using System;
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// The visual side of a controller: it hands the game's animation calls to its Animator and shows
/// one of its renderer objects (the current one) while renderers are not locked.
/// </summary>
public class ControllerAnimation : MagicBehavior, IOnAwake
{
    public Animator animator;
    public List<GameObject> rendererObjects = new List<GameObject>();
    public int currentRendererIndex;

    /// <summary>Raised with true when the controller shows again, false when it hides.</summary>
    public Action<bool> OnVisibilityChanged;

    /// <summary>While false, RefreshRenderer shows nothing (DisableRenderersAndLock).</summary>
    protected bool canEnableRenderers = true;

    public Animator Animator => animator;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>(true);
        }
    }

    public virtual void OnAwake()
    {
    }

    public GameObject GetCurrentRendererObject()
    {
        if (currentRendererIndex >= 0 && currentRendererIndex < rendererObjects.Count && rendererObjects[currentRendererIndex] != null)
        {
            return rendererObjects[currentRendererIndex];
        }
        return animator != null ? animator.gameObject : gameObject;
    }

    public Animator GetCustomAnimatorClassic()
    {
        return animator;
    }

    /// <summary>The position of the child named boneName, in the local space of this behaviour's object.</summary>
    public Vector2 GetBonePosition(string boneName)
    {
        Transform bone = FindChild(GetCurrentRendererObject().transform, boneName);
        return bone != null ? (Vector2)transform.InverseTransformPoint(bone.position) : Vector2.zero;
    }

    private static Transform FindChild(Transform parent, string childName)
    {
        if (parent.name == childName)
        {
            return parent;
        }
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform found = FindChild(parent.GetChild(i), childName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>Shows the current renderer object and hides the others, unless renderers are locked.</summary>
    public virtual void RefreshRenderer()
    {
        DisableAllRenderers(true);
        if (canEnableRenderers)
        {
            GetCurrentRendererObject().SetActive(true);
        }
    }

    protected virtual void DisableAllRenderers(bool exceptCurrent = false)
    {
        GameObject current = GetCurrentRendererObject();
        foreach (GameObject rendererObject in rendererObjects)
        {
            if (rendererObject != null && (!exceptCurrent || rendererObject != current))
            {
                rendererObject.SetActive(false);
            }
        }
        if (!exceptCurrent)
        {
            current.SetActive(false);
        }
    }

    public void DisableRenderers()
    {
        DisableAllRenderers();
    }

    public void DisableRenderersAndLock()
    {
        canEnableRenderers = false;
        DisableAllRenderers();
    }

    public void EnableRendererAndUnlock()
    {
        canEnableRenderers = true;
        RefreshRenderer();
    }

    public void PlayAnim(string stateName, int layer = -1)
    {
        if (animator != null)
        {
            animator.Play(stateName, layer);
        }
    }

    public void PlayAnim(int stateHash, int layer = -1)
    {
        if (animator != null)
        {
            animator.Play(stateHash, layer);
        }
    }

    public void SetFloat(int id, float value)
    {
        if (animator != null)
        {
            animator.SetFloat(id, value);
        }
    }

    public void SetFloat(string paramName, float value)
    {
        SetFloat(Animator.StringToHash(paramName), value);
    }

    public void SetBool(int id, bool value)
    {
        if (animator != null)
        {
            animator.SetBool(id, value);
        }
    }

    public void SetBool(string paramName, bool value)
    {
        SetBool(Animator.StringToHash(paramName), value);
    }

    public void SetTrigger(int id)
    {
        if (animator != null)
        {
            animator.SetTrigger(id);
        }
    }

    public void SetTrigger(string paramName)
    {
        SetTrigger(Animator.StringToHash(paramName));
    }

    public void ResetTrigger(int id)
    {
        if (animator != null)
        {
            animator.ResetTrigger(id);
        }
    }

    public void ResetTrigger(string paramName)
    {
        ResetTrigger(Animator.StringToHash(paramName));
    }

    /// <summary>Sets the trigger and resets it after resetAfter seconds, so a trigger the animator did not use does not fire later.</summary>
    public void SetTriggerAndReset(int id, float resetAfter)
    {
        SetTrigger(id);
        MagicUtility.RunAfter(() => ResetTrigger(id), resetAfter);
    }

    public void SetTriggerAndReset(string paramName, float resetAfter)
    {
        SetTriggerAndReset(Animator.StringToHash(paramName), resetAfter);
    }
}
