/// <summary>A line of the debug panel; its owner changes value and the panel shows the latest.</summary>
public class DebugUIDataStruc
{
    public string value;
}
