using System;
using UnityEngine;

/// <summary>
/// The facing of a character: the sign of its root's x scale. MeshDirectionChoose turns it toward
/// the movement; a turn takes the data's uturnDuration unless it is direct, and during NoCanFlipTime
/// after an action the character keeps its facing.
/// </summary>
public class UturnHandler : MagicBehavior, IOnUpdate
{
    [Serializable] public class Couple : FlagDataCouple<UturnHandlerData> { }
    [Serializable] public class CustomFlagToData : FlagToDataList<UturnHandlerData, Couple> { }
    public CustomFlagToData allData = new CustomFlagToData();

    public ControllerAnimation animationContr;
    public WallCheckController wallCheckController;

    public bool CanFlipCharacter { get; set; } = true;
    public bool CanPerformUturn { get; set; } = true;
    /// <summary>While true, a turn is done at once instead of over uturnDuration.</summary>
    public bool DoDirectFlip { get; set; }
    /// <summary>Seconds left during which the animation events do not flip the character.</summary>
    public float NoCanFlipTime { get; set; }

    private float uturnTimeLeft;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (allData.DefaultData == null)
        {
            allData.SetDefaultData(ScriptableObject.CreateInstance<UturnHandlerData>());
        }
        if (animationContr == null)
        {
            animationContr = controller.GetComponentInChildren<ControllerAnimation>();
        }
        if (wallCheckController == null)
        {
            wallCheckController = controller.GetComponentInChildren<WallCheckController>();
        }
    }

    public void OnUpdate()
    {
        if (NoCanFlipTime > 0f)
        {
            NoCanFlipTime -= Time.deltaTime;
        }
        if (uturnTimeLeft > 0f)
        {
            uturnTimeLeft -= Time.deltaTime;
            if (uturnTimeLeft <= 0f)
            {
                FlipCharacter(true);
            }
        }
    }

    /// <summary>1 when the character faces right, -1 when it faces left.</summary>
    public float GetSpriteDirection()
    {
        return controller.transform.localScale.x < 0f ? -1f : 1f;
    }

    public float GetSpriteDirectionAfterCurrentUturn()
    {
        return IsPerformingUturn() ? -GetSpriteDirection() : GetSpriteDirection();
    }

    public bool IsPerformingUturn()
    {
        return uturnTimeLeft > 0f;
    }

    public void ResetUturn()
    {
        uturnTimeLeft = 0f;
    }

    /// <summary>Turns the character round: at once when instant (or DoDirectFlip), else after the data's uturnDuration.</summary>
    public void FlipCharacter(bool? instant = null)
    {
        bool now = instant ?? (DoDirectFlip || allData.CurrentData.uturnDuration <= 0f);
        if (!now)
        {
            if (!IsPerformingUturn())
            {
                uturnTimeLeft = allData.CurrentData.uturnDuration;
            }
            return;
        }
        uturnTimeLeft = 0f;
        Vector3 scale = controller.transform.localScale;
        scale.x = -scale.x;
        controller.transform.localScale = scale;
    }

    /// <summary>
    /// Turns the character toward the horizontal input when it points the other way, by more than
    /// the data's minHorizontalChangeSide.
    /// </summary>
    public void MeshDirectionChoose(float horizontal, float vertical, float velocityX, bool isJumping, bool instant = false)
    {
        if (!CanFlipCharacter || !CanPerformUturn || IsPerformingUturn() || Mathf.Abs(horizontal) < allData.CurrentData.minHorizontalChangeSide)
        {
            return;
        }
        if (Mathf.Sign(horizontal) != GetSpriteDirection())
        {
            FlipCharacter(instant || isJumping || DoDirectFlip ? true : (bool?)null);
        }
    }
}
