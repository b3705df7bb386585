using UnityEngine;

/// <summary>
/// Hands the view from the game camera to a cinematic camera and back. The hand-back ends by
/// calling CinematicManager.EffectiveEndCine.
/// </summary>
public interface ICameraSwitching
{
    bool Enabled { get; set; }

    void SwitchFromGameToCine(Camera cameraTgt, float transIn, float transOut, AnimationCurve transitionCurveIn = null, AnimationCurve transitionCurveOut = null, bool useMainCamera = true, CinematicManager.EndOfCineAdditionalParameters endOfCineAdditionalParameters = null);

    void SwitchFromGameToCineCut(Camera cameraTgt, float transIn, float transOut, AnimationCurve transitionCurveIn = null, AnimationCurve transitionCurveOut = null, bool useMainCamera = true, CinematicManager.EndOfCineAdditionalParameters endOfCineAdditionalParameters = null);

    void SwitchFromCineToGame(bool useMainCamera);

    void SwitchFromCineToGameCut(bool useMainCamera);

    void StopCineCoroutines(bool setOldPos = true);
}
