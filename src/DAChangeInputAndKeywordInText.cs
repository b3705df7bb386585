/*
 * Makes the base text replacer look up input names in RewiredActions.
 */
using System;
using CYVATRA.MagicDialogue;

public class DAChangeInputAndKeywordInText : ChangeInputAndKeywordInText
{
    public override Type InputActionType { get => typeof(RewiredActions); }
}
