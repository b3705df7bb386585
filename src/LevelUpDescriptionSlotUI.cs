/*
 * Shows the localized translation of an I2 term in its text.
 */
using I2.Loc;
using UnityEngine;

public class LevelUpDescriptionSlotUI : MonoBehaviour
{
    public TMPro.TextMeshProUGUI text;

    public void Init(string i2Term)
    {
        text.text = LocalizationManager.GetTermTranslation(i2Term);
    }
}
