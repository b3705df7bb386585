/*
 * Plays a single intro video after idleTime and starts its audio event once the player really
 * reports playing. While the video runs, any button shows the skip hint for two unscaled seconds.
 * When the video stops, or Submit is long-pressed, Update invokes OnVideoEnd, stops tracking
 * playback and fades out the audio.
 */
using Magic.Gameplay;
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

public class DemoLaunchIntroVideo : UIModule
{
    public VideoPlayer player;
    bool videoPlaying;
    bool effectivelyPlaying;


    [Tooltip("Time before the video starts playing.")]
    public float idleTime = 2.0f;

    public EventReference videoAudioEvtRef;

    public UIModule skipText;
    bool skipTextDisplay;
    float timer;

    EventInstance eventAudio;

    public Action OnVideoEnd { get; set; } = null;

    public override void Start()
    {
        DisplayUI(true);

        //black texture because HDR sometimes displays the video strangly
        RenderTexture active = RenderTexture.active;
        // Clears the video's target texture to black, then restores the previously active render
        // target.
        RenderTexture.active = player.targetTexture;
        GL.Clear(true, true, Color.black);
        RenderTexture.active = active;

        MagicUtility.RunAfter(() =>
        {
            StartVideo();
        }, idleTime, true, "");
    }

    public void StartVideo()
    {
        player.Play();
        videoPlaying = true;
    }

    public void Update()
    {
        if (!videoPlaying)
            return;

        // Right after Play, isPlaying may still be false. Waiting for it keeps the audio in step
        // and keeps the stop check below from firing before playback has started.
        if (player.isPlaying && !effectivelyPlaying)
        {
            effectivelyPlaying = true;

            if (!videoAudioEvtRef.IsNull)
            {
                eventAudio = MagicAudio.StartEventOnTarget(videoAudioEvtRef.Guid, this.transform);
            }
        }

        if (effectivelyPlaying)
        {
            // Example: a press sets timer to 2.0, and the hint hides 2 unscaled seconds after the
            // last press.
            if (Rewired.ReInput.players.GetPlayer(0).GetAnyButton())
            {
                if (!skipTextDisplay)
                    skipText.DisplayUI(false);
                skipTextDisplay = true;
                timer = 2.0f;
            }

            if(skipTextDisplay && timer > 0)
            {
                timer -= Time.unscaledDeltaTime;
                
                if(timer <= 0)
                {
                    skipTextDisplay = false;
                    skipText.HideUI(false);
                }
            }

            // The end check runs only while OnVideoEnd is assigned. Without a handler, Update
            // keeps polling and nothing ends.
            if (OnVideoEnd != null && (!player.isPlaying || Rewired.ReInput.players.GetPlayer(0).GetButtonLongPressDown((int)DAInput.ESchema.Miscs.Submit)))
            {
                OnVideoEnd.Invoke();
                videoPlaying = false;
                // ALLOWFADEOUT lets the audio event fade instead of cutting off.
                MagicAudio.StopEvent(eventAudio, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }
    }
}
