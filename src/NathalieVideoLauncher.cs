/*
 * Drives the end-game video in two parts, normal or special, with credits shown between or after
 * them. Setup picks the clip and skip permission and configures credits. It then shows the module
 * at once or, for special part 1, teleports the player and waits for PlayerSpawned before showing.
 * DisplayUI schedules StartVideo after idleTime. Update then handles the skip hint and long-press
 * skip, and on clip end shows credits, returns to gameplay through a fade, or ends the run with
 * ForceDeath. Pause menu input is disabled during playback and re-enabled on skip, after normal
 * part 2, and on return to gameplay.
 */
using Magic;
using Magic.Gameplay;
using Magic.Gameplay.GameEvents;
using Magic.Helpers;
using Magic.UI;
using Rewired;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

using Magic.GPE;
using FMOD.Studio;
using FMODUnity;

public class NathalieVideoLauncher : UIModule
{
    public enum EndingState
    {
        PART1,
        PART2
    }

    [Tooltip("Time before the video starts playing.")]
    public float idleTime;

    public VideoPlayer videoPlayer;
    public VideoClip normalEndClipPart1;
    public VideoClip normalEndClipPart2;
    public VideoClip specialEndClipPart1;
    public VideoClip specialEndClipPart2;

    public LevelTransitionBehaviour transitionBeh;

    public DA_CreditsBehaviour credits;

    /// <summary>
    /// SetCanSkip only ever sets this to true, once the matching ending has been seen. It is never
    /// reset here.
    /// </summary>
    public bool canSkip;

    /// <summary>
    /// Set by Setup and SetPart2. It selects both the clip and the action group fired when playback
    /// starts.
    /// </summary>
    EndingState state;
    //Phase 1 ou 2
    bool videoPlaying;
    bool effectivelyPlaying;

    bool specialEnding;

    public Action OnVideoEnd { get; set; } = null;

    PauseMenu pauseMenu;

    /// <summary>
    /// Set by StartNathalie so Update does nothing during the fade, skip hint included. StartVideo
    /// clears it.
    /// </summary>
    bool doFadeOut;

    public GameAction[] OnNormalEndClip1;
    public GameAction[] OnNormalEndClip2;
    public GameAction[] OnSpecialEndClip1;
    public GameAction[] OnSpecialEndClip2;
    public GameAction[] OnSkip;

    public Magic.UI.UIModule skipText;
    private bool skipTextDisplay;
    private float timer;

    /// <summary>
    /// True from the moment Setup registers the PlayerSpawned listener until DisplayUI removes it.
    /// </summary>
    bool tpToNathalie;

    EventInstance eventAudio;

    public override void Start()
    {
        //black texture because HDR sometimes displays the video strangly
        RenderTexture active = RenderTexture.active;
        // Clears the video's target texture to black, then restores the previously active render
        // target.
        RenderTexture.active = videoPlayer.targetTexture;
        GL.Clear(true, true, Color.black);
        RenderTexture.active = active;

        if (pauseMenu == null)
            pauseMenu = UIModuleManager.singleton.GetModule("PauseMenu") as PauseMenu;
    }

    public EndingState GetState()
    {
        return state;
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        // When the module shows after the teleport, the one-time spawn listener is removed. The
        // next playable spawn is hooked to freeze the player and disable the pause menu, and each
        // of those handlers unsubscribes itself after one call.
        if (tpToNathalie)
        {
            EventManager.RemoveListener((int)EEvent.PlayerSpawned, OnTpNathalie);

            tpToNathalie = false;

            DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable += StopPlayerMovement;
            DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable += DisablePauseMenuInput;
        }

        // Playback begins idleTime after each display, so showing the module again schedules
        // another start.
        MagicUtility.RunAfter(() =>
        {
            StartVideo();
        }, idleTime, true, "");
    }

