using Rewired;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The input event that the scene puts on the bug report form: the Back action cancels the
    /// report while the form shows.
    /// </summary>
    public class ReportFormBack : MonoBehaviour
    {
        public UserReportingScript reporting;

        private void Update()
        {
            if (ReInput.players.GetPlayer(0).GetButtonDown(RewiredActions.UICancel))
            {
                reporting.CancelUserReport();
            }
        }
    }
}
