/*
 * Starts Unity crash reporting when this provider's Start runs. It passes the project ID, the
 * application version given to the constructor, and the current user's ID from the user service.
 * Awake and Destroy do nothing.
 */
using UnityEngine;
using UnityEngine.CrashLog;
using Assets.Scripts.Framework.Services;

namespace Assets.Scripts.Framework.CPReporting
{
    public class UnityGamePerf: CrashReport, Provider
    {

        private static readonly string UPID = "YOUR_UNITY_PROJECT_ID";

        private string ApplicationVersion;

        public UnityGamePerf(string appVersion)
        {
            ApplicationVersion = appVersion;
        }

        public void Awake()
        {
        }

        public void Start()
        {
            CrashReporting.Init(UPID, ApplicationVersion, ServiceLocator.GetUserService().GetUserID());
        }

        public void Destroy()
        {
        }
    }
}
