/*
 * Shows one level pip as its locked or unlocked object, never both.
 */
using UnityEngine;

public class WeaponLevelUI : MonoBehaviour
{
    public GameObject lockedObj;
    public GameObject unlockedObj;

    public void Display(bool unlocked)
    {
        lockedObj.SetActive(!unlocked);
        unlockedObj.SetActive(unlocked);
    }
}