    public void StopPlayerMovement()
    {
        UserControllableSimple usCS = null;

        // Puts the player's UserControllableSimple state machine into Wait, if the controller has
        // that behaviour.
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<UserControllableSimple>(out usCS))
        {
            usCS.Statemachine.TransitionTo("Wait");
        }

        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable -= StopPlayerMovement;
    }

    public void DisablePauseMenuInput()
    {
        if (pauseMenu)
        {
            pauseMenu.DisableInput = true;
        }

        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable -= DisablePauseMenuInput;
    }

    /// <summary>
    /// Run this before display. SetVid and SetCanSkip read the fields set here, and credits receive
    /// the resulting skip flag.
    /// </summary>
    public void Setup(bool special, EndingState endingState, LevelTransitionBehaviour transition)
    {
        specialEnding = special;
        state = endingState;
        transitionBeh = transition;

        SetVid();
        SetCanSkip();

        credits.SetUpEndCredits(specialEnding, this, canSkip);

        //If special and pt1 (only way, unless TV but no time)
        if ((int)state == (int)EndingState.PART1 && specialEnding)
        {
            // For special part 1 the module shows only after the teleport, when OnTpNathalie runs
            // on PlayerSpawned. The loading screen's default fade-out time stays overridden until
            // then.
            transitionBeh.GoToNathalie();
            LoadingScreen.singleton.overrideDefaultFadeoutTime = true;

            EventManager.AddListener((int)EEvent.PlayerSpawned, OnTpNathalie);
            tpToNathalie = true;

            return;
        }

        DisplayUI();
    }

    public void SetVid()
    {
        // Example: a special ending in PART2 selects specialEndClipPart2, and a normal ending in
        // PART1 selects normalEndClipPart1.
        switch (state)
        {
            case EndingState.PART1:
                if (specialEnding)
                {
                    videoPlayer.clip = specialEndClipPart1;
                }
                else
                {
                    videoPlayer.clip = normalEndClipPart1;
                }
                break;
            case EndingState.PART2:
                if (specialEnding)
                {
                    videoPlayer.clip = specialEndClipPart2;
                }
                else
                {
                    videoPlayer.clip = normalEndClipPart2;
                }
                break;
            default:
                break;
        }
    }

    public void SetCanSkip()
    {
        if (specialEnding)
        {
            if (PersistentGameData.instance.allData.hasSeenSpecialEnding)
                canSkip = true;
        }
        else
        {
            if (PersistentGameData.instance.allData.hasSeenNormalEnding)
                canSkip = true;
        }
    }

    public void StartVideo()
    {
        UserControllableSimple usCS = null;

        // Freezes the player in Wait before the clip starts, as StopPlayerMovement does.
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<UserControllableSimple>(out usCS))
        {
            usCS.Statemachine.TransitionTo("Wait");
        }

        videoPlayer.Play();

        videoPlaying = true;
        doFadeOut = false;

        // Fires the action group matching the current part and ending, the same two-way choice as
        // SetVid.
        ThrowCorrectGameAction();

        FadeTransitionManager.singleton.DoFadeIn(0);

        if(pauseMenu)
        {
            pauseMenu.DisableInput = true;
        }
    }

    public void ThrowCorrectGameAction()
    {
        switch (state)
        {
            case EndingState.PART1:
                if (specialEnding)
                {
                    OnSpecialEndClip1?.Execute(this);                    
                }
                else
                {
                    OnNormalEndClip1?.Execute(this);
                }
                break;
            case EndingState.PART2:
                if (specialEnding)
                {
                    OnSpecialEndClip2?.Execute(this);                    
                }
                else
                {
                    OnNormalEndClip2?.Execute(this);
                }
                break;
            default:
                break;
        }
    }

    public void Update()
    {
        if (doFadeOut)
            return;

        // A tap of Pause only shows the hint. The long press checked further down performs the
        // skip, and both need canSkip.
        if (canSkip && ReInput.players.GetPlayer(0).GetButtonDown((int)DAInput.ESchema.Miscs.Pause))
        {
            if (!skipTextDisplay)
                skipText.DisplayUI(false);
            skipTextDisplay = true;
            timer = 2.0f;
        }

        if (skipTextDisplay && timer > 0)
        {
            timer -= Time.unscaledDeltaTime;

            if (timer <= 0)
            {
                skipTextDisplay = false;
                skipText.HideUI(false);
            }
        }


        // The skip hint keeps counting down even with no video running. The playback checks below
        // need videoPlaying.
        if (!videoPlaying)
            return;

        // While credits are displayed, the end and skip checks are suspended.
        if (credits.IsDisplay)
            return;

        if (videoPlayer.isPlaying && !effectivelyPlaying)
        {
            effectivelyPlaying = true;
        }

        if (canSkip && ReInput.players.GetPlayer(0).GetButtonLongPressDown((int)DAInput.ESchema.Miscs.Pause))
        {
            videoPlaying = false;

            OnSkip?.Execute(this);

            videoPlayer.Pause();

            if (pauseMenu)
            {
                pauseMenu.DisableInput = false;
            }

            // Skipping special part 1 pauses the video and returns to play without ending the run;
            // no end event is raised.
            if (specialEnding)
            {
                // Skipping special part 2, or either normal part, ends the run through ForceDeath.
                if (state == EndingState.PART2)
                {
                    ForceDeath();
                    return;
                }

                // Cleared so that, after a later StartVideo, Update waits for the new clip to
                // report playing before it can detect an end.
                effectivelyPlaying = false;
                StartNathalie();
                return;
            }
            else
            {
                ForceDeath();
                return;
            }
        }



        // Example: a normal ending ends part 1 with credits and part 2 with the run ending. A
        // special ending ends part 1 with a return to gameplay and part 2 with credits.
        if (!videoPlayer.isPlaying && effectivelyPlaying)
        {
            switch (state)
            {
                case EndingState.PART1:
                    if (!specialEnding)
                    {
                        DAPauseManager.singleton.EnableMenuInputRule(true);
                        credits.DisplayUI(true);
                    }
                    else
                    {
                        StartNathalie();
                    }
                    break;
                case EndingState.PART2:
                    if (!specialEnding)
                    {
                        if (pauseMenu)
                        {
                            pauseMenu.DisableInput = false;
                        }

                        PersistentGameData.instance.allData.hasSeenNormalEnding = true;

                        // ForceDeath is removed from OnVideoEnd before being called directly, so
                        // the Invoke below does not run it a second time.
                        OnVideoEnd -= ForceDeath;
                        ForceDeath();
                    }
                    else
                    {
                        PersistentGameData.instance.allData.hasSeenSpecialEnding = true;

                        DAPauseManager.singleton.EnableMenuInputRule(true);
                        credits.DisplayUI(true);
                    }
                    break;
                default:
                    break;
            }

            OnVideoEnd?.Invoke();
            videoPlaying = false;
            effectivelyPlaying = false;
            MagicAudio.StopEvent(eventAudio, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    public void SetPart2()
    {
        // For the special ending only the part and clip change here, and playback is not started.
        // For the normal ending the clip starts at once, and ForceDeath is added to OnVideoEnd one
        // fixed frame later.
        state = EndingState.PART2;

        if (specialEnding)
        {
            videoPlayer.clip = specialEndClipPart2;
            return;
        }
        else
        {
            videoPlayer.clip = normalEndClipPart2;
        }

        StartVideo();

        MagicUtility.RunAfterOneFixedFrame(() =>
        {
            OnVideoEnd += ForceDeath;
        });
    }

    public void ForceDeath()
    {
        credits.gameObject.SetActive(false);

        // The run is marked succeeded, with its ending type, just before the reload-death reaction
        // fires. If the player has no ReloadDeathManager, no run result is set.
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<ReloadDeathManager>(out ReloadDeathManager death))
        {
            DA_GameRunManager.singleton.HasSucceedRun = true;

            if (specialEnding)
                DA_GameRunManager.singleton.RunSucceedType = DA_GameRunManager.ERunSucceedType.SpecialEnd;
            else
                DA_GameRunManager.singleton.RunSucceedType = DA_GameRunManager.ERunSucceedType.NormalEnd;

            death.ReactToDeath();
        }

        // Only a clip that has really started is paused.
        if (effectivelyPlaying)
        {
            videoPlayer.Pause();
        }

        // The module hides two seconds after the death reaction is triggered.
        MagicUtility.RunAfter(() =>
        {
            HideUI();
        }, 2.0f, false, "");
    }

    /// <summary>
    /// PlayerSpawned handler for special part 1. It shows the module, which schedules the video,
    /// and restores the loading screen's default fade-out.
    /// </summary>
    public void OnTpNathalie(object obj = null)
    {
        FadeTransitionManager.singleton.DoFadeIn(0);

        DisplayUI();
        LoadingScreen.singleton.overrideDefaultFadeoutTime = false;
    }

    private void StartNathalie()
    {
        // Blocks Update during the transition. The module is faded out over 1, hidden, faded in
        // over 1, and only then is control handed back.
        doFadeOut = true;

        FadeTransitionManager.singleton.DoFadeOut(1, () => 
        {
            HideUI();

            FadeTransitionManager.singleton.DoFadeIn(1, () =>
            {
                EffectiveStartNathalie();
            });
        });
    }

    private void EffectiveStartNathalie()
    {
        UserControllableSimple usCS = null;

        // Unpauses the run manager and the game, returns the player to NormalMovement, and
        // re-enables pause menu input.
        SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunManager>.singleton?.OnPause(false);

        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<UserControllableSimple>(out usCS))
        {
            usCS.Statemachine.TransitionTo("NormalMovement");
        }

        PauseManager.ResumeGame();


        if (pauseMenu)
        {
            pauseMenu.DisableInput = false;
        }
    }
}
