/*
 * One selectable card in an elevator menu, showing a chunk or a world with an icon, a background
 * colour and a localized title. The setup methods fill in the visuals and decide whether the card
 * is active. The owning ElevatorSelectionUI stores itself in MainUI, and the UI event callbacks
 * report selection and validation back to it. Every event handler returns at once while the menu
 * has input disabled.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ElevatorSelectionCardUI : MonoBehaviour
{
    public enum SelectionType
    {
        Chunk,
        World
    }

    #region Properties
    public SelectionType SelType { get; private set; }
    public Image icon;
    public Localize title;
    public Animator animator;

    public ElevatorSelectionUI MainUI { get; set; }

    /// <summary>
    /// Only the chunk-data overload of SetupChunk assigns this; the level menu reads it back when a
    /// card is validated.
    /// </summary>
    public LevelChunkData.GenDescriptorInfo GenDescInfo { get; set; }

    public Image background;
    public Localize effectText;
    public Sprite disableSprite;
    private bool isDisable;
    public bool IsDisable { get => isDisable; private set => isDisable = value; }
    /// <summary>
    /// Position in the owning menu's option list, used to map the card back to its chunk or level
    /// on validation.
    /// </summary>
    public int Index { get; set; }
    #endregion

    #region Functions
    public void SetupChunk(LevelChunkData chunkData, LevelChunkData.GenDescriptorInfo selectedGenDesc)
    {
        SelType = SelectionType.Chunk;
        IsDisable = false;
        // The icon, colour and title depend on the chosen descriptor as well as the chunk.
        ChunkCategoryList.ChunkInfo visualCat = chunkData.GetVisualChunkCat(selectedGenDesc);
        icon.sprite = visualCat.icon;
        background.color = visualCat.bgColor;
        // The title is optional; a card without a Localize component skips it.
        if (title)
        {
            title.Term = chunkData.GetChunkName(selectedGenDesc);
        }
        GenDescInfo = selectedGenDesc;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Setup from a category key; an empty name falls back to the category's in-game name.
    /// GenDescInfo keeps whatever value it had before.
    /// </summary>
    public void SetupChunk(string category, string name = "")
    {
        SelType = SelectionType.Chunk;
        IsDisable = false;
        ChunkCategoryList.ChunkInfo visualCat = ChunkCategoryList.Instance.GetChunk(category);
        icon.sprite = visualCat.icon;
        if (title)
        {
            if (name == "")
                title.Term = visualCat.ingameName;
            else
                title.Term = name;
        }

        background.color = visualCat.bgColor;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns whether the world can be chosen. A locked world gets the unlock quest's failure text
    /// and the disabled sprite, is flagged disabled and is hidden; the world menu keeps only cards
    /// that return true.
    /// </summary>
    public bool SetupWorld(DALevelManagerData.DALevelInfo levelInfo)
    {
        SelType = SelectionType.Chunk;
        IsDisable = false;
        if (title)
        {
            title.Term = levelInfo.localizeLevelName;
        }
        icon.sprite = levelInfo.levelIcon;
        background.color = levelInfo.levelColor;

        effectText.Term = levelInfo.levelEffectName;
        if (!levelInfo.IsLevelUnlocked())
        {
            effectText.Term = levelInfo.unlockQuest.challengeFailedLocName;
            icon.sprite = disableSprite;
            IsDisable = true;
            gameObject.SetActive(false);
            return false;
        }

        gameObject.SetActive(true);

        return true;
    }
    #endregion

    #region Event
    public void OnSelect()
    {
        if (MainUI.InputDisable) return;
        // The Selected flag drives the highlight animation; the menu then unselects whichever card
        // was highlighted before.
        animator.SetBool("Selected", true);
        MainUI.SelectionChange(this);
    }

    public void UnSelect()
    {
        if (MainUI.InputDisable) return;
        animator.SetBool("Selected", false);
    }

    public void OnClick()
    {
        if (MainUI.InputDisable) return;
        // Disabled cards play a refusal animation and never reach ValidateLevel.
        if (IsDisable)
        {
            animator.SetTrigger("Disable");
            return;
        }
        animator.SetTrigger("Choose");
        MainUI.ValidateLevel(this);
    }

    /// <summary>
    /// The menu calls this on each card that was not chosen when a choice is validated.
    /// </summary>
    internal void Hide()
    {
        animator.SetTrigger("Hide");
    }
    #endregion
}
