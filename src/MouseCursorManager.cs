using UnityEngine;


public class MouseCursorManager : SingletonMagic<MouseCursorManager>
{
    /// <summary>
    /// Mouse will be shown while moving if set to true
    /// </summary>
    public bool showIfMovingEvenInFinalBuild;
    public float hideMouseAfterNotMoving = 1;

    /// <summary>
    /// Last pos of the mouse. used to check if the mouse is moving in final build
    /// </summary>
    private Vector3 lastMousePosition;
    
    
    /// <summary>
    /// Last time the mouse moved. used to check if the mouse is moving in final build
    /// </summary>
    private float lastTimeMouseMoving;
    
    private void Update()
    {
        // Only movement resets the idle timer, and it uses unscaled time so it keeps running
        // during pause.
        if (Input.mousePosition != lastMousePosition)
        {
            lastMousePosition = Input.mousePosition;
            lastTimeMouseMoving = Time.unscaledTime;
        }

        bool mustShowMouse = PlayerSpawner.AtLeastOneSpawnedAlivePlayer() && !PauseManager.IsPaused &&
                             !PauseManager.IsTimePaused && !DAPauseManager.menuInputActivated;

        // While playing, the cursor is shown only if it moved within the last
        // hideMouseAfterNotMoving seconds. With 1, it hides after one second of stillness.
        if (mustShowMouse && showIfMovingEvenInFinalBuild
                          && Time.unscaledTime - lastTimeMouseMoving < hideMouseAfterNotMoving)
        {
            mustShowMouse = false;
        }

        // mustShowMouse true means the cursor is hidden.
        Cursor.visible = !mustShowMouse;
    }
}
