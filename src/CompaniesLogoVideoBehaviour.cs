/*
 * Plays a list of intro entries in order. Each entry is either a video drawn through the shared
 * render texture or a UI module shown for a fixed time. Start waits idleTime and then calls
 * StartVideo for the entry at currentVideo. Update detects when that entry is really running, then
 * watches the video player or counts down the UI timer, and advances when the entry ends or Submit
 * is pressed, waiting betweenVideosTime before the next entry. After the last entry the module
 * hides, releases the render texture and invokes OnVideoEnd. Any button press shows the skip hint
 * for two unscaled seconds.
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

public class CompaniesLogoVideoBehaviour : UIModule
{
    [System.Serializable]
    public class VideoInfo
    {
        /// <summary>
        /// Decides whether player or uiModule drives this entry. The other field is not read for
        /// it.
        /// </summary>
        public VideoType type;

        public VideoPlayer player;
        public UIModule uiModule;
        public EventReference videoAudioEvtRef;
        /// <summary>
        /// Seconds of unscaled time a UI entry stays up before the sequence advances.
        /// </summary>
        public float uiDisplayDuration = 5;
    }

    public enum VideoType
    {
        Video,
        UI
    }

    public VideoInfo[] videos;

    /// <summary>
    /// videoPlaying turns on as soon as StartVideo runs. effectivelyPlaying turns on only once the
    /// entry has really begun, so the end check cannot fire while a video is still starting.
    /// </summary>
    bool videoPlaying;
    bool effectivelyPlaying;

    [Tooltip("Time before the video starts playing.")]
    public float idleTime = 2.0f;

    [Tooltip("Time between videos.")]
    public float betweenVideosTime = 0.5f;

    public UIModule skipText;
    public RenderTexture rendTex;

    public GameObject videoScreen;

    /// <summary>
    /// Index into videos of the entry being shown. Start and DisplayUI reset it to 0, and it only
    /// grows when an entry ends with another one after it.
    /// </summary>
    int currentVideo;
    bool skipTextDisplay;
    /// <summary>
    /// Countdown for the skip hint. Each button press restarts it at 2 seconds.
    /// </summary>
    float timer;

    float uiTypeTimer;

    EventInstance eventAudio;

    public Action OnVideoEnd { get; set; } = null;

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        currentVideo = 0;
        effectivelyPlaying = false;
    }

    public override void Start()
    {
        DisplayUI(true);

        currentVideo = 0;

        //black texture because HDR sometimes displays the video strangly
        RenderTexture active = RenderTexture.active;
        // Clears the render texture to black, then restores the previously active target so other
        // rendering is unaffected.
        RenderTexture.active = rendTex;
        GL.Clear(true, true, Color.black);
        RenderTexture.active = active;

        MagicUtility.RunAfter(() =>
        {
            StartVideo();
        }, idleTime, true, "");
    }

    float timerTest = 5;

    public void StartVideo()
    {
        // Needs a non-empty videos array with currentVideo in range.
        switch (videos[currentVideo].type)
        {
            case VideoType.Video:
                videos[currentVideo].player.gameObject.SetActive(true);
                videos[currentVideo].player.Play();
                videoScreen.SetActive(true);
                break;
            case VideoType.UI:
                // Hidden instantly first, so the non-instant display always starts from a hidden
                // state.
                videos[currentVideo].uiModule.HideUI(true);
                videos[currentVideo].uiModule.DisplayUI(false);
                break;
            default:
                break;
        }
        videoPlaying = true;
    }

    public void Update()
    {
        if (!videoPlaying)
            return;

        if(videos[currentVideo].type == VideoType.Video)
        {
            // Just after Play, a VideoPlayer may not yet report isPlaying. Waiting for it keeps
            // the audio start in step with the picture.
            if (videos[currentVideo].player.isPlaying && !effectivelyPlaying)
            {
                effectivelyPlaying = true;

                if (!videos[currentVideo].videoAudioEvtRef.IsNull)
                {
                    eventAudio = MagicAudio.StartEventOnTarget(videos[currentVideo].videoAudioEvtRef.Guid, this.transform);
                }
            }
        }

        if (videos[currentVideo].type == VideoType.UI && !effectivelyPlaying)
        {
            // A UI entry arms its countdown once, on the first Update after StartVideo.
            uiTypeTimer = videos[currentVideo].uiDisplayDuration;
            effectivelyPlaying = true;
        }

        if (effectivelyPlaying)
        {
            if (skipText)
            {
                if (Rewired.ReInput.players.GetPlayer(0).GetAnyButton())
                {
                    if (!skipTextDisplay)
                        skipText.DisplayUI(false);
                    skipTextDisplay = true;
                    timer = 2.0f;
                }

                // Example: a press sets timer to 2.0. If no further press comes, the hint hides
                // once 2 unscaled seconds have passed. Holding a button keeps resetting the timer
                // to 2.
                if (skipTextDisplay && timer > 0)
                {
                    timer -= Time.unscaledDeltaTime;

                    if (timer <= 0)
                    {
                        skipTextDisplay = false;
                        skipText.HideUI(false);
                    }
                }
            }


            // A video entry ends when its player stops. A UI entry ends when its countdown reaches
            // zero or below.
            bool endVideo = videos[currentVideo].type == VideoType.Video && !videos[currentVideo].player.isPlaying;

            if (videos[currentVideo].type == VideoType.UI)
            {
                uiTypeTimer -= Time.unscaledDeltaTime;

                if (uiTypeTimer <= 0)
                    endVideo = true;
            }


            // Submit ends the current entry at once, the last entry included.
            if (endVideo || Rewired.ReInput.players.GetPlayer(0).GetButtonDown((int)DAInput.ESchema.Miscs.Submit))
            {

                timerTest = 5;

                // Example: with 3 entries, indexes 0 and 1 move on to the next entry, and index 2
                // finishes the sequence.
                if (currentVideo + 1 < videos.Length)
                {
                    switch (videos[currentVideo].type)
                    {
                        case VideoType.Video:
                            videos[currentVideo].player.gameObject.SetActive(false);
                            videoScreen.SetActive(false);
                            //black texture because HDR sometimes displays the video strangly
                            RenderTexture active = RenderTexture.active;
                            RenderTexture.active = rendTex;
                            GL.Clear(true, true, Color.black);
                            RenderTexture.active = active;
                            break;
                        case VideoType.UI:
                            videos[currentVideo].uiModule.HideUI(false);
                            break;
                        default:
                            break;
                    }

                    // Both flags are cleared before the delayed start, so Update idles through the
                    // gap between entries.
                    videoPlaying = false;
                    effectivelyPlaying = false;
                    currentVideo++;

                    MagicUtility.RunAfter(() =>
                    {
                        StartVideo();
                    }, betweenVideosTime, true, "");

                }
                else
                {
                    if (videos[currentVideo].type == VideoType.UI)
                    {
                        videos[currentVideo].uiModule.HideUI(false);
                    }

                    HideUI(false);

                    // Releases the texture's GPU memory once no further video will draw into it.
                    rendTex.Release();

                    OnVideoEnd?.Invoke();
                    videoPlaying = false;
                }
            }
        }
    }

    void Relaunch()
    {
        Start();
    }
}
