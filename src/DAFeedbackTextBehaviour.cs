/*
 * Moves the art of a feedback text in a random direction while it animates. Init picks the
 * direction and resets the art, and Update scales that direction by the curve.
 */
using UnityEngine;
using Magic.Helpers;

public class DAFeedbackTextBehaviour : FeedbackTextBehaviour
{
    public DAFeedbackTextData data;
    public Transform artTransform;
    private Vector3 initialPos;

    private Vector3 moveDirection = Vector3.up;

    public override void Awake()
    {
        base.Awake();
        initialPos = artTransform.localPosition;
    }

    public override void Update()
    {
        base.Update();
        if (init)
        {
            // With animDuration 2 and timer 1.5, the curve is read at 0.25.
            float xCoef = data.moveCurse.Evaluate((animDuration - timer) / animDuration);
            artTransform.localPosition = initialPos + moveDirection * xCoef;
        }
    }

    protected override void Init()
    {
        base.Init();
        // With maxAngle 15, the tilt from up is between -7.5 and 7.5 degrees about Z.
        float angle = Random.Range(-data.maxAngle / 2, data.maxAngle / 2);
        float distance = Random.Range(data.distance.x, data.distance.y);
        moveDirection = Quaternion.AngleAxis(angle, Vector3.forward) * (Vector3.up * distance);

        artTransform.localPosition = initialPos;
    }
}
