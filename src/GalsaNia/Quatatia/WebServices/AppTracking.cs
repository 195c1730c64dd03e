/*
 * Unity component that sends analytics events through FlurryAgent on device builds and publishes
 * itself through the static Instance in Awake. Start opens a session with the platform's key, then
 * records either an install or a version update using PlayerPrefs keys that begin with
 * PlayerPrefsPrefix. Pausing ends the session, and resuming opens a new one. Events raised in the
 * editor, in the web player, or while no session is open are dropped.
 */
#region using

using System.Diagnostics.CodeAnalysis;
using UnityEngine;

#endregion

namespace GalsaNia.Quatatia.WebServices
{
    public class AppTracking : MonoBehaviour
    {
        #region Parameters

        /// <summary>
        /// Session key used when running on Android.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate",
         Justification = "Reviewed.")]
        public string AndroidFlurryApi;
        /// <summary>
        /// Session key used on every platform other than Android, per the else branch in
        /// SetupFlurry.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate",
            Justification = "Reviewed.")]
        public string IOSFlurryApi;
        /// <summary>
        /// Prepended to the "Flurry_Install" and "Flurry_Update" PlayerPrefs keys.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate",
            Justification = "Reviewed.")]
        public string PlayerPrefsPrefix;
        #endregion
        #region Properties

        /// <summary>
        /// Assigned in Awake, so it is null until the component has awakened.
        /// </summary>
        public static AppTracking Instance
        {
            get;
            private set;
        }
        #endregion

        private string flurryApi;

        private bool trackingReady;

        /// <summary>
        /// Empty until SetupFlurry runs; the install and update checks compare against this value.
        /// </summary>
        private string appVersion = string.Empty;

        public void TrackEvent(string eventString)
        {
            // Calls made before Start, while paused, or in the editor are not queued.
            if (!Application.isWebPlayer && !Application.isEditor)
            {
                if (this.trackingReady)
                {
                    FlurryAgent.Instance.logEvent(eventString);
                }
            }
        }

        #region Methods

        private void Awake()
        {
            Instance = this;
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                if (!Application.isWebPlayer && !Application.isEditor)
                {
                    // Cleared before the session ends so that TrackEvent stops sending at once.
                    this.trackingReady = false;
                    FlurryAgent.Instance.onEndSession();
                }
            }
            else
            {
                // In the editor trackingReady never becomes true, so every resume reruns
                // SetupFlurry, which then only refreshes the key and version.
                if (!this.trackingReady)
                {
                    this.SetupFlurry();
                }
            }
        }

        private void SetupFlurry()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                this.flurryApi = this.AndroidFlurryApi;
                // appVersion is filled before the platform check, so install and update tracking
                // still have a version in the editor.
                this.appVersion = Bootstrap.GameVersion.ToString(3);
            }
            else
            {
                this.flurryApi = this.IOSFlurryApi;
                this.appVersion = Bootstrap.GameVersion.ToString(3);
            }
            if (!Application.isWebPlayer && !Application.isEditor)
            {
                FlurryAgent.Instance.onStartSession(this.flurryApi);
                FlurryAgent.Instance.setLogEnabled(true);
                this.trackingReady = true;
            }
        }

        private void Start()
        {
            // SetupFlurry must run first so that appVersion is filled and the session is open
            // before the Install or Update event.
            this.SetupFlurry();
            this.TrackInstallation();

            if (Debug.isDebugBuild)
            {
                this.TrackEvent("TestEvent");
            }
        }

        private void TrackInstallation()
        {
            // On first launch, both keys are written with the current version, so the update check
            // on later launches stays quiet until the version changes.
            if (!PlayerPrefs.HasKey(this.PlayerPrefsPrefix + "Flurry_Install"))
            {
                this.TrackEvent("Install");
                PlayerPrefs.SetString(this.PlayerPrefsPrefix + "Flurry_Install", this.appVersion);
                PlayerPrefs.SetString(this.PlayerPrefsPrefix + "Flurry_Update", this.appVersion);
            }
            else
            {
                this.TrackUpdate();
            }
        }

        /// <summary>
        /// Tracks an update to a new app version
        /// </summary>
        private void TrackUpdate()
        {
            // Fires when the stored version is missing or differs, e.g. stored "1.2.0" with
            // current "1.3.0" sends "Update 1.3.0" and then stores "1.3.0". PlayerPrefs is updated
            // even where the event itself was dropped.
            if (!PlayerPrefs.HasKey(this.PlayerPrefsPrefix + "Flurry_Update") || PlayerPrefs.GetString(this.PlayerPrefsPrefix + "Flurry_Update") != this.appVersion)
            {
                this.TrackEvent("Update " + this.appVersion);
                PlayerPrefs.SetString(this.PlayerPrefsPrefix + "Flurry_Update", this.appVersion);
            }
        }

        #endregion
    }
}
