// Stand-in for the engine maker's user-reporting client: the platform hooks; posting writes the content to the endpoint's file, nothing is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using Assets.UserReporting.Scripts.Plugin;
using Unity.Cloud.UserReporting.Client;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Cloud.UserReporting.Plugin
{
    public class UnityUserReportingPlatform : IUserReportingPlatform, ILogListener
    {
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() },
        };

        public T DeserializeJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, jsonOptions);
        }

        public string SerializeJson(object instance)
        {
            return JsonSerializer.Serialize(instance, instance.GetType(), jsonOptions);
        }

        public IDictionary<string, string> GetDeviceMetadata()
        {
            return new Dictionary<string, string>
            {
                { "OperatingSystem", RuntimeInformation.OSDescription },
                { "Runtime", RuntimeInformation.FrameworkDescription },
                { "ProcessorCount", Environment.ProcessorCount.ToString() },
                { "ScreenWidth", Screen.width.ToString() },
                { "ScreenHeight", Screen.height.ToString() },
                { "FullScreen", Screen.fullScreen.ToString() },
            };
        }

        public void ModifyUserReport(UserReport userReport)
        {
            userReport.DeviceMetadata["ActiveSceneName"] = SceneManager.GetActiveScene().name;
            userReport.DeviceMetadata["FrameCount"] = Time.frameCount.ToString();
        }

        /// <summary>Every call here finishes at once, so no work waits for a frame.</summary>
        public void Update(UserReportingClient client)
        {
        }

        public void OnEndOfFrame(UserReportingClient client)
        {
        }

        /// <summary>Writes the content to the file named by endpoint; the callback gets false when it can't.</summary>
        public void Post(string endpoint, string contentType, byte[] content, Action<float, float> progressCallback, Action<bool, byte[]> callback)
        {
            bool success;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(endpoint));
                File.WriteAllBytes(endpoint, content);
                success = true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogError("User report not written: " + e.Message);
                success = false;
            }
            progressCallback?.Invoke(1, 1);
            // The response is always empty in this stub, unlike the engine maker's client, whose
            // web request passes back the bytes the server answered with.
            callback?.Invoke(success, Array.Empty<byte>());
        }

        public void RunTask(Func<object> task, Action<object> callback)
        {
            callback(task());
        }

        /// <summary>There is no analytics service; the event is dropped.</summary>
        public void SendAnalyticsEvent(string eventName, Dictionary<string, object> eventData)
        {
        }

        /// <summary>Nothing is rendered, so a screenshot has no data.</summary>
        public void TakeScreenshot(int frameNumber, int maximumWidth, int maximumHeight, object source, Action<int, byte[]> callback)
        {
            callback(frameNumber, Array.Empty<byte>());
        }

        public void ReceiveLogMessage(string logString, string stackTrace, LogType logType)
        {
            UserReportEventLevel level = logType == LogType.Log ? UserReportEventLevel.Info
                : logType == LogType.Warning ? UserReportEventLevel.Warning
                : UserReportEventLevel.Error;
            UnityUserReporting.CurrentClient?.LogEvent(level, logString);
        }
    }
}
