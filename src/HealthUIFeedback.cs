/*
 * Moves a feedback marker along a chain of points. Its x follows the life bar's Life as a share of
 * 100 between the first and last points, and its y is interpolated on the segment the marker is
 * in. Movement begins the first frame the life bar reports an active fill update.
 */
using MoreMountains.Feedbacks;
using System.Collections.Generic;
using UnityEngine;

public class HealthUIFeedback : MonoBehaviour
{
    public List<RectTransform> points = new List<RectTransform>();
    public RectTransform feedback;
    public DeathApprenticeLifeBarUI lifebar;

    private float speed = 10;
    /// <summary>
    /// Latched: once set it is never cleared here, so the marker keeps following Life every frame
    /// after that.
    /// </summary>
    private bool canMove;
    /// <summary>
    /// Right end of the segment the marker is in; it starts at the last point.
    /// </summary>
    private int pointPosition;

    void Start()
    {
        pointPosition = points.Count - 1;
    }

    void Update()
    {
        if (lifebar.fillUpdateActive)
        {
            canMove = true;
        }

        // Needs at least two points; with fewer, the marker never moves.
        if (pointPosition - 1 >= 0)
        {
            // The segment index shifts by at most one step each way per frame.
            if (feedback.transform.position.x < points[pointPosition - 1].transform.position.x)
            {
                pointPosition--;
            }

            if (feedback.transform.position.x > points[pointPosition].transform.position.x && pointPosition < points.Count - 1)
            {
                pointPosition++;
            }

            if (canMove)
            {
                float lerp = Mathf.InverseLerp(points[pointPosition].position.x, points[pointPosition - 1].position.x, feedback.position.x);

                // Life is divided by 100, so Life 50 puts x halfway between the first and last
                // points.
                feedback.position = new Vector3(Mathf.Lerp(points[0].position.x, points[points.Count - 1].position.x, lifebar.Life / 100), Mathf.Lerp(points[pointPosition].position.y, points[pointPosition - 1].position.y, lerp), speed * Time.fixedDeltaTime);
            }
        }
    }
}
