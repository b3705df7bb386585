/*
 * Holds serialized settings shared by pickable objects: how a pickup is triggered, timing values,
 * motion toward the player, and action lists run during attraction and on pickup. It is abstract,
 * so each kind of pickable supplies a concrete subclass. The serialized guid is exposed through
 * GetGuid for the IDatabaseSaved interface.
 */
using UnityEngine;
using System.Collections.Generic;
using Magic.Helpers;
public abstract class PickableObjectData : GameData, IDatabaseSaved
{
    public enum EPickUpType
    {
        INTERACTABLE,
        TRIGGER,
        ATTRACTED,
    }

    public EPickUpType pickUpType;
    public float beforeAttractionTimer;
    public float minimumTimeBeforeCanBeTaken;
    public float delayDespawn;
    public bool waitGroundedToMove = true;

    #region Attraction
    public float baseAttractSpeed = 5f;
    public float maxAttractSpeed = 50f;

    [Tooltip("After this value, speed will be set to max")]
    public float maxFlyingTime = 2f;
    [Tooltip("After this value, object will be collected automatically")]
    public float maxAttractionTime = 5f;

    public float distanceToTake = 0.3f;
    /// <summary>
    /// The default curve maps 0 to 0 and 1 to 1 in a straight line.
    /// </summary>
    public AnimationCurve accelerationSpeed = AnimationCurve.Linear(0f,0f,1f,1f);
    /// <summary>
    /// The default offset aims 1.5 units above the player's position.
    /// </summary>
    public Vector3 playerTargetOffset = new Vector3(0f, 1.5f, 0f);
    public List<GameAction> duringAttractionsActions = new List<GameAction>();
    #endregion

    public List<GameAction> onPickActions = new List<GameAction>();

    [SerializeField] private string guid;
    public string GetGuid()
    {
        return guid;
    }
}
