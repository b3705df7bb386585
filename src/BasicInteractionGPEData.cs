/*
 * Settings for the basic interactable: localized prompt terms, optional reward sprite, limited or
 * unlimited use, conditions checked on press and actions run on success.
 */
using Magic.Helpers;
using System.Collections.Generic;
using UnityEngine;

public class BasicInteractionGPEData : SerializedGameData
{
    public enum EBehavior
    {
        UNLIMITED = 0,
        LIMITED = 1
    }

    [I2Term]
    public string uiTitleTerm;
    [I2Term]
    public string uiDescTerm;
    /// <summary>
    /// When false, the prompt gets neither a reward value nor a sprite.
    /// </summary>
    public bool giveSomething;
    public Sprite spriteToGive;

    public EBehavior interactionType = EBehavior.LIMITED;
    public int maxInteractions = 1;

    public bool hasConditions = true;
    public List<CheckElement> interactionConditions = new List<CheckElement>();

    public List<GameAction> onInteractActions = new List<GameAction>();
}
