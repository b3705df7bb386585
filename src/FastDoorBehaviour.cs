/*
 * Paired teleport door. Doors sharing an ID register with FastDoorManager, and pressing the input
 * on one moves the player to the other. A press freezes the player, runs the activation actions,
 * locks the partner's input, then plays the open animation and fades out on separate delays. After
 * the fade-out the player and camera are teleported. After a further delay the fade-in and the
 * partner's close animation start. The fade-in callback gives control back to the player and
 * unlocks the partner. FastDoorManager.usingDoor is true from the press until the fade-in begins.
 */
using System.Collections;
using Magic;
using Magic.Helpers;
using Magic.UI;
using MagicGenerator.Editor;
using UnityEngine;

public class FastDoorBehaviour : MagicBehavior
{
    // ------------------------------------------

    public int ID;

    public Vector3 positionOffset;
    
    public GameAction[] onActivate;

    public float delayBeforeFadeIn;
    public float delayBeforeFadeOut;

    public float delayBeforeOpenAnim;
    public float delayBeforeCloseAnim;

    public string openAnimName;
    public string closeAnimName;

    private FastDoorBehaviour returnDoor;
    public InputListener inputListener;
    public ControllerAnimation anim;

    // ------------------------------------------

    private void Awake()
    {
        if (!FastDoorManager.singleton.RegisterDoor(this))
        {
            // A registration fails only if the same door is already in the list.
            MagicDebug.DebugLogError("Could not register fast door " + ID + " to FastDoorManager");
        }

        inputListener.toRunOnPress += ToRunOnPress;
    }
    
    public void ToRunOnPress(UserControllableSimple ctrl)
    {
        // The player is put into the wait state first, so it cannot move during the transition.
        PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("Wait", null);
        Vector3 _door2Pos = FastDoorManager.singleton.GetCorrectDoorPosition(this);
        
        FastDoorManager.singleton.usingDoor = true;

        // FastDoorManager returns negative infinity when no partner exists. In that case the
        // player's movement and the usage flag are restored.
        if (float.IsNegativeInfinity(_door2Pos.x))
        {
            MagicDebug.DebugLogError("Could not find corresponding fast door for ID " + ID);
            PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("NormalMovement", null);
            FastDoorManager.singleton.usingDoor = false;
            return;
        }

        _door2Pos += positionOffset;

        foreach (var _T in onActivate)
        {
            _T.Action(ctrl);
        }

        // The same lookup as the position, kept so the partner can be locked now and animated and
        // unlocked later.
        returnDoor = FastDoorManager.singleton.GetCorrectDoor(this);

        if (returnDoor)
        {
            // Stops the partner from starting a teleport back while this one is running.
            returnDoor.inputListener.enabled = false;
        }
        
        // Both coroutines run at the same time, each waiting on its own delay.
        StartCoroutine(EffectiveOpenAnim());
        StartCoroutine(EffectiveFadeOut(_door2Pos));
    }

    private IEnumerator EffectiveOpenAnim()
    {
        yield return new WaitForSeconds(delayBeforeOpenAnim);

        anim.PlayAnim(openAnimName);
    }

    private IEnumerator EffectiveFadeOut(Vector3 tpPos)
    {
        yield return new WaitForSeconds(delayBeforeFadeOut);

        // The fade-out callback does the teleport, so the move is hidden behind the fade.
        FadeTransitionManager.singleton.DoFadeOut(0, () =>
        {
            AfterFadeOut(tpPos);
        });
    }

    public void AfterFadeOut(Vector3 tpPos)
    {
        PlayerSpawner.GetFirstPlayer().transform.root.transform.position = tpPos;
        SerializedSingletonMagic<ClassicPlayerCamera>.singleton.TeleportCamTo(tpPos);

        StartCoroutine(EffectiveFadeIn());
    }

    private IEnumerator EffectiveCloseAnim()
    {
        yield return new WaitForSeconds(delayBeforeCloseAnim);

        if (returnDoor)
        {
            // The close animation plays on the partner door, using this door's animation name.
            returnDoor.anim.PlayAnim(closeAnimName);
        }
    }

    private IEnumerator EffectiveFadeIn()
    {
        yield return new WaitForSeconds(delayBeforeFadeIn);

        // The usage flag is cleared before the fade-in starts, not when it finishes.
        FastDoorManager.singleton.usingDoor = false;
        StartCoroutine(EffectiveCloseAnim());

        FadeTransitionManager.singleton.DoFadeIn(0, () =>
        {
            AfterFadeIn();
        });
    }

    public void AfterFadeIn()
    {
        PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("NormalMovement", null);

        if (returnDoor)
        {
            returnDoor.inputListener.enabled = true;
            // Cleared so a later press looks up the partner again.
            returnDoor = null;
        }
    }

    protected override void LinkAllDependencies()
    {
        if (inputListener == null)
        {
            inputListener = controller.GetComponentInChildren<InputListener>();
        }

        if (anim == null)
        {
            anim = controller.GetComponentInChildren<ControllerAnimation>();
        }
    }
}
