/*
 * A single selectable node of a transform view, bound by ForgeTransformWeaponUI through SetupNode
 * to one ScytheTransformInfo and one level. Selecting the node sets its animator flag and reports
 * back through ChangeSelection. UpdateVisual dims the node unless it is the current weapon or
 * MainUI says it can transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForgeWeaponNodeUI : MonoBehaviour
{
    public Button button;
    public RectTransform rectTransform;
    public Image weaponIcon;
    public CanvasGroup weaponIconCanvasGrp;
    public Animator animator;
    public GameObject[] levelVisual;
    public GameObject currentWeapon;
    public GameObject disableVisual;

    #region Public Properties
    public ForgeTransformWeaponUI MainUI { get; set; }
    #endregion

    /// <summary>
    /// Ignored until SetupNode has set MainUI, and while the pause menu disables input.
    /// </summary>
    public void OnSelectNode()
    {
        if (MainUI == null || MainUI.forgeUI.pauseMenu.DisableInput)
            return;

        animator.SetBool("Selected", true);

        MainUI.ChangeSelection(this);
    }


    public void UnSelectNode()
    {
        animator.SetBool("Selected", false);
    }

    public ForgeSettings.ScytheTransformInfo TransformationInfo { get; private set; }
    public int TransformationLevel { get; private set; }

    internal void SetupNode(ForgeSettings.ScytheTransformInfo scytheTransformInfo, 
                            int level,
                            PlayerMeleeFightComponent fight,
                            ForgeTransformWeaponUI forgeTransformWeaponUI)
    {
        this.MainUI = forgeTransformWeaponUI;
        this.TransformationInfo = scytheTransformInfo;
        this.TransformationLevel = level;
        // Only the levelVisual entry whose index equals level is shown; a level outside the array
        // shows none.
        for (var i = 0; i < levelVisual.Length; i++)
        {
            levelVisual[i].SetActive(level == i);
        }
        // The sprite becomes null when the attack set group or its description is missing.
        weaponIcon.sprite = fight.GetAttackSetGroup(scytheTransformInfo.scytheFlag)?.inGameDescription?.inGameIcon;
        UpdateVisual();

    }

    /// <summary>
    /// A node without TransformationInfo is drawn disabled. Otherwise it is dimmed to 0.25 alpha
    /// only when it is neither the current weapon nor transformable.
    /// </summary>
    internal void UpdateVisual()
    {
        if (TransformationInfo == null)
        {
            weaponIconCanvasGrp.alpha = 0.25f;
            disableVisual.SetActive(true);
            return;
        }
        var isCurrentWeapon = TransformationInfo.levelInfo[TransformationLevel].isCurrentWeapon;
        bool transformable = MainUI.CanTransform(TransformationInfo, TransformationLevel);
       
        currentWeapon.SetActive(isCurrentWeapon);
        if (!isCurrentWeapon && !transformable)
        {
            weaponIconCanvasGrp.alpha = 0.25f;
            disableVisual.SetActive(true);
        }
        else
        {
            weaponIconCanvasGrp.alpha = 1;
            disableVisual.SetActive(false);
        }
    }

    /// <summary>
    /// Asks TransformationInfo directly, whereas UpdateVisual asks MainUI.
    /// </summary>
    public bool CanTransform()
    {
        return TransformationInfo.CanTransform(TransformationLevel);
    }
}
