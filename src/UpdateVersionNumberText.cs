/*
 * On start, writes "V." plus the version text asset into one label and, when enabled, the initial
 * seed into another. Any exception is logged instead of ending Start.
 */
using System;
using TMPro;
using UnityEngine;

public class UpdateVersionNumberText : MonoBehaviour
{
    public TextMeshProUGUI versionNumberText;
    public bool displaySeed = false;
    public TextMeshProUGUI seedText;
    public TextAsset versionNumberFile;
    private void Start()
    {
        try
        {
            if(versionNumberFile && versionNumberText)
            {
                versionNumberText.SetText("V." + versionNumberFile.text);
            }
            if(displaySeed && seedText != null)
            {
                int seed = DeathApPlayerData.Instance.GetInitialSeed();
                seedText.SetText("Seed : " + seed);
            } 
        }
        catch(Exception e)
        {
            Magic.Helpers.MagicDebug.DebugLogException(e);   
        }
    }
}
