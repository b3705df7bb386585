/*
 * Pins the object's world position, axis by axis, to values captured on enable.
 */
using UnityEngine;

public class FixWorldPositionBehaviour : MonoBehaviour
{
    public bool fixXPosition;
    public float xPos;
    public bool fixYPosition;
    public float yPos;
    public bool fixZPosition;
    public float zPos;

    private Vector3 fixPosition;

    private void OnEnable()
    {
        this.fixPosition = new Vector3(
            this.fixXPosition ? this.xPos : this.transform.position.x,
            this.fixYPosition ? this.yPos : this.transform.position.y,
            this.fixZPosition ? this.zPos : this.transform.position.z);
        this.transform.position = this.fixPosition;
    }

    private void Update()
    {
        // Reapplied every frame, so any movement, such as from a parent, is undone; e.g. fixing Y
        // at 2 turns (5,7,1) into (5,2,1) for good.
        this.transform.position = this.fixPosition;
    }
}
