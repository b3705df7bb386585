/*
 * Marker for one sub-level in the elevator's progress strip; InitVisual switches its current, boss
 * and cleared overlays on or off, one flag each.
 */
using UnityEngine;

public class ElevatorChunkLevelUI : MonoBehaviour
{
    public GameObject currentChunkVisual;
    public GameObject normalVisual;
    public GameObject bossVisual;
    public GameObject chunkClearVisual;

    public void InitVisual(bool isCurrent, bool isBoss, bool isClear)
    {
        currentChunkVisual.SetActive(isCurrent);
        bossVisual.SetActive(isBoss);
        chunkClearVisual.SetActive(isClear);
    }
}
