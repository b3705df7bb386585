public static class PlayerControllerInput
{
    /// <summary>Input types (DA_InputType) of the shoulder buttons.</summary>
    public enum PlayerGratitudeInputs
    {
        LeftShoulder = DA_InputType.UIPrevious,
        RightShoulder = DA_InputType.UINext
    }
}
