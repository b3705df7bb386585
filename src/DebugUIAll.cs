using System.Collections.Generic;
using System.Text;
using Magic.UI;
using TMPro;

/// <summary>
/// The debug panel: each script puts its line under its own key, or null to take it away; the
/// panel's text lists the lines by key each frame.
/// </summary>
public class DebugUIAll : UIModule
{
    public TextMeshProUGUI debugText;

    public Dictionary<string, DebugUIDataStruc> DebugScriptToUiText { get; } = new Dictionary<string, DebugUIDataStruc>();

    public void ToggleDisplay()
    {
        if (IsDisplay)
            HideUI();
        else
            DisplayUI();
    }

    private void Update()
    {
        if (debugText)
            debugText.text = BuildText();
    }

    public string BuildText()
    {
        StringBuilder text = new StringBuilder();
        foreach (KeyValuePair<string, DebugUIDataStruc> line in DebugScriptToUiText)
        {
            if (line.Value == null)
                continue;
            text.Append(line.Key).Append(" : ").Append(line.Value.value).Append('\n');
        }
        return text.ToString();
    }
}
