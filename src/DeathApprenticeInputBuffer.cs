/*
 * Input buffer for this game that adds nothing over InputBuffer; dependency linking passes
 * straight to the base.
 */
using Magic.Gameplay;
using UnityEngine;

public class DeathApprenticeInputBuffer : InputBuffer
{
    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
    }
}
