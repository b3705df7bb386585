/*
 * Debug state that lets the player fly freely and fire cheats from controller buttons and keyboard
 * keys. Enter turns off gravity, the physics collider and damage (through an invincible source).
 * It also registers a help text with the debug UI and copies the health manager's
 * RefillLifeWhenDead flag into invincible. Exit undoes each of these and writes invincible back to
 * that flag. Each frame, UpdateState runs GetInputs, which checks input combinations in a fixed
 * order and may leave for NormalMovement; FixedUpdateState turns horizontal and vertical input
 * into movement scaled by the moveSpeedRatio that GetInputs sets.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

[System.Serializable]
public class State_GodMode : Magic.StateMachine.State
{
    /// <summary>
    /// Scene references the cheats use; LinkAllDependencies looks up any left null under the state
    /// machine's root.
    /// </summary>
    public PlayerDeathApprenticeControllableController player;
    public DamageReceiver damageReceiver;
    public GenericGravityHandler grav;
    public ControllerAnimation anim;
    public PlayerUIBehavior ui;
    public RoomChangeDetector roomC;
    public AnimaManager animaManager;
    /// <summary>
    /// Settings for the nearby-enemy damage cheat. Each hit deals damageByHit plus up to
    /// damageByHit × maxDamageMultiplier extra, reached after the combo has been held
    /// durationToMaxDamage seconds. Hits are spaced by damageTick, which also spaces stun pulses.
    /// </summary>
    public float damageByHit = 100f;
    public float damageTick = 0.2f;
    public float maxDamageMultiplier = 3f;

    public float durationToMaxDamage = 3f;

    //data
    public float maxSpeed = 3f;
    /// <summary>
    /// Multiplier applied to movement in FixedUpdateState: 1 when the speed input is released, up
    /// to 1 + maxSpeed (4 with the default 3) when the axis reads 1.
    /// </summary>
    float moveSpeedRatio = 1f;
    /// <summary>
    /// Copied from RefillLifeWhenDead on Enter, flipped by its cheat and written back on Exit; it
    /// is separate from the damageReceiver invincibility held during this state.
    /// </summary>
    bool invincible = false;

    /// <summary>
    /// damageTimer counts down to the next damage hit and damageDuration is how long the damage
    /// combo has been held; both go back to 0 when the combo is released.
    /// </summary>
    float damageTimer = 0f;
    float damageDuration = 0f;

    /// <summary>
    /// Countdown to the next stun pulse; it is reset to 0 when its combo is released, so the next
    /// press stuns at once.
    /// </summary>
    float stunTimer = 0f;

    /// <summary>
    /// Help text object registered with the debug UI under the "GodMode" key; UpdateDebugText
    /// rewrites its value in place, so the same object stays registered.
    /// </summary>
    private DebugUIDataStruc toDebugString = new();
    DebugUIAll debugUI;

    public override Object LinkedData
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Copies the base state fields and the configuration. Child-state and tag lists are new
    /// copies, so clones don't share them, while component references are shared. Runtime values
    /// such as timers, invincible and the speed ratio start from their defaults.
    /// </summary>
    public override object Clone()
    {
        return new State_GodMode()
        {
            //base clone
            parentStateID = parentStateID,
            childstatesID = new List<int>(childstatesID),
            stateMachine = stateMachine,
            tags = new List<string>(tags),
            damageReceiver = damageReceiver,
            player = player,
            grav = grav,
            anim = anim,
            ui = ui,
            roomC = roomC,
            maxSpeed = maxSpeed,
            damageByHit = damageByHit,
            damageTick = damageTick,
            durationToMaxDamage = durationToMaxDamage,
            maxDamageMultiplier = maxDamageMultiplier,
        };
    }



    /// <summary>
    /// Each reference is searched for only while still null, so values set in the inspector or by
    /// Clone are kept; the search runs through the children of the state machine's root transform.
    /// </summary>
    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (damageReceiver == null)
            damageReceiver = StateMachine.transform.root.GetComponentInChildren<DamageReceiver>();

        if (player == null)
            player = StateMachine.transform.root.GetComponentInChildren<PlayerDeathApprenticeControllableController>();

        if (grav == null)
            grav = StateMachine.transform.root.GetComponentInChildren<GenericGravityHandler>();

        if (anim == null)
            anim = StateMachine.transform.root.GetComponentInChildren<ControllerAnimation>();

        if (ui == null)
            ui = StateMachine.transform.root.GetComponentInChildren<PlayerUIBehavior>();

        if (roomC == null)
            roomC = StateMachine.transform.root.GetComponentInChildren<RoomChangeDetector>();

        if (animaManager == null)
            animaManager = StateMachine.transform.root.GetComponentInChildren<AnimaManager>();
    }

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Gravity, the physics collider and the invincible source changed here are each restored in
    /// Exit.
    /// </summary>
    public override void Enter()
    {
        grav.ShouldApplyGravity = false;
        damageReceiver.AddInvincibleSource(this, true);
        player.movementHandler.EnablePhysicCollider(false);

        moveSpeedRatio = 1f;

        // Starts the toggle from the current refill flag, so leaving god mode without touching the
        // toggle keeps the earlier setting.
        invincible = player.healthManager.RefillLifeWhenDead;

        if(toDebugString == null)
        {
            toDebugString = new DebugUIDataStruc();
        }

        // If debugUI is null the registration below is skipped, and Exit tests the same field
        // before clearing the entry.
        debugUI = (DebugUIAll)Magic.UI.UIModuleManager.singleton.GetModule("DebugUI");

        if(debugUI)
        {
            debugUI.DebugScriptToUiText["GodMode"] = toDebugString;
        }

        // Fills the text once on entry; after that only the invincible toggle and the input
        // display switch refresh it.
        UpdateDebugText();

        base.Enter();
    }

    /// <summary>
    /// Builds the help listing with rich-text color tags. The only live parts are the invincible
    /// ON/OFF flag and the current InputVisual display type, so it must be called again after
    /// either one changes.
    /// </summary>
    void UpdateDebugText()
    {
        toDebugString.value = $"\n <color=#FFCDA8><b>Increase Move Speed</b></color> : <color=yellow>(hold) LB</color> \n <color=#FFCDA8><b>Invincible ({(invincible? "ON":"OFF")})</b></color> : <color=yellow>A + X</color>" +
                      $"\n <color=#FFCDA8><b>Refill health</b></color> : <color=yellow>Y</color>" +
                      $"\n <color=#FFCDA8><b>Add souls</b></color> : <color=yellow>B</color>" +
                      $"\n <color=#FFCDA8><b>Refill rest gauge</b></color> : <color=yellow>(hold) LB + Y</color>" +
                      $"\n <color=#FFCDA8><b>Make damage over player</b></color> : <color=yellow>(hold) LB + A</color>" +
                      $"\n <color=#FFCDA8><b>Make stun over player</b></color> : <color=yellow>(hold) LB + X</color>" +
                      $"\n <color=#FFCDA8><b>Unlock all shortcut</b></color> : <color=yellow>LB</color>" +
                      $"\n <color=#FFCDA8><b>Toggle UI</b></color> : <color=yellow>RB</color>" +
                      $"\n <color=#FFCDA8><b>Toggle Debug UI</b></color> : <color=yellow>(hold) LB + RB</color>" +
                      $"\n <color=#FFCDA8><b>Hide Player</b></color> : <color=yellow>LT</color>"
                      + $"\n<color=#FFCDA8><b>Switch Input display (Current {Magic.UI.InputVisual.singleton.DisplayType.ToString()})</b></color> : <color=yellow>K Key</color>"
                       + $"\n<color=#FFCDA8><b>Add anima</b></color> : <color=yellow>A Key</color>"
                       + $"\n<color=#FFCDA8><b>Make damage to player</b></color> : <color=yellow>D Key</color>";        
    }

    /// <summary>
    /// UpdateWaiting runs every frame, even while dead or paused. base.UpdateState is skipped only
    /// when GetInputs has already requested the transition out.
    /// </summary>
    public override void UpdateState()
    {
        player.playerAnim.UpdateWaiting();    

        if (!GetInputs())
            return;

        base.UpdateState();
    }

    /// <summary>
    /// Input is scaled by the current data's speed handle value and moveSpeedRatio; for example,
    /// input (1, 0) with speed 5 and ratio 2.5 passes (12.5, 0) to SetMovement.
    /// </summary>
    public override void FixedUpdateState()
    {
        float x = player.inputHandler.GenericData.Horizontal;
        float y = player.inputHandler.GenericData.Vertical;

        ControllerMovement movement = (ControllerMovement)player.movementHandler;
        movement.SetMovement(new Vector2(x * movement.allData.CurrentData.speedXHandle.GetValue(controller) * moveSpeedRatio, y * movement.allData.CurrentData.speedXHandle.GetValue(controller) * moveSpeedRatio));

        base.FixedUpdateState();
    }

    /// <summary>
    /// Checks cheat inputs from top to bottom. A branch that returns skips every check after it for
    /// that frame, so earlier combos take precedence. The full life, anima, UI toggle and hide
    /// player branches don't return, so they can combine with later checks. Returns false only
    /// after requesting the NormalMovement transition.
    /// </summary>
    private bool GetInputs()
    {
        // Nothing is handled while the player is missing or dead, or while time is paused; the
        // method still returns true in that case.
        if (player && !player.healthManager.IsDead && !PauseManager.IsTimePaused)
        {
            // --------------
            // EXIT GOD MODE
            // --------------
            if ((player.inputHandler.GetInputValue(_Actions.CustomCombinaisonA, DisabledType.All) && player.inputHandler.GetInputValue(_Actions.CustomCombinaisonB, DisabledType.All)) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Keypad0))
            {
                // Pressing both custom combination buttons together, or keypad 0, leaves god mode;
                // Exit then restores the normal setup.
                base.StateMachine.TransitionTo("NormalMovement");
                return false;
            }

            // -------------
            // TOGGLE INVINCIBLE
            // -------------
            if (player.inputHandler.GetInputValue(_Actions.CustomCombinaisonA, DisabledType.All) && player.inputHandler.GetInputValue(_Actions.Cust2_RESTPINK, DisabledType.All))
            {
                // Only flips the flag; it reaches the health manager through Exit.
                invincible = !invincible;                

                UpdateDebugText();
                return true;
            }

            // ----------
            // ADD SOUL
            // ----------
            if (player.inputHandler.GetInputValue(_Actions.Cust2_RESTRED, DisabledType.All))
            {
                PlayerData.instance.IncrementCollectibleCount(0, 0, 20000);
                PlayerData.instance.IncrementCollectibleCount(0, 1, 1);
                PlayerData.instance.IncrementCollectibleCount(0, 2, 1000);
                // Also sends a kill event for one "Enemy"-tagged enemy credited to this
                // controller, so game run event listeners receive it.
                Magic.Gameplay.GameRunEvents.GameRunManager.singleton.SendGameRunEvent(new Magic.Gameplay.GameRunEvents.EnemyKilledGameRunEvent(1, "Enemy", new List<string> { "Enemy" }, null, controller.controllerType, controller.controllerTags, controller));


                return true;
            }


            // ----------
            // FULL REST
            // ----------
            if (player.inputHandler.GetInputValue(_Actions.CustomCombinaisonA, DisabledType.All) && player.inputHandler.GetInputValue(_Actions.Cust2_RESTBLUE, DisabledType.All))
            {
                // This combo is tested before RESTBLUE alone, and returning here keeps the
                // full-life branch below from firing as well.
                player.playerFight.restingWeapon.GodModeReadyRestBar();

                return true;
            }

            // ----------
            // FULL LIFE
            // ----------
            if (player.inputHandler.GetInputValue(_Actions.Cust2_RESTBLUE, DisabledType.All))
            {
                ((GenericControllerHealthManager)(player.healthManager as ClassicHealthManager)).ResetLife();
            }


            // ----------
            // INCREASE ANIMA
            // ----------
            if (player.inputHandler.GetInputValue(_Actions.Cust2_RESTKEY, DisabledType.All) && !player.inputHandler.GetInputValue(_Actions.CustomCombinaisonA, DisabledType.All))
            {
                // Required by the out parameter; its value afterwards is not used.
                bool accumu = false;
                // Skipped while CustomCombinaisonA is held, so combos that use that button don't
                // also add anima.
                animaManager.TryToAddAnima(1000, 100f, 0, 0, 0, animaManager, out accumu);
                
                
            }

            // ---------------
            // SHOW DEBUG CONSOLE
            // ---------------
            if (player.inputHandler.GetInputValue(_Actions.CustomCombinaisonA, DisabledType.All) && player.inputHandler.GetInputValue(_Actions.CustomCombinaisonB, DisabledType.All))
            {
                debugUI?.ToggleDisplay();

                return true;
            }

            // ---------------
            // TOGGLE UI
            // ---------------
            if (player.inputHandler.GetInputValue(_Actions.CustomCombinaisonB, DisabledType.All))
            {
                // Sets the whole UI to the opposite of its current state on each frame the input
                // reads true.
                ui.ShowHideAllUI(!ui.UIState());
            }            

            // ----------
            // HIDE PLAYER
            // ----------
            if (player.inputHandler.GetInputValue(_Actions.CustomCombinaisonC, DisabledType.All))
            {

                // The new state comes from the renderer's current active state, not from a stored
                // flag.
                bool newState = !anim.GetCurrentRendererObject().activeInHierarchy;

                DiplayHidePlayer(newState);

            }


            // ---------
            // HURT NEARBY ENEMIES
            // ---------
            if (player.inputHandler.GetInputValue(_Actions.CustomCombinaisonA, DisabledType.All) && player.inputHandler.GetInputValue(_Actions.CustomCombinaisonB, DisabledType.All))
            {
                // The first frame of holding hits at once because the timer starts at 0. After
                // that the timer counts down by Time.deltaTime and hits again once it reaches 0 or
                // below, roughly every damageTick seconds.
                if (damageTimer <= 0)
                {
                    // Targets every controller of type "Enemy" within 15 units of this controller.
                    List<MagicCustomController> enemyControllers = SingletonMagic<RegisterControllerHandler>.singleton.GetAllControllerByTypeInRadius("Enemy", 15f, controller.transform.position);

                    if (enemyControllers != null)
                    {
                        for (int i = 0; i < enemyControllers.Count; i++)
                        {
                            DamageReceiver damageReceiver = null;

                            // An enemy is hit only if it has a DamageReceiver that accepts damage
                            // from the player's fight collider and isn't blocking.
                            if (enemyControllers[i].TryGetSpecificBehavior(out damageReceiver) && damageReceiver.CanApplyDamage(player.fight.fightCol, player.fight.fightCol.allData.CurrentData) && !damageReceiver.Blocked())
                            {
                                float damage = damageByHit;
                                // Grows with hold time. With the defaults 100, 3 and 3, a hit at
                                // 1.5 s deals 100 + 100 × 0.5 × 3 = 250, and from 3 s on the clamp
                                // caps it at 400.
                                damage += damageByHit* Mathf.Clamp(damageDuration / durationToMaxDamage, 0f, 1f) * maxDamageMultiplier;

                                // A default ContactPoint2D is passed because there is no real
                                // contact.
                                damageReceiver.OnTouch(player.fight.fightCol, damage, new ContactPoint2D(), player.fight, player.fight.fightCol.allData.CurrentData, false);
                            }
                        }
                    }

                    damageTimer = damageTick;
                }
                else
                {
                    damageTimer -= Time.deltaTime;
                }

                damageDuration += Time.deltaTime;

                return true;
            }
            else
            {
                // Releasing the combo resets both values, so the next press starts at base damage
                // and hits immediately.
                damageTimer = 0;
                damageDuration = 0;
            }

            // ---------
            // APPLY STUN TO ENEMY
            // ---------
            if (player.inputHandler.GetInputValue(_Actions.CustomCombinaisonA, DisabledType.All) && player.inputHandler.GetInputValue(_Actions.Cust2_RESTPINK, DisabledType.All))
            {
                if (stunTimer <= 0)
                {
                    List<MagicCustomController> enemyControllers = SingletonMagic<RegisterControllerHandler>.singleton.GetAllControllerByTypeInRadius("Enemy", 15f, controller.transform.position);

                    if (enemyControllers != null)
                    {
                        for (int i = 0; i < enemyControllers.Count; i++)
                        {
                            StunHandler stunHandler = null;

                            if (enemyControllers[i].TryGetSpecificBehavior(out stunHandler) && !stunHandler.IsStun)
                            {
                                // Enemies already stunned are skipped; the others get their break
                                // stun time and are stunned at once.
                                stunHandler.StunTime = stunHandler.data.stunTimeWhenBreak;

                                stunHandler.ApplyEffectiveStun();
                            }
                        }
                    }

                    stunTimer = damageTick;
                }
                else
                {
                    stunTimer -= Time.deltaTime;
                }

                return true;
            }
            else
            {
                stunTimer = 0;
            }

            // ----------
            // SHORTCUT
            // ----------

            if (ReInput.players.Players[0].GetButtonDown(RewiredActions.OpenShortcut))
            {
                // Unlocks every active GPE_Shortcut found, on the frame the Rewired OpenShortcut
                // button goes down.
                foreach (GPE_Shortcut sc in UnityEngine.Object.FindObjectsOfType<GPE_Shortcut>())
                {
                    sc.UnlockShortcut();
                }
            }

            // ----------
            // ZOOM
            // ----------
           float axisValue = player.inputHandler.GetAxisInputValue(_Actions.CombinaisonA, DisabledType.All);

            if (Mathf.Abs(axisValue) > 0)
            {
                // Moves the fight camera effect along its local forward by an amount scaled by
                // frame time. Axis 1 at dt 0.02 gives 1 × 0.02 × 50 × 0.25 = 0.25, and
                // SmoothStep(0, 0.25, 1) returns 0.25. Negative axis values move it back, and Exit
                // resets it.
                float multValue = axisValue * Time.deltaTime * 50f * 0.25f;

                    SingletonMagic<FightZoom>.singleton.fightCameraEffectHandler.transform.localPosition += Vector3.forward * Mathf.SmoothStep(0, multValue, Mathf.Abs(axisValue));

            }

            // ----------
            // INCREASE MOVE SPEED
            // ----------
            if (player.inputHandler.GetInputValue(_Actions.CombinaisonA, DisabledType.All))
            {
                // Follows how far the axis is pressed: an axis of 0.5 with maxSpeed 3 gives 1 + 3
                // × 0.5 = 2.5.
                moveSpeedRatio = 1 + maxSpeed * player.inputHandler.GetAxisInputValue(_Actions.CombinaisonA, DisabledType.All);
            }
            else
            {
                moveSpeedRatio = 1;
            }


            //Input Visual display switch
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.K))
            {
                // Switches the input display mode, then rewrites the help text because it shows
                // the current mode.
                Magic.UI.InputVisual.singleton?.SwitchBetweenDisplayMode();
                UpdateDebugText();
                return true;
            }
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Delete))
            {
                // The Delete key applies a flat 10000 damage.
                player.healthManager.ApplyDamage(10000);
                return true;
            }
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.D))
            {
                (player.healthManager as ClassicHealthManager)?.HealPermanentDamage(100000);
                // The D key first clears permanent damage, then applies damage equal to current
                // life minus one, then adds permanent damage of half the current max life. For
                // example, at 80 life with max 100 it deals 79 and adds 50 permanent damage.
                player.healthManager.ApplyDamage((player.healthManager.CurrentLife-1), true);
                (player.healthManager as ClassicHealthManager)?.AddPermanentDamage(player.healthManager.CurrentMaxLife/2);
                return true;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Shows or hides the player as a whole. The renderer, all colliders, enemy visibility and the
    /// ability to attack follow display, and so does the attached book's renderer when the
    /// BookHolder has a book.
    /// </summary>
    private void DiplayHidePlayer(bool display)
    {
        anim.GetCurrentRendererObject().SetActive(display);
        player.controller.allCollidersHandler.SetActive(display);

        player.InvisibleFromEnemies = !display;

        player.playerFight.CanAttack = display;

        BookHolder swordHolder = null;

        if (player.controller.TryGetSpecificBehavior(out swordHolder) && swordHolder.AttachedBook)
            swordHolder.AttachedBook.anim.GetCurrentRendererObject().SetActive(display);
    }


    public override void Exit()
    {
        // Puts the zoomed camera effect back at its local origin.
        SingletonMagic<FightZoom>.singleton.fightCameraEffectHandler.transform.localPosition = Vector3.zero;

        player.movementHandler.EnablePhysicCollider(true);

        // Writes the invincible toggle back, so its last value sets the refill behavior after
        // leaving god mode.
        player.healthManager.RefillLifeWhenDead = invincible;

        damageReceiver.RemoveInvincibleSource(this, true);

        grav.ShouldApplyGravity = true;

        // Shows a player hidden during god mode again, with colliders and attacking restored.
        DiplayHidePlayer(true);

        // Clears the help text entry registered in Enter.
        if(debugUI)
            debugUI.DebugScriptToUiText["GodMode"] = null;
        base.Exit();
    }
}
