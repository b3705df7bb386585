/*
 * Runs a safe that opens once the player pays into it, in one of three modes: Anima, Boss or
 * Money. On enable it loads saved progress (anima spent, prismium spent, per-type open flags) from
 * artefact data slot 0 and subscribes to the input listener, and each press goes to the handler
 * for its mode. Anima mode only arms hold tracking: OnUpdate watches the first Rewired player's
 * Interact button and OnFixedUpdate adds up held time, and on release GiveAnima spends anima and
 * lights the slots. Money mode spends one collectible per press. Boss mode opens on the first
 * press, but hides itself if a matching boss event fires while it is still closed. Open saves the
 * open flag and plays an animation, while the item spawn happens separately in EffectiveSpawn,
 * which ArtefactSafeTimingHelper calls.
 */
using System.Collections.Generic;
using FMODUnity;
using Magic;
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class ArtefactSafeBehaviour : MagicBehavior, IOnUpdate, IOnFixedUpdate
{
    public enum SafeType
    {
        Anima,
        Boss,
        Money
    }

    public SafeType safeType;
    public MagicAsset itemToSpawn;
    public Transform spawnPos;

    public EjectionData ejectionData;

    //anima
    [FormerlySerializedAs("heldTime")] public float heldTimeNeededForRareAnima;
    /// <summary>
    /// Open threshold for givenAnimaAmount, where a rare anima counts 2 and a normal one counts 1.
    /// </summary>
    public int neededAnimaAmount;
    /// <summary>
    /// Overwritten from saved data on every enable, so an inspector value here does not last.
    /// </summary>
    public int givenAnimaAmount;
    public Color32 rareAnimaColor;
    public Color32 basicAnimaColor;

    //money
    public int neededPrismiumAmount;
    /// <summary>
    /// Overwritten from saved prismium spent on enable; it goes up by one per paid press.
    /// </summary>
    public int givenPrismiumAmount;

    //boss
    [GameRunEvent] public string gameRunEvent;
    public GameAction[] actionsOnSuccessfulInputPress;

    /// <summary>
    /// The three slot arrays are run by UpdateAnimaSlots, and only when a payment actually spent
    /// anima.
    /// </summary>
    [Space] public GameAction[] OnSuccesfulInputFirstSlot;
    public GameAction[] OnSuccesfulInputSecondSlot;
    public GameAction[] OnSuccesfulInputThirdSlot;
    public GameAction[] actionsOnOpen;
    public GameAction[] actionsOnCannotOpen;

    public GameRunEventFilterData.EFilterBehavior filterBehavior =
        GameRunEventFilterData.EFilterBehavior.AllMustValidate;

    public List<GameRunEventFilterData> eventFilters = new();

    /// <summary>
    /// Shared saved record that is changed alongside the local counters, so progress and open state
    /// survive a disable or re-enable.
    /// </summary>
    private DeathApPlayerData.ArtefactsData artefactsData;

    //open
    private bool isOpen;
    /// <summary>
    /// Set by ActivateAnima and cleared on release; the update methods do nothing while it is
    /// false.
    /// </summary>
    private bool checkHolding;
    private bool isHolding;
    private float heldTime;
    private UserControllableSimple user;

    [Header("UI")] public TextMeshProUGUI title;
    public TextMeshProUGUI desc;
    [I2Term] public string titleTerm;
    [I2Term] public string descTerm;
    public GameObject animaOrnaments;
    public SpriteRenderer animaSlot1;
    public SpriteRenderer animaSlot2;
    public SpriteRenderer animaSlot3;
    public GameObject bossOrnaments;
    public GameObject moneyOrnaments;

    public InputListener inputListener;
    public CheapControllerAnimation controllerAnimation;
    public Animator infoWindowAnim;
    public bool debugMode;

    private void OnEnable()
    {
        // Unless debugMode is set, the whole controller stays inactive until the time boss has
        // been beaten, and it returns before subscribing to input.
        if (!debugMode && !PersistentGameData.instance.allData.hasBeattenTimeBoss)
        {
            controller.gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        inputListener.toRunOnPress += Activate;
        inputListener.toRunOnPlayerNear += Near;
        inputListener.toRunOnPlayerLeave += Far;

        if (artefactsData == null)
        {
            // Fetched only once and then cached, always from slot 0.
            artefactsData = DeathApPlayerData.Instance.GetArtefactData(0);
        }

        PlayerSpawner.GetFirstPlayer();

        givenAnimaAmount = artefactsData.animaSpent;
        givenPrismiumAmount = artefactsData.prismiumSpent;
        // Indexed by the enum ordinal: Anima 0, Boss 1, Money 2.
        isOpen = artefactsData.isOpen[(int)safeType];

        if (isOpen)
        {
            // An already opened safe disables its input listener, just as Open does.
            inputListener.enabled = false;
        }

        // The third argument is true to register and false to unregister, as in OnBossStart and
        // OnDisable.
        if (safeType == SafeType.Boss)
            GameRunManager.singleton.RegisterOnGameRunEvent(gameRunEvent, OnBossStart, true);

        ArtSetup();
        UISetup();
    }

    public void OnBossStart(GameRunEvent evt)
    {
        // When the event passes the filters and the safe is still closed, the controller is
        // deactivated and the callback removed, so a closed boss safe disappears once the boss
        // starts.
        if (GameRunEventUtils.ValidateFilters(evt, eventFilters, filterBehavior, null))
        {
            if (!isOpen)
            {
                controller.gameObject.SetActive(false);
                GameRunManager.singleton.RegisterOnGameRunEvent(gameRunEvent, OnBossStart, false);
            }
        }
    }

    private void OnDisable()
    {
        if (safeType == SafeType.Boss)
            GameRunManager.singleton.RegisterOnGameRunEvent(gameRunEvent, OnBossStart, false);

        inputListener.toRunOnPress -= Activate;
        inputListener.toRunOnPlayerNear -= Near;
        inputListener.toRunOnPlayerLeave -= Far;
    }

    public void ArtSetup()
    {
        switch (safeType)
        {
            case SafeType.Anima:
                animaOrnaments.SetActive(true);
                bossOrnaments.SetActive(false);
                moneyOrnaments.SetActive(false);
                UpdateAnimaSlots(false);
                break;
            case SafeType.Boss:
                animaOrnaments.SetActive(false);
                bossOrnaments.SetActive(true);
                moneyOrnaments.SetActive(false);
                break;
            case SafeType.Money:
                animaOrnaments.SetActive(false);
                bossOrnaments.SetActive(false);
                moneyOrnaments.SetActive(true);
                break;
        }

        if (isOpen)
        {
            // Restores the opened look when the safe loads already open.
            controllerAnimation.Animator.SetBool("IsOpen", true);
        }
    }

    public void UISetup()
    {
    }


    public void Activate(UserControllableSimple userControllableSimple)
    {
        // Stored so GiveAnima can read the anima manager from this user's controller after the
        // button is released.
        user = userControllableSimple;

        switch (safeType)
        {
            case SafeType.Anima:
                ActivateAnima();
                break;
            case SafeType.Boss:
                ActivateBoss();
                break;
            case SafeType.Money:
                ActivateMoney();
                break;
        }
    }

    public void Near(UserControllableSimple userControllableSimple)
    {
        infoWindowAnim.Play("Display");
    }

    public void Far(UserControllableSimple userControllableSimple)
    {
        infoWindowAnim.Play("Hide");
    }

    /// <summary>
    /// Slots light up at 1, 3 and 5 given, and each uses the basic color only when the amount
    /// equals its threshold exactly. For example, 4 given (normal then rare) colors slot 1 basic
    /// and slot 2 rare. Slot 1 actions run only below 3, slot 2 actions only below 5, and slot 3
    /// actions at 5 or more, so going from 2 to 4 runs only the second-slot actions.
    /// </summary>
    public void UpdateAnimaSlots(bool doGameActions)
    {
        if (givenAnimaAmount > 0)
        {
            animaSlot1.gameObject.SetActive(true);
            animaSlot1.color = givenAnimaAmount == 1 ? basicAnimaColor : rareAnimaColor;

            if (givenAnimaAmount < 3 && doGameActions)
            {
                foreach (var item in OnSuccesfulInputFirstSlot)
                {
                    item.Action(this);
                }
            }
        }
        else
        {
            animaSlot1.gameObject.SetActive(false);
        }

        if (givenAnimaAmount >= 3)
        {
            animaSlot2.gameObject.SetActive(true);
            animaSlot2.color = givenAnimaAmount == 3 ? basicAnimaColor : rareAnimaColor;

            if (givenAnimaAmount < 5 && doGameActions)
            {
                foreach (var item in OnSuccesfulInputSecondSlot)
                {
                    item.Action(this);
                }
            }
        }
        else
        {
            animaSlot2.gameObject.SetActive(false);
        }

        if (givenAnimaAmount >= 5)
        {
            animaSlot3.gameObject.SetActive(true);
            animaSlot3.color = givenAnimaAmount == 5 ? basicAnimaColor : rareAnimaColor;

            if (doGameActions)
                foreach (var item in OnSuccesfulInputThirdSlot)
                {
                    item.Action(this);
                }
        }
        else
        {
            animaSlot3.gameObject.SetActive(false);
        }
    }

    public void ActivateAnima()
    {
        // Nothing is spent here; the payment happens when OnUpdate sees the button released.
        checkHolding = true;
        isHolding = true;
    }

    public void GiveAnima(float timeHeld)
    {
        // Charged holds prefer rare anima and uncharged holds prefer normal anima, and each falls
        // back to the other kind before CannotOpen runs.
        bool isCharged = timeHeld >= heldTimeNeededForRareAnima;
        bool shouldProgress = false;

        user.controller.TryGetSpecificBehavior(out AnimaManager animaManager);
        if (animaManager)
        {
            // Set whenever an anima manager is found, even if nothing ends up being paid.
            controllerAnimation.Animator.SetBool("Unglitched", true);

            if (isCharged)
            {
                if (animaManager.RareAnimaCount > 0)
                {
                    givenAnimaAmount += 2;
                    artefactsData.animaSpent +=2;
                    animaManager.RareAnimaCount -= 1;
                    shouldProgress = true;
                }
                else if (animaManager.AnimaCount > 0)
                {
                    givenAnimaAmount++;
                    artefactsData.animaSpent++;
                    animaManager.AnimaCount -= 1;
                    shouldProgress = true;
                }
                else
                {
                    CannotOpen();
                }
            }
            else
            {
                if (animaManager.AnimaCount > 0)
                {
                    givenAnimaAmount++;
                    artefactsData.animaSpent++;
                    animaManager.AnimaCount -= 1;
                    shouldProgress = true;
                }
                else if (animaManager.RareAnimaCount > 0)
                {
                    givenAnimaAmount += 2;
                    artefactsData.animaSpent+=2;
                    animaManager.RareAnimaCount -= 1;
                    shouldProgress = true;
                }
                else
                {
                    CannotOpen();
                }
            }

            animaManager.RefreshDisplay();
            // The slot visuals always refresh, but the slot actions run only if something was
            // spent.
            UpdateAnimaSlots(shouldProgress);

            // Uses >= so an overshoot still opens, for example 4 plus a rare 2 gives 6 when 5 is
            // needed.
            if (givenAnimaAmount >= neededAnimaAmount)
            {
                Open();
            }
        }
        else
        {
            MagicDebug.DebugLogError("Could not find anima manager on player", null);
            CannotOpen();
        }
    }

    public void ActivateBoss()
    {
        foreach (var gameAction in actionsOnSuccessfulInputPress)
        {
            gameAction.Action(this);
        }

        // Opens on the first press with no cost and unregisters the boss event, so the safe can no
        // longer be hidden by it.
        Open();
        GameRunManager.singleton.RegisterOnGameRunEvent(gameRunEvent, OnBossStart, false);
    }

    public void ActivateMoney()
    {
        // Each press needs at least one collectible of the queried kind and spends exactly one;
        // with 3 needed, the safe opens on the third paid press.
        if (PlayerData.instance.GetCollectibleCount(0, 1) > 0)
        {
            PlayerData.instance.SpendCollectible(0, 1, 1);
            givenPrismiumAmount++;
            artefactsData.prismiumSpent++;

            // Runs on every paid press, not only the one that opens the safe.
            foreach (var gameAction in actionsOnSuccessfulInputPress)
            {
                gameAction.Action(this);
            }

            if (givenPrismiumAmount >= neededPrismiumAmount)
            {
                Open();
            }
        }
        else
        {
            CannotOpen();
        }
    }

    private void CannotOpen()
    {
        foreach (var gameAction in actionsOnCannotOpen)
        {
            gameAction.Action(this);
        }
    }

    /// <summary>
    /// Only marks the safe open and animates it; the artefact appears later through EffectiveSpawn.
    /// </summary>
    private void Open()
    {
        isOpen = true;
        // Written to the saved record so the next OnEnable restores the safe as open.
        artefactsData.isOpen[(int)safeType] = true;

        ChooseCorrectAnim();
        inputListener.enabled = false;
        infoWindowAnim.Play("Hide");
    }

    public void EffectiveSpawn()
    {
        // Takes the object from the pool at spawnPos, ejects it when it has an EjectionManager,
        // and then runs the open actions.
        GameObject artefact = PoolManager.InstantiateAtPos(itemToSpawn, spawnPos.position,
            Quaternion.identity).Item1;

        artefact.GetComponent<MagicCustomController>().TryGetSpecificBehavior(out EjectionManager ejectionManager);
        if (ejectionManager != null)
        {
            ejectionManager.basicEjection(ejectionData.ejectionDirection, ejectionData.ejectionForce,
                ejectionData.ejectionTime, ejectionData.ejectionCurve, ejectionData.ejectionFreeze,
                ejectionData.ejectionPriority);
        }

        foreach (var gameAction in actionsOnOpen)
        {
            gameAction.Action(this);
        }


    }

    private void ChooseCorrectAnim()
    {
        // Picks the trigger name that matches the safe type.
        switch (safeType)
        {
            case SafeType.Anima:
                controllerAnimation.Animator.SetTrigger("OpenAnima");
                break;
            case SafeType.Boss:
                controllerAnimation.Animator.SetTrigger("OpenBoss");
                break;
            case SafeType.Money:
                controllerAnimation.Animator.SetTrigger("OpenMoney");
                break;
        }
    }

    protected override void LinkAllDependencies()
    {
        // Falls back to searching the controller's children when the field is not assigned in the
        // inspector.
        if (inputListener == null)
        {
            inputListener = controller.GetComponentInChildren<InputListener>();
        }

        if (controllerAnimation == null)
        {
            controllerAnimation = controller.GetComponentInChildren<CheapControllerAnimation>();
        }
    }

    public void OnFixedUpdate()
    {
        if (safeType != SafeType.Anima)
            return;

        if (!checkHolding)
            return;

        // Time adds up only while the safe is armed and the button counts as held, and it is reset
        // after each payment.
        if (isHolding)
        {
            heldTime += Time.fixedDeltaTime;
        }
    }

    public void OnUpdate()
    {
        if (safeType != SafeType.Anima)
            return;

        if (!checkHolding)
            return;

        // Reads only the first Rewired player, whichever user pressed, and the listener stays off
        // for the whole hold.
        if (ReInput.players.Players[0].GetButton(RewiredActions.Interact))
        {
            isHolding = true;

            inputListener.enabled = false;
        }

        // ActivateAnima already set isHolding, so if the button is up on the first check, the
        // payment happens immediately with whatever time has built up.
        if (isHolding && !ReInput.players.Players[0].GetButton(RewiredActions.Interact))
        {
            isHolding = false;
            // Held time is passed to GiveAnima before the reset, and the listener comes back only
            // if that payment did not open the safe.
            GiveAnima(heldTime);
            heldTime = 0f;
            checkHolding = false;

            if (!isOpen)
                inputListener.enabled = true;
        }
    }
}
