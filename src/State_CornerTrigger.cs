/*
 * Drives the player's corner-trigger handling while this state is active, passing update and
 * fixed-update ticks to CornerTriggerHandler. Each frame a jump or wall jump takes priority, then
 * the utility skill, and the corner handler updates only if neither fires. A callback on the jump
 * stops corner handling just before a jump. Exit tells the handler whether the next state is
 * "GrabCorner", a flag that CanExitState records.
 */
using UnityEngine;
using Magic.StateMachine;
using Drawing;

public class State_CornerTrigger : State
{
    public CornerTriggerHandler cornerHandler;

    public PlayerDeathApprenticeControllableController player;
    public SkillsManager skills;

    public override UnityEngine.Object LinkedData
    {
        get
        {
            return cornerHandler;
        }
    }


    public override object Clone()
    {
        return new State_CornerTrigger()
        {
            parentStateID = parentStateID,
            childstatesID = new System.Collections.Generic.List<int>(childstatesID),
            stateMachine = stateMachine,
            tags = new System.Collections.Generic.List<string>(tags),

            cornerHandler = cornerHandler,
            player = player,
            skills = skills,

        };
    }
    public override void Init()
    {
        base.Init();
    }

    void ForceStopCorner()
    {
        cornerHandler.StopCornerTriggerHandling(false, false);
    }

    public override void Enter()
    {
        base.Enter();

        if (player)
        {
            // Attached in Enter and removed in Exit, so the forced stop applies only while this
            // state is active.
            player.jump.ToDoJustBeforeJump += ForceStopCorner;
        }
    }
    public override void Exit()
    {
        // A zero CurrentTarget is read as no corner being handled, so the stop call runs only when
        // there is one.
        if (cornerHandler.CurrentTarget != Vector2.zero)
            cornerHandler.StopCornerTriggerHandling(true, nextStateIsGrabCorner);

        player.jump.ToDoJustBeforeJump -= ForceStopCorner;


        base.Exit();
    }

    public override void FixedUpdateState()
    {
        base.FixedUpdateState();
        cornerHandler.FixedUpdateCornerHandling();
    }
    public override void UpdateState()
    {
        base.UpdateState();


        if (player)
        {
            if (player.jump.HandleShouldJumpOrWallJump(player.wallCheckController, player.uturnHandler, player.Statemachine))
            {
                return;
            }

            // The transition to "NormalMovement" is requested before the skill's Use call. The
            // return then skips the corner update for this frame.
            if (skills && player.inputHandler.GetInputValue((int)PlayerInput.SkillUtility) && skills.allData.CurrentData.CanUseNow())
            {
                this.StateMachine.TransitionTo("NormalMovement");
                skills.allData.CurrentData.Use();
                return;
            }
        }

        cornerHandler.UpdateCornerHandling();
    }



    private bool nextStateIsGrabCorner;
    public override bool CanExitState(string nextStateTag)
    {

        nextStateIsGrabCorner = nextStateTag == "GrabCorner";

        return base.CanExitState(nextStateTag);
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (cornerHandler == null)
            cornerHandler = stateMachine.controller.transform.root.GetComponentInChildren<CornerTriggerHandler>();

        if (player == null)
            player = stateMachine.controller.transform.root.GetComponentInChildren<PlayerDeathApprenticeControllableController>();

        if (skills == null)
            skills = stateMachine.controller.transform.root.GetComponentInChildren<SkillsManager>();
    }




}
