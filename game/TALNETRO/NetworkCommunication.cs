using System;
using UnityEngine;
using LanlaTix;

namespace TALNETRO
{
    /// <summary>
    /// Persistent singleton that makes the backend calls. Each call builds its NetworkRequest,
    /// starts it and runs its wait through TimeManager; the outcome goes to NetworkListener and
    /// to the events below.
    /// </summary>
    public class NetworkCommunication : Singleton<NetworkCommunication>
    {
        // Paths after Constants.SERVER_URL, one per call.
        private const string LOGIN_PATH = "/user/login";
        private const string CHECK_VERSION_PATH = "/app/version";
        private const string GET_ASSET_BUNDLE_PATH = "/app/bundle";
        private const string ASSET_BUNDLE_LOADED_PATH = "/app/bundle/loaded";
        private const string GET_TALNETRO_ADS_PATH = "/ads";
        private const string ADD_APP_BONUS_CREDIT_PATH = "/user/bonus";
        private const string BACKUP_PATH = "/backup";
        private const string CHECK_CONNECTION_PATH = "/connection";
        private const string SUBMIT_SCORE_PATH = "/game/score";

        /// <summary>
        /// Raised with false when the no-internet popup of a call is closed, and by
        /// ReConnectionCallback.
        /// </summary>
        public static event Action<bool, REST> OnConnection;
        public static event Action OnLoginGameFinished;
        public static event Action<string> OnCheckVersion;
        public static event Action OnGetProductInfo;
        public static event Action<string> OnGetBundleVersion;
        public static event Action<string> OnGetTalnetroAds;
        public static event Action<string> OnAddedAppBonusCreditSucceed;
        public static event Action OnAddedAppBonusCreditFailed;

        /// <summary>
        /// Set by the first session expiry, so later ones do nothing, and cleared by the next
        /// successful login.
        /// </summary>
        public bool isSessionExpired;

        /// <summary>
        /// True while the last finished call succeeded. A call's failure callbacks still see the
        /// value from before that failure.
        /// </summary>
        public bool isOnline;

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }

        public void Login()
        {
            Send(REST.LOGIN, new LanlaTix.Login(REST.LOGIN, Constants.SERVER_URL + LOGIN_PATH),
                (data) =>
                {
                    isSessionExpired = false;
                    if (OnLoginGameFinished != null)
                    {
                        OnLoginGameFinished();
                    }
                }, null);
        }

        public void CheckVersion()
        {
            Send(REST.CHECK_VERSION, new LanlaTix.CheckVersion(REST.CHECK_VERSION, Constants.SERVER_URL + CHECK_VERSION_PATH),
                (data) =>
                {
                    if (OnCheckVersion != null)
                    {
                        OnCheckVersion(data);
                    }
                }, null);
        }

        public void GetAssetBundle()
        {
            Send(REST.GET_ASSET_BUNDLE, new LanlaTix.GetAssetBundle(REST.GET_ASSET_BUNDLE, Constants.SERVER_URL + GET_ASSET_BUNDLE_PATH),
                (data) =>
                {
                    if (OnGetBundleVersion != null)
                    {
                        OnGetBundleVersion(data);
                    }
                }, null);
        }

        public void AssetBundleLoaded()
        {
            Send(REST.ASSET_BUNDLE_LOADED, new LanlaTix.AssetBundleLoaded(REST.ASSET_BUNDLE_LOADED, Constants.SERVER_URL + ASSET_BUNDLE_LOADED_PATH),
                null, null);
        }

        public void GetTalnetroAds()
        {
            Send(REST.GET_TALNETRO_ADS, new LanlaTix.GetTalnetroAds(REST.GET_TALNETRO_ADS, Constants.SERVER_URL + GET_TALNETRO_ADS_PATH),
                (data) =>
                {
                    if (OnGetTalnetroAds != null)
                    {
                        OnGetTalnetroAds(data);
                    }
                }, null);
        }

        /// <summary>
        /// The success event carries the game name sent, so a listener knows which credit landed.
        /// </summary>
        public void AddAppBonusCredit(string gameName, string eventId, int count, string code)
        {
            Send(REST.ADD_APP_BONUS_CREDIT, new LanlaTix.AddAppBonusCredit(REST.ADD_APP_BONUS_CREDIT, Constants.SERVER_URL + ADD_APP_BONUS_CREDIT_PATH,
                gameName, eventId, count, code),
                (data) =>
                {
                    if (OnAddedAppBonusCreditSucceed != null)
                    {
                        OnAddedAppBonusCreditSucceed(gameName);
                    }
                },
                (isNoInternet) =>
                {
                    if (OnAddedAppBonusCreditFailed != null)
                    {
                        OnAddedAppBonusCreditFailed();
                    }
                });
        }

