using Magic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System.Collections.Generic;
using UnityEngine;

public class BubbleDialogBehaviour : NPCDialogBehaviour
{
	/// <summary>
	/// Links a speaker's data to the transform the bubble tail points at and to the side the bubble
	/// sits on; GetSpeakerPosition matches entries by the data's name.
	/// </summary>
	[System.Serializable]
	public class SpeakerPosition
    {
		public CharacterDialogData 			speakerData;
		public Transform					position;
		public BubbleDialogUI.Side			side = BubbleDialogUI.Side.LEFT;
	}

	public GameObject 						bubblesHolder;
	public MagicAsset						bubblePrefab;
	/// <summary>
	/// Vertical target of the newest bubble; older bubbles are placed above it by adding the sizes
	/// of the bubbles that came after them.
	/// </summary>
	public float							startingHeight			= 50.0f;
	public float 							offsetBetweenBubbles;

	/// <summary>
	/// Once the last line's timer passes zero, the dialog ends only when the timer drops below
	/// minus this value. For example, a 3 s bubble duration and a 2 s delay keep the last bubble up
	/// for 5 s unless skip is pressed.
	/// </summary>
	public float							delayBeforeCloseDialog  = 2.0f;

	public float							defaultBubbleDuration;

	/// <summary>
	/// Maximum number of bubbles kept in the queue; when a new bubble goes over this limit, the
	/// oldest one is hidden.
	/// </summary>
	public int								maxBubbleDisplay		= 3;
	public GameAction[]						onOpenBubbleAction;

	public Transform 						cameraInfluence;
	private InfluenceTarget				    influence;

	/// <summary>
	/// Set by ForceStopDialog so that OnDialogEnd hides the bubbles instantly; OnDialogEnd resets
	/// it to false afterwards.
	/// </summary>
	public bool HideInstantBubble { get; set; } = false;


	public List<SpeakerPosition>			speakersPositions = new List<SpeakerPosition>();

	/// <summary>
	/// Visible bubbles, oldest first, so the bubble at the head of the queue is the one trimmed.
	/// </summary>
	Queue<BubbleDialogUI>					currentDialogBubble = new Queue<BubbleDialogUI>();

	/// <summary>
	/// Index into CurrentDialog.dialogLinesData.dialogLines of the line being shown.
	/// </summary>
	int										currentDialogIndex;
	BubbleDialogUI							lastDialogBubble;

	float									timer;
	bool									lastFrameSkippedPressed;

    #region Unity Functions

