/*
 * Adapts MiniMap to this game. It feeds the first spawned player's position and player 0's zoom
 * and move axes into the base map. It shows the level name and run timer in the full view, and it
 * runs game actions when the view recentres and while zooming. Update does nothing more than the
 * base update while mapUI is hidden, apart from stopping any zoom actions still running.
 */
using Magic;
using Magic.Gameplay;
using Magic.Gameplay.GameEvents;
using Magic.Gameplay.PlayerActions;
using Magic.Helpers;
using Magic.RoomEditor;
using Magic.UI;
using Rewired;
using TMPro;
using Unity.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DAMapHandler : MiniMap
{
    [HideInInspector] public string tempLevelName = "Level Name Here";

    Vector2 mapMoveInput = new Vector2(0, 0);

    public DAMapModule mapUI;

    public TextMeshProUGUI levelName;
    public TextMeshProUGUI runTimer;
    public TextMeshProUGUI runTimerMilli;

    public CanvasGroup allTextAndImages;

    public GameAction[] onCenterPlayer;

    public UpdatableGameActionGroup onZoomAction;

    bool doZoom;
    float previousZoom;

    /// <summary>
    /// Returns false with default data when no player has spawned yet. The list is checked for null
    /// and for being empty before GetFirstPlayer is called.
    /// </summary>
    protected override bool GetRequiredData(out MapPlayerData data)
    {
        if (PlayerSpawner.SpawnedPlayers != null && PlayerSpawner.SpawnedPlayers.Count > 0)
        {
            data.playerPosition = PlayerSpawner.GetFirstPlayer().transform.position;
            data.zoomInput = ReInput.players.Players[0].GetAxis((int)DAInput.ESchema.Game.CameraZoom);
            data.moveXInput = ReInput.players.Players[0].GetAxis((int)DAInput.ESchema.Game.MoveX);
            data.moveYInput = ReInput.players.Players[0].GetAxis((int)DAInput.ESchema.Game.MoveY);
            return true;
        }
        data = new MapPlayerData();
        return false;
    }

    public override void SetDisplayToFullMap()
    {
        
        base.SetDisplayToFullMap();
        this.levelName.SetText(this.tempLevelName);


        this.allTextAndImages.alpha = 1;

        // Recentring waits five fixed timesteps, running after the base full-map setup.
        MagicUtility.RunAfter(() =>
        {
            this.SetMapViewToPlayer();
        }, Time.fixedDeltaTime * 5, false, "");
    }

    public override void SetDisplayToTeleportMap()
    {
        base.SetDisplayToTeleportMap();
    }

    public override void SetDisplayToMiniMap()
    {
        base.SetDisplayToMiniMap();
    }

    public override void SetDisplayToNoMap()
    {
        base.SetDisplayToNoMap();

        this.allTextAndImages.alpha = 0;
    }

    protected override void Update()
    {
        base.Update();

        if(!mapUI.IsDisplay)
        {
            if (doZoom)
                SetZoom(false);
           
            return;
        }

        // && binds tighter than ||, so the timers update in full mode, and in minimap mode only
        // while the game is paused.
        if (this.mapMode == MapMode.Full || mapMode == MapMode.Minimap && PauseManager.IsPaused)
        {
            runTimer.SetText(DA_GameRunManager.singleton.GetCurrentFormatedRunTimer());
            runTimerMilli.SetText(DA_GameRunManager.singleton.GetCurrentFormatedRunTimerMillisecond());
        }

        if (ReInput.players.Players[0].GetButtonDown((int)DAInput.ESchema.Game.MapCenterPlayer))
        {
            SetMapViewToPlayer();

            onCenterPlayer?.Execute(this);
        }

        // Zoom actions run only while there is zoom input and zoom has actually changed since the
        // last frame. If input is held but zoom stays the same, the actions stop.
        if(mapData.zoomInput != 0 && previousZoom != zoom)
        {
            if (!doZoom)
                SetZoom(true);
        }
        else
        {
            if (doZoom)
                SetZoom(false);
        }

        // Stored after the comparison, so the next frame compares against this frame's value.
        previousZoom = zoom;
    }

    /// <summary>
    /// Acts on changes only. The doZoom check at each call site means StartAll and StopAll run once
    /// per change, not every frame.
    /// </summary>
    void SetZoom(bool enable)
    {
        if (enable)
        {
            doZoom = true;
            onZoomAction.StartAll(this);
        }
        else
        {
            doZoom = false;
            onZoomAction.StopAll(this);
        }
    }

    public void OnDestroy()
    {
    }

    protected override void EffectiveInitMiniMap()
    {
        base.EffectiveInitMiniMap();

        // Turns on player 0's controller map enabler after the base init has finished.
        ReInput.players.Players[0].controllers.maps.mapEnabler.enabled = true;
    }
}
