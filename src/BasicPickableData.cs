/*
 * Pickable settings that add localized title and description terms, an image and whether a UI is
 * shown.
 */
using UnityEngine;
using Magic.Helpers;

public class BasicPickableData : PickableObjectData
{
    [I2Term]
    public string titleTextLoc;
    [I2Term]
    public string descriptionTextLoc;
    public Sprite imageSprite;
    public bool hasUI = true;
}
