/*
 * Shows one save slot as either its empty or its filled panel, depending on whether save data was
 * passed to FillInfo, and writes the last save time, total play time, run count and last level
 * name into the filled panel. ChangeNavigationState removes the button's navigation and later puts
 * it back, so the slot can be taken out of controller navigation for a while.
 */
using I2.Loc;
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// A specific save slot UI, can be empty or with information
/// </summary>
public class SaveSlotUI : MonoBehaviour
{
    public Button button;

    public GameObject emptySlot;
    public GameObject filledSlot;
    

    public Localize lastLocationText;
    public TextMeshProUGUI lastPlayedText;
    public TextMeshProUGUI playTimeText;
    public TextMeshProUGUI runCountText;

    public GameObject deleteSaveVisual;

    private Navigation oldNavigation;
    public bool IsEmpty { get; set; }

    /// <summary>
    /// Fill the slot display with the given save data
    /// </summary>
    /// <param name="slotData">Null if the file for this slot doesn't exist</param>
    public void FillInfo(DA_GameplayDatasSave slotData)
    {
        if (slotData == null)
        {
            IsEmpty = true;
        }
        else
        {
            IsEmpty = false;
            lastPlayedText.SetText(slotData.lastSave.ToString("f", CultureInfo.CurrentCulture));
            TimeSpan ts = TimeSpan.FromSeconds(slotData.persistantData.playTime);
            // Hours are not capped at 24: 3725 seconds gives "01h02", and 90000 seconds gives
            // "25h00".
            playTimeText.SetText(((int)ts.TotalHours).ToString("D2") + "h" + ts.Minutes.ToString("D2"));
            runCountText.SetText(slotData.persistantData.runCount.ToString());
            lastLocationText.Term = DALevelManager.Instance.data.GetLevelLocalizeName(slotData.datas[0].currentLevel);
        }
    
        // All three visuals follow IsEmpty, so a slot that is refilled as empty after a deletion
        // switches panels and hides its delete hint.
        emptySlot.SetActive(IsEmpty);
        filledSlot.SetActive(!IsEmpty);
        deleteSaveVisual.SetActive(!IsEmpty);
    }

    public void ChangeNavigationState(bool enable)
    {
        if (enable)
        {
            button.navigation = oldNavigation;
        }
        else
        {
            // Disable and enable calls must alternate: two disables in a row would store the None
            // mode as the navigation to restore.
            oldNavigation = button.navigation;
            Navigation navigation = new Navigation() { mode = Navigation.Mode.None };
            button.navigation = navigation;
        }
    }
}
