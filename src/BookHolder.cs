/*
 * Owns a character's book. It spawns the book from an asset, points it at the follow and attack
 * target objects, and marks the controller with bookTakenFlag. Attack commands go to the spawned
 * BookBehavior after the attack target is positioned from an explicit offset or a
 * BookTargetListData entry. On enable it subscribes to death and damage events to play the book's
 * death and hit animations, and it shows or hides the book's renderer along with the resting
 * weapon's book action.
 */
using Magic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class BookHolder : MagicBehavior, IOnEnable, IOnDisable
{
  public GenericInputHandler inputHandler;
  public DeathManager deathManager;
  public ClassicHealthManager healthManager;
  public RestingWeaponBehavior restBehaviour;

  public MagicAsset BookAsset;
  public GameObject booktarget;
  public GameObject bookAttack;
  public Flag bookTakenFlag;
  public BookHolderData bookHolderData;

  public BookBehavior AttachedBook { get { return bb; } }

  public bool DEBUG_SpawnBookOnStart;

  /// <summary>
  /// Set only by SpawnBook; the forwarding methods use it without a null check, so a book must be
  /// spawned first.
  /// </summary>
  private BookBehavior bb;

  private void Start()
  {
      if (DEBUG_SpawnBookOnStart)
          SpawnBook(booktarget.transform.position);
  }

  protected override void LinkAllDependencies()
  {
    if (inputHandler == null)
      inputHandler = controller.transform.root.GetComponentInChildren<GenericInputHandler>();

    if(deathManager == null)
      deathManager = controller.transform.root.GetComponentInChildren<DeathManager>();

    if (healthManager == null)
      healthManager = controller.transform.root.GetComponentInChildren<ClassicHealthManager>();

    if (restBehaviour == null)
      restBehaviour = controller.transform.root.GetComponentInChildren<RestingWeaponBehavior>();
  }

  public void SpawnBook(Vector2 position, bool addFlag = true)
  {
    var g = BookAsset.InstantiateAtPos(position, Quaternion.identity);
    // Item1 of the returned tuple is used as the spawned GameObject, and TryGetSpecificBehavior
    // fills bb from its controller.
    g.Item1.GetComponent<MagicCustomController>().TryGetSpecificBehavior(out bb);
    bb.BookTarget = booktarget;
    bb.BookAttackTarget = bookAttack;

    // The flag is added at most once; SetBookAttackPositionBehavior checks it before driving the
    // book.
    if (addFlag && !controller.ContainsFlag(bookTakenFlag))
      controller.AddFlag(bookTakenFlag);
  }

  public void StartAttack(int attackIndex, Vector2 customoffset = default)
  {
    // A zero offset means no offset, so passing Vector2.zero falls back to the list position for
    // attackIndex.
    if(customoffset != Vector2.zero)
    {
      bookAttack.transform.localPosition = customoffset;
    }
    else
        bookAttack.transform.localPosition = BookTargetListData.Instance.GetPosition(attackIndex);
    // attackIndex selects the rotation from BookTargetListData even when a custom offset is used.
    bb.StartAttack(attackIndex, bookHolderData.attackMovementSpeed, bookHolderData.attackTargetOffset, BookTargetListData.Instance.GetOffsetRotation(attackIndex));
  }

  public void StopAttack()
  {
    bb.StopAttack();
      // The rotation from StartAttack is cleared on every stop, even while a charge or channel
      // attack keeps running.
      bb.transform.rotation = Quaternion.Euler(0,0,0);
  }

    public void SetBookBehaviorParam(float maxtraveltime, bool startanimationwheninplace, bool lockuturnwhenspellstart, bool canbookmoveduringattak, float animationindex)
    {
        bb.SetParam(maxtraveltime, startanimationwheninplace, lockuturnwhenspellstart, canbookmoveduringattak, animationindex);
    }

    public void SetChargeAttackLoopParam(bool hasCargeAttack, int index, float looptime)
  { 
    bb.SetChargeAttack(hasCargeAttack, index, looptime);
  }
  
  public void SetChannelAttackLoopParam(bool hasChannelAttack, int index, float looptime)
  { 
    bb.SetChannelAttack(hasChannelAttack, index, looptime);
  }

  public void OnDeath(DeathManager deathManager)
  {
    if(bb)
      bb.Death();
  }

  public void HitReceive()
  {
    // The hit animation is skipped once life is 0 or less, which leaves the book to OnDeath.
    if (healthManager.CurrentLife > 0 && bb != null)
      bb.HitReceive();
  }

  public void OnEnableBehavior()
  {
    // No book is spawned on enable in the lobby, but the event subscriptions happen either way.
    if (!DALevelManager.Instance.IsInLobby())
    {
      SpawnBook(booktarget.transform.position);
    }

    deathManager.OnDeath += OnDeath;
    healthManager.OnReceiveDamage += HitReceive;
  }
    
  public void OnDisableBehavior()
  {
    deathManager.OnDeath -= OnDeath;
    healthManager.OnReceiveDamage -= HitReceive;
  }

  public bool BookUnlocked()
  {
    return true;
  }

  public void DisplayVisual()
  {
    AttachedBook.anim.GetCurrentRendererObject().SetActive(true);
    restBehaviour.CheckBookActionDisplay();
  }
  public void HideVisual()
  {
    AttachedBook.anim.GetCurrentRendererObject().SetActive(false);
    restBehaviour.DisableBookAction();
  }
}
