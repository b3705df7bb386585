/*
 * Flickers groups of objects. While on, every ONs entry is active and every OFFs entry inactive,
 * and the reverse while off. Start checks both arrays and, with probability disableProbability,
 * switches on once and starts UpdateLight. Every rate seconds, UpdateLight may flip the state with
 * a probability that depends on whether it is currently on or off.
 */
using System.Collections;
using UnityEngine;

public class BlinkLight : MonoBehaviour
{
    public GameObject[] ONs;
    public GameObject[] OFFs;
    public float rate;
    public float offToggleProbability = .5f;
    public float onToggleProbability = .5f;
    public float disableProbability = .5f;
    private bool toggle;

    // Use this for initialization
    public void Start()
    {
        for (int i = 0; i < ONs.Length; i++)
        {
            if (ONs[i] == null)
            {
                // Any null entry disables the component before anything is toggled or the
                // coroutine starts.
                this.enabled = false;
                return;
            }
        }

        for (int i = 0; i < OFFs.Length; i++)
        {
            if (OFFs[i] == null)
            {
                this.enabled = false;
                return;
            }
        }

        // toggle starts false, so this first Toggle turns the ONs on; when the roll fails the
        // objects keep their scene state and never blink.
        if (Random.value < disableProbability)
        {
            Toggle();
            StartCoroutine(UpdateLight());
        }
    }

    IEnumerator UpdateLight()
    {
        while (true)
        {
            yield return new WaitForSeconds(rate);

            // && binds before ||, so an on state turns off with offToggleProbability and an off
            // state turns on with onToggleProbability; with 0.5, each check has an even chance to
            // flip.
            if (toggle && Random.value < offToggleProbability ||
                !toggle && Random.value < onToggleProbability)
            {
                Toggle();
            }
        }
    }

    private void Toggle()
    {
        toggle = !toggle;

        if (toggle)
        {
            for (int i = 0; i < ONs.Length; i++)
            {
                ONs[i].SetActive(true);
            }

            for (int i = 0; i < OFFs.Length; i++)
            {
                OFFs[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < ONs.Length; i++)
            {
                ONs[i].SetActive(false);
            }

            for (int i = 0; i < OFFs.Length; i++)
            {
                OFFs[i].SetActive(true);
            }
        }
    }
}
