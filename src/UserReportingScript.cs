using System;
using Magic.Helpers;
using Unity.Cloud.UserReporting;
using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The bug report: CreateUserReport builds a report and shows the form, whose fields set the
/// summary and description and whose buttons submit or cancel. Menu input stays on while the form
/// shows; the callback runs when the form closes.
/// </summary>
public class UserReportingScript : SingletonNoEdit<UserReportingScript>
{
    public enum ReportState
    {
        None,
        Creating,
        ShowingForm,
        Submitting,
    }

    public GameObject form;
    public Selectable formFirstSelected;

    public ReportState State { get; private set; }

    UserReport currentUserReport;
    Action onFormClosed;
    string summary = "";
    string description = "";

    /// <summary>
    /// Configured here so the report holds the log from the start of the game.
    /// </summary>
    void Start()
    {
        if (UnityUserReporting.CurrentClient == null)
            UnityUserReporting.Configure();
    }

    /// <summary>
    /// Does nothing while a report is in progress.
    /// </summary>
    public void CreateUserReport(Action callback)
    {
        if (State != ReportState.None)
            return;

        State = ReportState.Creating;
        onFormClosed = callback;

        if (UnityUserReporting.CurrentClient == null)
            UnityUserReporting.Configure();

        UnityUserReporting.CurrentClient.CreateUserReport(userReport =>
        {
            currentUserReport = userReport;
            summary = "";
            description = "";
            State = ReportState.ShowingForm;

            if (SingletonNoEdit<PauseManager>.singleton)
                SingletonNoEdit<PauseManager>.singleton.EnableMenuInputRule(true);

            if (form)
                form.SetActive(true);

            if (formFirstSelected && EventSystem.current)
                EventSystem.current.SetSelectedGameObject(formFirstSelected.gameObject);
        });
    }

    /// <summary>
    /// Called by the form's summary field when its text changes.
    /// </summary>
    public void SetSummary(string text)
    {
        summary = text;
    }

    /// <summary>
    /// Called by the form's description field when its text changes.
    /// </summary>
    public void SetDescription(string text)
    {
        description = text;
    }

    public void SubmitUserReport()
    {
        if (State != ReportState.ShowingForm)
            return;

        State = ReportState.Submitting;
        currentUserReport.Summary = summary;
        currentUserReport.Description = description;

        UnityUserReporting.CurrentClient.SendUserReport(currentUserReport, (success, userReport) =>
        {
            if (!success)
                MagicDebug.DebugLogError("User report " + userReport.Identifier + " was not sent");

            CloseForm();
        });
    }

    public void CancelUserReport()
    {
        if (State != ReportState.ShowingForm)
            return;

        CloseForm();
    }

    void CloseForm()
    {
        if (form)
            form.SetActive(false);

        currentUserReport = null;
        State = ReportState.None;

        Action callback = onFormClosed;
        onFormClosed = null;
        callback?.Invoke();
    }
}
