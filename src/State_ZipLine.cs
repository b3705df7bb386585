/*
 * State that hands zipline riding to ClassicZiplineHandler: entering sets up the player
 * parameters, each physics step runs after the base step, and exiting calls the handler's exit
 * after the base exit.
 */
using Magic.StateMachine;
using UnityEngine;
using System;
using System.Collections.Generic;

public class State_ZipLine : State
{
    [SerializeField] public ClassicZiplineHandler ziplinehandler;

    public override UnityEngine.Object LinkedData
    {
        get { return ziplinehandler; }
    }

    /// <summary>
    /// Copies the handler reference and builds new child-ID and tag lists for the clone.
    /// </summary>
    public override object Clone()
    {
        return new State_ZipLine()
        {
            parentStateID = parentStateID,
            stateMachine = stateMachine,
            childstatesID = new List<int>(childstatesID),
            tags = new List<string>(tags),
            ziplinehandler = ziplinehandler
        };
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Enter()
    {
        base.Enter();

        ziplinehandler.SetupPlayerParam();
    }

    public override void FixedUpdateState()
    {
        base.FixedUpdateState();

        ziplinehandler.FixedUpdateZipline();
    }

    public override void Exit()
    {
        base.Exit();

        ziplinehandler.ExitZipline();
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        // When no handler is assigned, finds it under the root of the state machine's controller.
        if (ziplinehandler == null)
            ziplinehandler = stateMachine.controller.transform.root.GetComponentInChildren<ClassicZiplineHandler>();
    }
}
