/*
 * Encyclopedia tab header whose highlight is an object switched on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EncyclopediaTabUI : MonoBehaviour
{
    public GameObject selectGO;
    public TextMeshProUGUI counterText;


    public void SetSelected(bool selected)
    {
        selectGO.SetActive(selected);
    }
}
