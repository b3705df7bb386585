/*
 * Shows one list row for one upgrade level: the level label, the translated description, and an
 * icon that appears only when the level is unlocked. Locked rows have their text drawn at half
 * alpha. AddAdditionalDesc appends another description after a blank line. Both methods force an
 * immediate layout pass, so the row's height is correct before the list's scroll position is
 * computed.
 */
using I2.Loc;
using Magic.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PermanentUpgradeUISlot : MonoBehaviour
{
    [I2Term]
    public string lvlTerm;

    public TextMeshProUGUI lvl;
    public TextMeshProUGUI desc;
    public Image unlockedImage;

    public bool IsUnlock { get; private set; }
    public int Level { get; private set; }

    public void Init(string descTerm, int level, bool unlocked)
    {
        IsUnlock = unlocked;
        Level = level;

        // The level term is a format string, and its placeholder receives the level number.
        lvl.text = string.Format(LocalizationManager.GetTermTranslation(lvlTerm), level);
        Color temp = lvl.color;
        temp.a = IsUnlock ? 1f : 0.5f;
        lvl.color = temp;

        desc.text = LocalizationManager.GetTermTranslation(descTerm); ;
        temp = desc.color;
        temp.a = IsUnlock ? 1f : 0.5f;
        desc.color = temp;

        unlockedImage.enabled = IsUnlock;

        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    public void AddAdditionalDesc(string descTerm)
    {
        desc.text += $"\n\n{LocalizationManager.GetTermTranslation(descTerm)}";
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }
}
