/*
 * Queues notifications and shows them in arrival order. AddNotification shows one at once only
 * when nothing is on screen; otherwise Update moves on after displayDuration. ShowNext hides the
 * module when the queue is empty. A negative shownTime means nothing is being shown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Magic.UI
{
    /// <summary>Shows notifications one after the other, each for displayDuration seconds of unscaled time; hidden when none is left.</summary>
    public class InGameNotificationUI : UIModule
    {
        public Image notificationImage;
        public TextMeshProUGUI notificationText;
        public float displayDuration = 3f;

        private readonly Queue<(Sprite image, string message)> pending = new Queue<(Sprite, string)>();
        /// <summary>
        /// Set to Time.unscaledTime by ShowNext; for example, one shown at 10 s is replaced at 13 s
        /// with the default duration.
        /// </summary>
        private float shownTime = -1f;

        public void AddNotification(Sprite image, string message)
        {
            pending.Enqueue((image, message));
            if (shownTime < 0f)
                ShowNext();
        }

        public override void HideUI(bool instant = true)
        {
            base.HideUI(instant);
            // Hiding also drops every queued notification, and it makes the next AddNotification
            // show at once.
            pending.Clear();
            shownTime = -1f;
        }

        private void Update()
        {
            if (shownTime >= 0f && Time.unscaledTime - shownTime >= displayDuration)
                ShowNext();
        }

        private void ShowNext()
        {
            if (pending.Count == 0)
            {
                // HideUI resets shownTime, so Update stops calling ShowNext until something is
                // added.
                HideUI();
                return;
            }
            (Sprite image, string message) = pending.Dequeue();
            if (notificationImage)
            {
                // The image object is hidden for a notification that has no sprite.
                notificationImage.gameObject.SetActive(image != null);
                notificationImage.sprite = image;
            }
            if (notificationText)
                notificationText.SetText(message);
            shownTime = Time.unscaledTime;
            // Displays the module only on the first notification; the ones that follow just
            // replace the content.
            if (!IsDisplay)
                DisplayUI(false);
        }
    }
}
