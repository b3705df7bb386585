/*
 * Mirrors an AnimaManager's normal and rare anima counts onto a row of particle icons, and plays
 * an add or consume effect at the affected icon. Callers invoke UpdateAnimaDisplay after the
 * counts change; Resetparticle puts every icon back to one state and hides the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnima : MonoBehaviour
{
    public enum UpdateType { None, Add, Consume }

    public AnimaUIMovementData data;

    public RectTransform baseCanvas;
    public AnimaUIParticle[] animaParticle;

    public RectTransform animaConsumedFXHolder;
    public Image animaConsumedFX;

    public RectTransform animaAddFXHolder;
    public Image animaAddFX;

    public GameObject ButtonImage;
    public RectTransform PlayerMaxhealthObject;

    public GameObject dislocatedAnimaFX;

    public Color normalColor;
    public Color rareColor;

    private void UpdateAllAnimaParticles(AnimaManager animaManager)
    {
        for (int i = 0; i < animaParticle.Length; i++)
        {
            // Icons beyond the manager's maximum charge are hidden.
            if (i < animaManager.data.GetMaxAnimaCharge(animaManager.controller))
            {
                // enable is true for slots at or past the held total. For example, with max 5, 1
                // rare and 2 normal, slots 3 and 4 get true and only slot 0 is flagged rare.
                bool enable = i >= animaManager.AnimaCount + animaManager.RareAnimaCount;
                bool isRare = i < animaManager.RareAnimaCount;
                animaParticle[i].Display(enable, isRare);
            }
            else
            {
                animaParticle[i].Hide();
            }
        }
    }
    public void UpdateAnimaDisplay(AnimaManager animaManager, UpdateType updateType = UpdateType.None, bool isRare = false)
    {
        UpdateAllAnimaParticles(animaManager);

        switch (updateType)
        {
            case UpdateType.Add:
                animaAddFX.color = isRare ? rareColor : normalColor;

                if (isRare) //is just before index. ui count 3 anima... to have it display on index 2 we have to remove one
                    animaAddFXHolder.position = animaParticle[animaManager.RareAnimaCount - 1].transform.position;
                else
                    animaAddFXHolder.position = animaParticle[animaManager.AnimaCount + animaManager.RareAnimaCount - 1].transform.position;

                // Turning the effect object off and then on restarts it each time.
                animaAddFX.gameObject.SetActive(false);
                animaAddFX.gameObject.SetActive(true);
                break;
            case UpdateType.Consume:
                if (animaConsumedFX) //might not be asigned in some ui... shame
                {
                    animaConsumedFX.color = isRare ? rareColor : normalColor;

                    // This index uses the count itself, the slot just past the remaining ones,
                    // whereas Add uses count minus one.
                    if (isRare)
                        animaConsumedFXHolder.position = animaParticle[animaManager.RareAnimaCount].transform.position;
                    else
                        animaConsumedFXHolder.position = animaParticle[animaManager.AnimaCount + animaManager.RareAnimaCount].transform.position;

                    animaConsumedFX.gameObject.SetActive(false);
                    animaConsumedFX.gameObject.SetActive(true);
                }
                break;
        }
        // The button image is shown while any normal or rare anima is held.
        ButtonImage.SetActive(animaManager.AnimaCount > 0 || animaManager.RareAnimaCount > 0);
    }

    public void Resetparticle()
    {
        foreach (AnimaUIParticle particle in animaParticle)
            particle.Display(true, false);
        // Every particle gets Display(true, false) and the button is hidden, whatever the manager
        // holds.
        ButtonImage.SetActive(false);
    }
}
