/*
 * Moves a UI element in FixedUpdate from its current anchored position to the on-screen spot of a
 * world object, then raises OnTravellingEnd once after a wait. Timing, the speed curve and an
 * optional sine wobble come from MovingObjectUIData.
 */
using DarkAscension;
using Magic.Gameplay;
using System;
using UnityEngine;
using static Magic.Helpers.MagicUtility;

public class MovingObjectUI : MonoBehaviour
{
    public event Action<MovingObjectUI> OnTravellingEnd;

    public RectTransform toMove;

    Vector3 beginPosition = Vector3.zero;
    Vector3 destination = Vector3.zero;

    float elapsedTime = 0f;
    bool isTravelling = false;

    float totalDistance = 0f;
    float currentDistance;

    public MovingObjectUIData data;

    public void StartTravelling(GameObject destinationObj, RectTransform canvas)
    {
        toMove.localScale = Vector3.one;
        elapsedTime = 0f;
        beginPosition = toMove.anchoredPosition;

        Vector3 floatVal = MainCamera.Cam.CameraCompPlayground.WorldToViewportPoint(destinationObj.transform.position);
        // Viewport coordinates run from 0 to 1 starting at the bottom-left, so scaling by the
        // canvas size gives a point in canvas units from its lower-left corner.
        destination = new Vector3(canvas.sizeDelta.x * floatVal.x, canvas.sizeDelta.y * floatVal.y);

        totalDistance = Vector3.Distance(beginPosition, destination);

        isTravelling = true;
    }

    public void FixedUpdate()
    {
        if (!isTravelling)
            return;

        Vector3 updatedPosition = Vector3.Lerp(beginPosition, destination, elapsedTime / data.timeToMove);

        if (data.hasSinusMovement)
        {
            // The same offset goes on x and y, so the wobble runs along the diagonal.
            updatedPosition += (Vector3)(new Vector2(data.amplitude, data.amplitude) * data.sinusCurve.Evaluate(elapsedTime / data.timeToMove));
        }

        toMove.anchoredPosition = updatedPosition;

        if (elapsedTime >= data.timeToMove)
        {
            RunAfter(OnEndJourney, data.waitTimeOnEnd, false);
            isTravelling = false;
        }

        currentDistance = totalDistance - Vector3.Distance(toMove.anchoredPosition, destination);

        // Progress through time speeds up or slows down by the curve, sampled at the fraction of
        // distance covered.
        elapsedTime += Time.fixedDeltaTime * data.speedOverTime.Evaluate(currentDistance / totalDistance);
    }

    private void OnEndJourney()
    {
        OnTravellingEnd?.Invoke(this);
        // Clearing subscribers means each listener fires for one trip only.
        OnTravellingEnd = null;
    }
}
