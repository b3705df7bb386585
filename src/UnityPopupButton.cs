using Unity.Cloud.UserReporting;
using Unity.Cloud.UserReporting.Plugin.SimpleJson;
using UnityEngine;
using Unity.Cloud.UserReporting.Client;
using Assets.UserReporting.Scripts.Plugin;
