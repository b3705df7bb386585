/*
 * Builds a localized message and posts it with an image to the in-game notification UI module,
 * doing nothing when that module is missing or of another type. Each argument term is translated
 * and wrapped in a color tag, then inserted into the translated format string, with Prefix placed
 * in front.
 */
using I2.Loc;
using Magic.Helpers;
using Magic.UI;
using UnityEngine;

public class DisplayNotificationAction : GameAction
{
    public string notificaitonModuleName = "InGameNotificationUI";
    public Sprite notificationImage;

    /// use this format to display custom value, value are format by their index in the "Format arguement"
    [I2Term] public string messageFormat = "{0}";

    public string Prefix { get; set; }

    public Color argumentColor = Color.black;
    [I2Term] public string[] formatArgument;

    public override void Action(MonoBehaviour actionCaller)
    {
        var module = UIModuleManager.singleton.GetModule(notificaitonModuleName);
        InGameNotificationUI ui = module ? module as InGameNotificationUI : null;

        if (ui)
        {
            string[] formattedArgument = new string[formatArgument.Length];
            for (int i = 0; i < formattedArgument.Length; i++)
            {
                // Example: the default black color produces <color=#000000FF> around each
                // translated argument.
                formattedArgument[i] = $"<color=#{ColorUtility.ToHtmlStringRGBA(argumentColor)}>" + LocalizationManager.GetTermTranslation(formatArgument[i]) + "</color>";
            }
            string message = Prefix + string.Format(LocalizationManager.GetTermTranslation(messageFormat), formattedArgument);
            ui.AddNotification(notificationImage, message);
        }
    }
}
