/*
 * Toggles a connection's two visual sets, showing enableVisual objects and hiding disableVisual
 * ones when enabled, and the reverse otherwise.
 */
using UnityEngine;

public class CurseLinkUI : MonoBehaviour
{
    public GameObject[] enableVisual;
    public GameObject[] disableVisual;

    public void ChangeVisualType(bool enable)
    {
        for (int i = 0; i < enableVisual.Length; i++)
        {
            enableVisual[i].SetActive(enable);
        }

        for (int i = 0; i < disableVisual.Length; i++)
        {
            disableVisual[i].SetActive(!enable);
        }
    }
}