        /// <summary>
        /// Reports a call the server answered unexpectedly; issue is that call's issue500 line.
        /// </summary>
        public void SecondaryBackup(string issue)
        {
            Send(REST.BACKUP, new LanlaTix.SecondaryBackup(REST.BACKUP, Constants.SERVER_URL + BACKUP_PATH, issue),
                null, null);
        }

        /// <summary>
        /// Asks the server once per try and answers true at the first success, or false when every
        /// try failed. An unexpected status answers nothing (it goes to SecondaryBackup).
        /// </summary>
        public void CheckConnectionWithCallbackAndReturn(Action<bool> callback, int tries)
        {
            Send(REST.CHECK_CONNECTION, new LanlaTix.CheckConnection(REST.CHECK_CONNECTION, Constants.SERVER_URL + CHECK_CONNECTION_PATH),
                (data) =>
                {
                    if (callback != null)
                    {
                        callback(true);
                    }
                },
                (isNoInternet) =>
                {
                    if (tries > 1)
                    {
                        CheckConnectionWithCallbackAndReturn(callback, tries - 1);
                    }
                    else if (callback != null)
                    {
                        callback(false);
                    }
                });
        }

        /// <summary>
        /// Sends the mini-game's score and progress; done gets the progress the server keeps after
        /// the submit, or false and an empty string.
        /// </summary>
        public void SubmitScore(int score, string progress, Action<bool, string> done)
        {
            Send(REST.SUBMIT_SCORE, new LanlaTix.SubmitScore(REST.SUBMIT_SCORE, Constants.SERVER_URL + SUBMIT_SCORE_PATH, score, progress),
                (data) =>
                {
                    if (done != null)
                    {
                        done(true, data);
                    }
                },
                (isNoInternet) =>
                {
                    if (done != null)
                    {
                        done(false, string.Empty);
                    }
                });
        }

        /// <summary>
        /// Clears the four credentials (each blanking is recorded by NetworkID); isSave also writes
        /// PlayerPrefs out.
        /// </summary>
        public void ResetAllData(bool isSave)
        {
            NetworkID.DeleteID("BigTimeUserID");
            NetworkID.DeleteID("BigTimeUserAccessToken");
            NetworkID.AppID = string.Empty;
            NetworkID.AppToken = string.Empty;

            if (isSave)
            {
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Hands the scene a login-time connection result, so it logs in again.
        /// </summary>
        public void ReConnectionCallback(bool isConnect)
        {
            if (OnConnection != null)
            {
                OnConnection(isConnect, REST.LOGIN);
            }
        }

        /// <summary>
        /// There is no scene to reload, so the objects stay and the start-up runs again from the
        /// login; isResetData clears the credentials first.
        /// </summary>
        public void DestroyAllObjectsAndReStart(bool isResetData)
        {
            if (isResetData)
            {
                ResetAllData(true);
            }

            Login();
        }

        public string GetUniqueIdentifier()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        /// <summary>
        /// The request must be built right before this: Start signs the fields it gathered, and
        /// the first step of its wait runs at once.
        /// </summary>
        private void Send(REST restType, NetworkRequest request, Action<string> succeed, Action<bool> failed)
        {
            request.OnCallSucceed = (rest, data) =>
            {
                isOnline = true;
                NetworkListener.Instance.RecordSuccessfulCall();
                if (succeed != null)
                {
                    succeed(data);
                }
            };
            request.OnCallFailed = (rest, isNoInternet) =>
            {
                NetworkListener.Instance.RecordFailedCallToDb();
                if (failed != null)
                {
                    failed(isNoInternet);
                }
                isOnline = false;

                // True only when the no-internet popup was closed: the scene may try that step again.
                if (isNoInternet && OnConnection != null)
                {
                    OnConnection(false, rest);
                }
            };

            request.Start();
            if (request.CheckNullAndEmpty())
            {
                PlatformDebugConsole.PrintError(restType + " is sent with a blank field or credential");
            }
            TimeManager.Instance.AddTimer(request.WaitForRequest());
        }
    }
}
