/// <summary>
/// A movement on the ground: the horizontal speed follows the input and gravity gives the
/// vertical one. In the air, overrideNextAirInertia (0..1, when not negative) keeps that part of
/// the horizontal speed of the step before, once.
/// </summary>
public class GroundControllerMovement : BaseControllerMovement
{
    public float overrideNextAirInertia = -1f;

    public override void NormalMovement(float horizontal, float vertical, float overrideSpeedX = -1f, float overrideSpeedY = -1f)
    {
        float previousX = Velocity.x;
        base.NormalMovement(horizontal, vertical, overrideSpeedX, overrideSpeedY);
        if (overrideNextAirInertia >= 0f && !GetIsGrounded())
        {
            SetMovement(new UnityEngine.Vector2(UnityEngine.Mathf.Lerp(Velocity.x, previousX, overrideNextAirInertia), Velocity.y));
            overrideNextAirInertia = -1f;
        }
    }
}
