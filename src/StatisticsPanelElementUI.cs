/*
 * Holds one slot of the statistics panel: an icon, a holder, level and rarity markers and timer
 * texts filled by StatisticsPanelUI, plus curse-icon loading tinted by branch.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Magic.Managers;
using SD2;
using UnityEngine.AddressableAssets;

public class StatisticsPanelElementUI : MonoBehaviour
{
    public enum Type {Curse, Weapon, Chunk}

    public Type elementType;
    public Image icon;
    public int branch;
    public GameObject holder;
    public GameObject[] levels;
    public GameObject[] rarity;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI timerMilliText;

    public void SetCurseIcon(AssetReferenceSprite sprite)
    {
        SingletonMagic<MagicLibCoroutineHandler>.singleton.StartCoroutine(CursesList.LoadCurseIcon(icon, sprite));
        // A branch of -1 keeps the icon white; any other value is used as an index into the curse
        // manager's branchColor array.
        icon.color = branch == -1 ? Color.white : SingletonMagic<CursesManager>.singleton.generationSettings.branchColor[branch];
    }
}
