using System;
using I2.Loc;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// What the menus show of a weapon flag: localization terms and its icon.
/// </summary>
[Serializable]
public class FlagInGameDescription
{
    [I2Term]
    public string inGameName = "";
    [I2Term]
    public string inGameDescription = "";
    /// <summary>
    /// Extra description terms: the attack first, then the rest attack.
    /// </summary>
    [I2Term]
    public string[] additionalInGameDescription = new string[0];
    public Sprite inGameIcon;

    public string TranslatedInGameName => LocalizationManager.GetTranslation(inGameName);

    public string TranslatedInGameDescription => LocalizationManager.GetTranslation(inGameDescription);
}
