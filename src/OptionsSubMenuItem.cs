/*
 * Acts as a tab button in the options menu: SelectMe asks mainUI to switch to this tab, and Select
 * and Unselect show or hide every object listed in selectedObject.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class OptionsSubMenuItem : MonoBehaviour
{
    public OptionsMenuUI mainUI;
    public GameObject[] selectedObject;
    public void SelectMe()
    {
        mainUI.ChangeTabTo(this);
    }
    internal void Select()
    {
        for (int i = 0; i < selectedObject.Length; i++)
        {
            selectedObject[i].gameObject.SetActive(true);
        }
    }

    internal void Unselect()
    {
        for (int i = 0; i < selectedObject.Length; i++)
        {
            selectedObject[i].gameObject.SetActive(false);
        }
    }
}
