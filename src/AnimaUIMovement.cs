/*
 * Flies a pooled UI token from a world point to an on-screen counter, then reports arrival and
 * returns itself to the pool. StartMovement must run first: it places the token, stores the target
 * and the manager, and picks the normal or rare visual. Each fixed step then eases the token
 * toward the counter along a curve, with a sine wobble.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;

using UnityEngine;

using Random = UnityEngine.Random;

public class AnimaUIMovement : MagicBehavior, IOnFixedUpdate
{
    public AnimaUIMovementData data;
    public RectTransform handle;

    public GameObject animaVisual;
    public GameObject rareAnimaVisual;

    /// <summary>
    /// Arrival radius, compared squared against the distance to the counter in x and y only.
    /// </summary>
    float dist = .5f;
    Vector3 endPos;
    GameObject uiEndPos;
    AnimaManager scriptref;
    RectTransform canvasRect;
    float curveValue;
    float startingTime;
    
    bool isRareAnima;
    int animaAmount;
    int rareAnimaAmount; 
    
    float startTimeOffset;

    public void OnFixedUpdate()
    {
        curveValue = data.speedCurve.Evaluate(startingTime / data.journeyTime);

        // The target is read again every step, so the token follows the counter if the counter
        // moves.
        endPos = uiEndPos.transform.position;

        // One sine drives both x and y, so the wobble runs diagonally, and the random
        // startTimeOffset keeps tokens out of phase. Lerp clamps its factor, so with a LerpSpeed
        // of 2.5 a curve value of 0.4 already lands on the target.
        transform.position = Vector3.Lerp(new Vector3(transform.position.x + Mathf.Sin((Time.timeSinceLevelLoad + startTimeOffset) * data.sinFrequency) * data.sinAmplitude, transform.position.y + Mathf.Sin((Time.timeSinceLevelLoad + startTimeOffset) * data.sinFrequency) * data.sinAmplitude, transform.position.z), endPos, curveValue * data.LerpSpeed);


        if (((Vector2)transform.position - (Vector2)endPos).sqrMagnitude < dist * dist)
        {
            gameObject.SetActive(false);
            scriptref.UpdateAnimacount(isRareAnima);
            PoolManager.Release(gameObject.GetComponent<PooledObject>(), false, true);
        }

        startingTime += Time.fixedDeltaTime;
    }

    public void StartMovement(Vector3 startPos, GameObject AnimaCounter, AnimaManager script, bool israreanima, int animaamount, RectTransform canvasrect)
    {
        canvasRect = canvasrect;

        transform.localPosition = Vector3.zero;

        Vector3 worldPos = MainCamera.Cam.CameraCompPlayground.WorldToViewportPoint(startPos);

        // Viewport coordinates run from 0 to 1 and are scaled by the canvas size, so viewport
        // (0.5, 0.25) on a 1920x1080 canvas gives (960, 270).
        handle.anchoredPosition = new Vector3(canvasRect.sizeDelta.x * worldPos.x, canvasRect.sizeDelta.y * worldPos.y, 0);

        endPos = AnimaCounter.transform.position;
        endPos.z = transform.position.z;
        uiEndPos = AnimaCounter;
        scriptref = script;
        curveValue = 0;
        startingTime = 0;
        isRareAnima = israreanima;
        startTimeOffset = Random.Range(0, 2f);

        if (isRareAnima)
        {
            rareAnimaAmount = animaamount;
            animaVisual.SetActive(false);
            rareAnimaVisual.SetActive(true);
        }
        else
        {
            animaAmount = animaamount;
            animaVisual.SetActive(true);
            rareAnimaVisual.SetActive(false);
        }

    }

    protected override void LinkAllDependencies()
    {

    }
}
