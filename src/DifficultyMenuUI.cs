/*
 * Empty subclass of DifficultyModuleUI that adds no members.
 */
using UnityEngine;
using Magic.UI;
using Tayx.Graphy;
using MagicUI;
using Magic;
using Magic.Loading;

public class DifficultyMenuUI : DifficultyModuleUI
{
    
}
