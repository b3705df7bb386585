/*
 * Runs an interactable that trades one of the player's anima for a weighted random reward. A press
 * from the InputListener checks the player's AnimaManager, spends the anima, hides the info UI and
 * schedules StartRoulette and EndRoulette with Invoke. EndRoulette draws a loot entry, runs its
 * reward and feedback actions, sets the animator reward parameters and shows the UI again if a
 * player is still in range. isGivingItem blocks presses and the near prompt from the press until
 * EndRoulette. Callbacks are subscribed on enable and removed on disable.
 */
using UnityEngine;
using Magic.UI;
using Magic.Helpers;

public class AnimaBoost : MagicBehavior, IOnEnable, IOnDisable
{
    #region Variables
    [Header("Links")]
    public CheapControllerAnimation anim;
    public InputListener inputListener;
    public SpriteRenderer iconAnimaBoostSprite;
    public UIModule infoModule;
    public Animator infoUIAnimator;

    [Header("Data")]
    public AnimaBoostData data;

    /// <summary>
    /// Hashed once per instance so the animator calls below skip string lookups.
    /// </summary>
    private int END_ROULETTE_TRIGGER = Animator.StringToHash("ObjectSelected");
    private int REWARD_TYPE = Animator.StringToHash("RewardType");

    private AnimaManager playerAnimaManager;
    /// <summary>
    /// Created in OnEnableBehavior, seeded with the instance ID. GetRandomIndex relies on it, so
    /// draws can only happen after enable.
    /// </summary>
    private MDSRandom random;

    private bool isGivingItem = false;
    #endregion

    #region Input Callbacks
    private void OnInputPressed(UserControllableSimple controller)
    {
        if (isGivingItem)
            return;

        if (playerAnimaManager == null)
        {
            // The AnimaManager comes from the first user who presses and is then cached for later
            // presses.
            controller.controller.TryGetSpecificBehavior<AnimaManager>(out playerAnimaManager);
        }

        if (playerAnimaManager && playerAnimaManager.AnimaCount > 0)
        {
            inputListener.enabled = playerAnimaManager.AnimaCount > 0;
            Invoke("StartRoulette", data.delayBeforeStartRoulette);
            // EndRoulette fires after the same start delay plus a random length taken between
            // minMaxRouletteTime.x and .y. For example, a delay of 1 and a range of (2, 4) ends
            // the roulette 3 to 5 seconds after the press.
            Invoke("EndRoulette", data.delayBeforeStartRoulette + Random.Range(data.minMaxRouletteTime.x, data.minMaxRouletteTime.y));

            data.toDoWhenPressButton.Execute(this);
            playerAnimaManager.TransformAnima(false, this);
            playerAnimaManager.RefreshDisplay();
            isGivingItem = true;
            // The prompt is hidden for the whole roulette. ReenableInput brings it back.
            this.infoModule.HideUI();
        }
        else
        {
            // Reached when no AnimaManager was found or the player holds no anima. The press then
            // only plays the refusal feedback.
            data.NoEnoughtAnima.Execute(this);
            this.infoUIAnimator.SetTrigger("CantBuy");
        }
    }
    #endregion

    #region Anim Events
    private void StartRoulette()
    {
        anim.PlayAnim(data.RouletteAnimName);
        data.toDoStartAnima.Execute(this);
        data.updatableRouletteActions.StartAll(this);
    }

    private void EndRoulette()
    {
        data.toDoEndRoulette.Execute(this);
        data.updatableRouletteActions.StopAll(this);
        int index = GetRandomIndex();
        // Reward actions run on the player's AnimaManager, while feedback actions run on this
        // object.
        data.possibleLoot[index].rewardActions.Execute(playerAnimaManager);
        data.possibleLoot[index].feedbackActions.Execute(this);

        anim.SetFloat(REWARD_TYPE, data.possibleLoot[index].indexAnim);
        anim.SetTriggerAndReset(END_ROULETTE_TRIGGER, 0.1f);

        ReenableInput();
    }

    /// <summary>
    /// The UI is shown again only while a player is still inside the listener's zone, since the
    /// press hid it.
    /// </summary>
    private void ReenableInput()
    {
        this.isGivingItem = false;
        if (this.inputListener.GetPlayerInZoneCount() > 0)
        {
            this.infoModule.DisplayUI();
        }
    }
    #endregion

    #region Probability
    /// <summary>
    /// Walks the running total of weights and returns the first entry whose total exceeds the drawn
    /// value. With weights 1 and 3 and a draw of 2, the totals are 1 then 4, so index 1 is
    /// returned.
    /// </summary>
    private int GetRandomIndex()
    {
        int value = random.GetRandomInt(0, data.totalWeight);
        int currentValue = 0;

        for (int i = 0; i < data.possibleLoot.Count; ++i)
        {
            currentValue += data.possibleLoot[i].weight;

            if (value < currentValue)
                return i;
        }

        // Reached when the draw is not below the summed weights, for example when totalWeight is
        // larger than that sum. The last entry then takes the remainder.
        return data.possibleLoot.Count - 1;
    }

    #endregion

    #region Behavior
    public void OnEnableBehavior()
    {
        if (inputListener != null)
        {
            inputListener.toRunOnPress += OnInputPressed;
            inputListener.toRunOnPlayerNear += Near;
            inputListener.toRunOnPlayerLeave += Far;
        }

        random = new MDSRandom(true, GetInstanceID());

        anim.PlayAnim("Idle");
    }

    public void OnDisableBehavior()
    {
        if (inputListener != null)
        {
            inputListener.toRunOnPress -= OnInputPressed;
            inputListener.toRunOnPlayerNear -= Near;
            inputListener.toRunOnPlayerLeave -= Far;
        }
    }

    /// <summary>
    /// Fills links left empty in the inspector from the controller's children.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        if (anim == null)
        {
            anim = this.controller.GetComponentInChildren<CheapControllerAnimation>();
        }

        if (inputListener == null)
        {
            inputListener = this.controller.GetComponentInChildren<InputListener>();
        }

    }
    #endregion

    /// <summary>
    /// The prompt is shown only when no roulette is running, so it stays hidden during the reward
    /// sequence.
    /// </summary>
    public void Near(UserControllableSimple user)
    {
        if(!this.infoModule.IsDisplay && !isGivingItem)
        {
            this.infoModule.DisplayUI();
        }
    }

    public void Far(UserControllableSimple user)
    {
        if (this.infoModule.IsDisplay)
        {
            this.infoModule.HideUI();
        }
    }
}