    private void Awake()
    {
		// Loads the bubble prefab in advance and keeps it loaded for the pooled instantiations in
		// AddDialogLine.
		if(bubblePrefab != null)
			ResourceLoader.singleton.LoadSingle(bubblePrefab, synchronize: false, callback: null, keepLoaded: true);
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Changes only the time left on the current bubble; the next line resets the timer to
    /// defaultBubbleDuration.
    /// </summary>
    public void UpdateCurrentBubbleTimer(float newTimer)
    {
       timer = newTimer;
    }

    /// <summary>
    /// Changes both the current bubble's remaining time and the duration given to every later line.
    /// </summary>
    public void UpdateDefaultBubbleTimer(float newTimer)
    {
        timer = newTimer;
		defaultBubbleDuration = newTimer;
    }

    public void UpdateEndBubbleTimer(float newTimer)
    {
        delayBeforeCloseDialog = newTimer;
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Creates and lays out the bubble for one line. If the holder or the line is null, or if no
    /// bubble can be instantiated, it returns without adding anything and leaves the timer
    /// unchanged.
    /// </summary>
    void AddDialogLine(DialogLine dialogLine)
    {
        try
        {
            if (bubblesHolder == null || dialogLine == null)
                return;

            // Item1 of the pool result is the instantiated GameObject; it is null if instantiation
            // failed.
            var newDialog = PoolManager.Instantiate(bubblePrefab, bubblesHolder.transform);
            if (newDialog.Item1 == null)
                return;

            var bubble = newDialog.Item1.GetComponent<BubbleDialogUI>();
            if (!bubble)
                return;

            //Disable input from last bubble
            if (lastDialogBubble != null)
            {
                // Only the newest bubble keeps a skip button and a tail.
                lastDialogBubble.EnableSkipButton(false);
                lastDialogBubble.EnableAppendice(false);
            }
            lastDialogBubble = bubble;

			//Set Speaker
			bubble.speaker = null;

			//Set Info
			bubble.SetInfo(dialogLine);

			//Set speaker
			SpeakerPosition position = GetSpeakerPosition(dialogLine.speaker.speakerData);
            // A speaker with no registered position gets a bubble with no tail.
            if (position != null)
                bubble.SetSpeaker(position.position.gameObject, position.side);
            else
                bubble.EnableAppendice(false);

            //Handle skip button
            bubble.EnableSkipButton(dialogManager != null ? dialogManager.canSkipDialog : true);

            //Enable speech bubble
            bubble.transform.localScale = Vector3.one;
            bubble.DisplayUI(false);
            // Moving the bubble last among its siblings draws it above the older bubbles.
            bubble.transform.SetAsLastSibling();

			//Execute onBubbleAction
			if (onOpenBubbleAction != null)
				onOpenBubbleAction.Execute(this);

			if (currentDialogBubble != null)
			{
				//Pile new dialog
				currentDialogBubble.Enqueue(bubble);
				// After one enqueue the count can be over the limit by at most one, so a single
				// dequeue is enough.
				if (currentDialogBubble.Count > maxBubbleDisplay)
				{
					BubbleDialogUI bub = currentDialogBubble.Dequeue();
					bub.HideUI(false);
				}

				//Update positions
				Canvas.ForceUpdateCanvases();
				// The canvases are updated first so that each BubbleSize reflects the current text
				// height. For each bubble, the inner loop adds the sizes of every bubble enqueued
				// after it. With sizes 100, 80 and 120 from oldest to newest and a startingHeight
				// of 50, the targets are 250, 170 and 50.
				foreach (var bub in currentDialogBubble)
				{
					float vOffset = startingHeight;

					//Add size of every bubble upper to the offset
					var currentBubbleReached = false;
					foreach (var uBub in currentDialogBubble)
					{
						if (uBub == bub)
							currentBubbleReached = true;
						else if (currentBubbleReached)
							vOffset += uBub.BubbleSize;

					}
					// BubbleDialogUI.Update eases the bubble toward this height instead of
					// snapping it there.
					bub.verticalTarget = vOffset;

				}
			}

			// Each new line starts with the full default duration.
			timer = defaultBubbleDuration;
		}
        catch(System.Exception e)
        {
            MagicDebug.DebugLogError("AddDialogLine error : ");
            MagicDebug.DebugLogException(e);
        }
    }

    /// <summary>
    /// Runs only while a dialog is in progress. It reads skip input from the first spawned player
    /// and lets the line advance when the timer goes below zero or skip is pressed.
    /// </summary>
    public void Update()
    {
        if (!DialogInProgress)
            return;

        if (PlayerSpawner.AtLeastOneSpawnedPlayer())
        {

            int skipInput = SkipInput;
            // When the menu input is active, Validate is swapped for UIXMenu so the same
            // press is not read twice.
            if (SkipInput == DA_InputType.Validate)
            {
                if (DAPauseManager.menuInputActivated)
                    skipInput = DA_InputType.UIXMenu;
            }
            // When skipping is not allowed, this stays false, so only the timer can move the
            // dialog forward.
            lastFrameSkippedPressed = CanSkipDialog ? PlayerSpawner.GetFirstPlayer().inputHandler.GetInputValue(skipInput) : false;
        }
        timer -= Time.deltaTime;
        if (timer < 0 || lastFrameSkippedPressed)
        {
            OnBubbleTimerEndOrSkipped();
        }
    }

    /// <summary>
    /// Called on every frame in which the timer is negative or skip is pressed. After the last
    /// line, it keeps stopping that line's actions on each such frame until the closing delay has
    /// passed.
    /// </summary>
    void OnBubbleTimerEndOrSkipped()
    {
        //Stop the actions of the current line
        if (currentDialogIndex >= 0)
        {
            var currentPlayingDialog = DialogManager.singleton.CurrentPlayingDialog;
            var speakerAnimator = currentPlayingDialog == null ? null : currentPlayingDialog.GetSpeakerAnimatorForLine(
                CurrentDialog.dialogLinesData.dialogLines[currentDialogIndex]);
            // The line's actions are stopped on the speaker's animator when the line has one, and
            // on this component otherwise.
            MonoBehaviour actionsOwner = this;
            if (speakerAnimator != null)
                actionsOwner = speakerAnimator.animator;
            CurrentDialog.dialogLinesData.dialogLines[currentDialogIndex].updatableActions?.StopAll(actionsOwner);
        }


        //Next Line
        if (currentDialogIndex + 1 < CurrentDialog.dialogLinesData.dialogLines.Count)
        {
            // The index is incremented first, so index minus one is the line that just finished
            // and the index itself is the line that begins.
            currentDialogIndex++;
            OnNextLine(CurrentDialog.dialogLinesData.dialogLines[currentDialogIndex - 1], CurrentDialog.dialogLinesData.dialogLines[currentDialogIndex]);
            AddDialogLine(CurrentDialog.dialogLinesData.dialogLines[currentDialogIndex]);
            return;
        }
        //Dialog End
        else if (timer < -delayBeforeCloseDialog || lastFrameSkippedPressed)
        {
            // A null next line tells OnNextLine that the last line has finished before the dialog
            // ends.
            OnNextLine(CurrentDialog.dialogLinesData.dialogLines[currentDialogIndex], null);
            OnDialogEnd();
        }
    }

	public override void ForceStopDialog()
	{
		// Makes OnDialogEnd, which runs through the base stop, hide the bubbles instantly instead
		// of animating them.
		HideInstantBubble = true;
		base.ForceStopDialog();
	}

	protected override void OnDialogStart()
    {
        if (CurrentDialog == null)
        {
            OnDialogEnd();
            return;
        }

        // External influence
        if (CurrentDialog.useCameraInfluence)
        {
            // The instance is kept in a field so that OnDialogEnd removes the same influence it
            // added here.
            influence = new InfluenceTarget()
            {
                influenceTarget = cameraInfluence,
                influence = 1
            };
            MainCamera.Cam.AddInfluence(influence);
        }

        //First line
        currentDialogIndex = 0;
        // A null previous line marks the start of the dialog for OnNextLine.
        OnNextLine(null, CurrentDialog.dialogLinesData.dialogLines[currentDialogIndex]);
        AddDialogLine(CurrentDialog.dialogLinesData.dialogLines[currentDialogIndex]);
    }

    protected override void OnDialogEnd()
    {
        //Camera Influence
        if (CurrentDialog != null && CurrentDialog.useCameraInfluence)
        {
            // This runs before base.OnDialogEnd so that CurrentDialog is still readable.
            MainCamera.Cam.RemoveInfluence(influence);
        }

        // The ended dialog's bubbles are taken first, so a dialog started from its end event
        // keeps its own.
        BubbleDialogUI[] endedBubbles = currentDialogBubble.ToArray();
        currentDialogBubble.Clear();
        lastDialogBubble = null;
        base.OnDialogEnd();
        //Remove all bubbles
        foreach (var bub in endedBubbles)
        {
            // Hidden instantly after a forced stop, and with the normal hide otherwise.
            bub.HideUI(HideInstantBubble);
        }
		HideInstantBubble = false;
    }

    /// <summary>
    /// Returns the first entry whose speaker data has the same name as the given speaker, or null
    /// when there is no match or when either side is null.
    /// </summary>
    protected SpeakerPosition GetSpeakerPosition(CharacterDialogData speaker)
    {
        foreach(var position in speakersPositions)
        {
            if (position.speakerData != null && speaker != null && position.speakerData.name == speaker.name)
                return position;
        }
        return null;
    }

    #endregion

}
