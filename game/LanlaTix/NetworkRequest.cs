/*
 * Sends signed form POSTs to the game server and routes each reply to per-request handlers. A
 * subclass fills the form through AddField, first in the base constructor and then in Initialize,
 * which Start calls before adding the user agent, a timestamp and a SHA-256 digest header.
 * WaitForRequest, a coroutine, sends the form and waits up to a timeout that depends on the panel.
 * It hands a finished reply to SetData and a timeout or transport error to RetryCall. SetData
 * parses the JSON array reply and dispatches on the HTTP status and the server's code, and callers
 * learn the outcome only through OnCallSucceed and OnCallFailed. The two param strings are static,
 * so all requests share them and each constructor clears them.
 */
namespace LanlaTix
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using UnityEngine;
    using UnityEngine.Analytics;
    using Newtonsoft.Json;
    using TALNETRO;

    /// <summary>
    /// Subclasses supply Initialize, which adds their own fields after the shared ones, and the
    /// 200, 412 and failed handlers; ResponseStatusNoInternet and ResponseStatus401 have base
    /// behaviour they may override.
    /// </summary>
    public abstract class NetworkRequest
    {
        protected abstract void Initialize();
        protected abstract void ResponseStatus200();
        protected abstract void ResponseStatus412();
        protected abstract void ResponseStatusFailed();

        // Time out of inside networkRequest.
        private const float TIMEOUT_GAMEOVER = 3.0f;
        /// <summary>
        /// With TIMEOUT_GAMEOVER and TIMEOUT, the number of seconds WaitForRequest waits, chosen by
        /// the current panel and REST type.
        /// </summary>
        private const float TIMEOUT_LEADER = 5.0f;
        private const float TIMEOUT = 10.0f;
        private const int MAX_RETRY = 0;
        /// <summary>
        /// Overwritten in every branch at the top of WaitForRequest, so this start value never
        /// bounds a wait.
        /// </summary>
        private float _timeout = 2.5f;

        // For security of x-networkSecret.
        protected string _encryptedXNetworkSecret = "ENCRYPTED_NETWORK_SECRET_PLACEHOLDER";

        // xMethodVersion must be update version of xMethodPamrams
        protected string _xMethodVersion = "1";

        /// <summary>
        /// The transfer in flight; StopRequest disposes it and sets it to null.
        /// </summary>
        protected WWW _www;
        protected WWWForm _form;

        protected REST _restType;
        protected string _url;
        protected Dictionary<string, string> _headers;
        protected byte[] _rawData;

        /// <summary>
        /// Filled by SetData from the reply: the HTTP status, the server's code (-1 when absent),
        /// the second array element as text (empty when absent) and the last element as a timestamp
        /// (-1 when absent).
        /// </summary>
        protected int _statusCode;
        protected int _responseCode;
        protected string _responseData;
        protected long _timeStamp;

        /// <summary>
        /// Pipe-separated key:value log of the form, used for debug printing, issue500 and the
        /// null-text check; static, so one value serves every request and each constructor clears
        /// it.
        /// </summary>
        protected static string _params;

        /// <summary>
        /// Outcome callbacks: the string is the reply's data text; the failure bool is true from
        /// the base no-internet popup and the countdown timeout, and false from subclass handlers
        /// and LoginEmailFailed.
        /// </summary>
        public Action<REST, string> OnCallSucceed;
        public Action<REST, bool> OnCallFailed;

        private int _retryCount;
        private bool _isNeedToken;
        /// <summary>
        /// Set by AddField on any null or empty value; only the constructor resets it.
        /// </summary>
        protected bool _isNull;

        /// <summary>
        /// URL-encoded query form of the same fields, hashed into the digest in Start; static and
        /// shared like _params.
        /// </summary>
        protected static string _xMethodParams;

        /// <summary>
        /// Fields go in a fixed order: appId and appToken only when a token is needed and both are
        /// stored, then fullversion, then the subclass fields when Start calls Initialize; the
        /// digest hashes the parameters in exactly this order.
        /// </summary>
        public NetworkRequest(REST restType, string url, bool needToken)
        {
            _isNull = false;

            _retryCount = 0;
            _restType = restType;
            _url = url;
            _form = new WWWForm();

            _params = string.Empty;
            _xMethodParams = string.Empty;

            _isNeedToken = needToken;

            if (_isNeedToken)
            {
                // If either credential is blank the pair is skipped rather than sent empty, and
                // _isNull stays false, so CheckNullAndEmpty checks the stored credentials again
                // itself.
                if (!string.IsNullOrEmpty(NetworkID.AppID) &&
                    !string.IsNullOrEmpty(NetworkID.AppToken))
                {
                    AddField("appId", NetworkID.AppID);
                    AddField("appToken", NetworkID.AppToken);
                }
            }

            AddField("fullversion", Constants.FULL_VERSION);
        }

        /// <summary>
        /// One line describing this call for backup reports, shaped like
        /// url|IPAddress=...|version=...|statusCode=500|responseCode=-1|platform=...|appId:...|fullversion:...|,
        /// with the _params log at the end.
        /// </summary>
        public string issue500
        {
            get
            {
                return _url + "|IPAddress=" + Network.player.ipAddress +
                    "|version=" + Constants.FULL_VERSION + "|statusCode=" + _statusCode + "|responseCode=" + _responseCode +
                    "|platform=" + Constants.OS + "|" + _params;
            }
        }

        /// <summary>
        /// Adds one field to the form and to both parameter strings, so form body, log and digest
        /// input always list the same fields in the same order.
        /// </summary>
        protected void AddField(string key, string value)
        {
			// An empty or null value marks the whole request for CheckNullAndEmpty, but the field
			// is still added.
			if( value == string.Empty || value == null){
				_isNull = true;
			}
            _form.AddField(key, value);
            _params += key + ":" + value + "|";

            // The first pair gets no leading ampersand: AddField("a","1") then AddField("b","2")
            // on an empty string gives a=1&b=2, while _params gains a:1|b:2|.
            if (string.IsNullOrEmpty(_xMethodParams))
            {
                _xMethodParams += key + "=" + WWW.EscapeURL(value);
            }
            else
            {
                _xMethodParams += "&" + key + "=" + WWW.EscapeURL(value);
            }
        }

        /// <summary>
        /// Must run once before WaitForRequest, since it fills _headers and _rawData. Initialize is
        /// called here and not in the constructor because derived constructors assign their fields
        /// only after the base constructor returns.
        /// </summary>
        public void Start()
        {
            _retryCount = 0;
            Initialize();

            PlatformDebugConsole.Print("URL = " + _url);
            PlatformDebugConsole.Print("PARAMS = " + _params);

            // Headers start from the form's own headers, which carry its content type, and then
            // gain the user agent and three signing headers.
            _headers = _form.headers;
            _headers.Add("User-Agent", "Mobile Talnetro-App " + Constants.OS);

            long timestamp = (long)Utilities.GetUTCTimeStamp();
            string decryptedSecret = "";
            string rawDigest = "";
            string timeStampToDigest = timestamp.ToString();
            string hashedDigest = "";

            // The network secret is decrypted with fixed password and salt strings and used only
            // as hash input, never sent.
            decryptedSecret = Encryption.Decrypt("ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", _encryptedXNetworkSecret);

            string paramStr = _xMethodParams;

            // Timestamp parity picks the digest layout, which the server must rebuild the same
            // way: for 1000 (even) the input is 1000 + url + params + secret, for 1001 (odd) it is
            // url + params + 1001 + secret.
            if (timestamp % 2 == 0)
            {
                rawDigest = timeStampToDigest + _url + paramStr + decryptedSecret;
            }
            else
            {
                rawDigest = _url + paramStr + timeStampToDigest + decryptedSecret;
            }

            // X-Timestamp must carry the same string that was hashed; the version header states
            // which parameter layout the digest used.
            hashedDigest = CryptoSHAHashHelper.getHashSha256(rawDigest);
            _headers.Add("X-Timestamp", timeStampToDigest);
            _headers.Add("X-Talnetro-Digest", hashedDigest);
            _headers.Add("X-Talnetro-Digest-Version", _xMethodVersion);

            PlatformDebugConsole.Print("URL = " + _url +
                    " paramStr = " + paramStr +
                    " X-Timestamp " + timeStampToDigest +
                    " X-Talnetro-Digest " + hashedDigest, true);

            // The body is read only now, after Initialize, so it holds every field.
            _rawData = _form.data;
        }

        /// <summary>
        /// True when any added value was null or empty, or when this call needs a token and the
        /// stored appId or appToken is blank at this moment.
        /// </summary>
        public bool CheckNullAndEmpty()
        {
            if (_isNull)
            {
                return true;
            }

            if (_isNeedToken)
            {
                if (string.IsNullOrEmpty(NetworkID.AppID) ||
                    string.IsNullOrEmpty(NetworkID.AppToken))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends the prepared form and waits frame by frame. A timeout or transport error leads to
        /// RetryCall, or for GET_CURRENT_COUNTDOWN to an immediate failure callback, and a finished
        /// reply goes to SetData with its status line.
        /// </summary>
        public IEnumerator WaitForRequest()
        {
            float time = 0f;
            // On the game over panel, leaderboard score adds get 5 s and all other calls 3 s; on
            // any other panel the wait is 10 s.
            if (PanelManager.Instance.type == PANEL.GAMEOVER)
            {
                if (_restType == REST.ADD_USER_SCORE_LB ||
                    _restType == REST.ADD_USER_SCORE_PA_LB)
                {
					_timeout = TIMEOUT_LEADER;
                }
                else
                {
					_timeout = TIMEOUT_GAMEOVER;
                }
            }
            else
            {
				_timeout = TIMEOUT;
            }

            // If any key or value contains the text null, the analytics report of whichever
            // credentials were last set blank is sent, tagged with this call's REST name.
            if (_params.Contains("null"))
            {
                NetworkID.RecordAnyIncorrectEmptyKey(_restType.ToString());
            }

            // The transfer is built from the URL, the form body and the signed headers prepared in
            // Start.
            using (_www = new WWW(_url, _rawData, _headers))
            {
                if (PanelManager.Instance.type == PANEL.GAMEOVER && time >= _timeout && !_www.isDone)
                {
                    Handheld.StopActivityIndicator();
                    Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
                    Handheld.StartActivityIndicator();
                }
                // Time is summed from frame deltas: at 60 frames a second each step adds about
                // 0.017 s, so a 10 s timeout ends after roughly 600 frames if neither a reply nor
                // an error arrives.
                while (_www != null && !_www.isDone && string.IsNullOrEmpty(_www.error) && time < _timeout)
                {
                    time += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
                // The spinner is stopped however the wait ended.
                Handheld.StopActivityIndicator();

                if (!string.IsNullOrEmpty(_www.error))
                {
                    if (_www.responseHeaders.Count < 0)
                    {
                        PlatformDebugConsole.PrintError("url " + _url + " x-debug " + _www.responseHeaders["x-debug"]);
                        PlatformDebugConsole.PrintError("url " + _url + " x-post-body " + _www.responseHeaders["x-post-body"]);
                    }
                    PlatformDebugConsole.PrintError("_www.error = " + _www.error + " _url " + _url);
                    // Transport errors are also sent as a NetworkCallErrors analytics event with
                    // the error text and the REST type.
                    Analytics.CustomEvent("NetworkCallErrors", new Dictionary<string, object>
                    {
                    { "Error", _www.error },
                    { "RestType", _restType.ToString() }
                    });
                }


                // A wait that ran out with the transfer unfinished is handled the same as a
                // transport error.
                if (((time >= _timeout) && !_www.isDone) || !string.IsNullOrEmpty(_www.error))
                {
                    // The countdown call is not retried: it reports failure with true and ends the
                    // transfer.
                    if (_restType == REST.GET_CURRENT_COUNTDOWN)
                    {
                        if (OnCallFailed != null)
                        {
                            OnCallFailed(_restType, true);
                        }

                        StopRequest();
                    }
                    else
                    {
                        RetryCall();
                    }
                }
                else
                {
                    yield return _www;

                    if (!string.IsNullOrEmpty(_www.error))
                    {
                        if (_www.responseHeaders.Count == 0)
                        {
                            RetryCall();
                        }
                        else
                        {
                            SetData(_www.text, _www.responseHeaders["STATUS"]);
                        }
                    }
                    else
                    {
                        // The STATUS response header holds the HTTP status line that SetData
                        // parses.
                        SetData(_www.text, _www.responseHeaders["STATUS"]);
                    }
                }
            }
        }

        /*** Hi *****
        If deserialized data from server is not crash, it's done at here.
        *************/
        private void SetData(string responseRaw, string statusValue)
        {
            // Reads the code from a status line such as HTTP/1.1 412 Precondition Failed:
            // splitting on spaces leaves 412 as the second part.
            SetData(responseRaw, int.Parse(statusValue.Split(' ')[1]));
        }

        /// <summary>
        /// Expects the body to be a JSON array: element 0 an object with a code, element 1 the data
        /// and, when there are three or more, a timestamp as the last element. The fields are reset
        /// first, so an empty body leaves the code and timestamp at -1 and the data empty.
        /// </summary>
        private void SetData(string responseRaw, int statusCode)
        {
            _statusCode = statusCode;
            _responseCode = -1;
            _timeStamp = -1;
            _responseData = string.Empty;

            if (responseRaw != null && responseRaw != string.Empty)
            {
                object[] outputRaw = JsonConvert.DeserializeObject<object[]>(responseRaw);

                if (outputRaw.Length > 0)
                {
                    // For example [{"code":0},{"coins":5},12345] gives code 0, data as the JSON
                    // text of {"coins":5}, and timestamp 12345.
                    _responseCode = JsonConvert.DeserializeObject<CodeSection>(outputRaw[0].ToString()).code;
                }

                if (outputRaw.Length > 1)
                {
                    _responseData = outputRaw[1].ToString();
                }

                if (outputRaw.Length > 2)
                {
                    // The timestamp comes from the last element, so with four or more elements the
                    // middle ones are ignored.
                    _timeStamp = long.Parse(outputRaw[outputRaw.Length - 1].ToString());
                }
            }

            // The transfer is ended before dispatch, so a handler that retries or starts another
            // call finds no open _www.
            StopRequest();

            switch (_statusCode)
            {
                case 200:
                    // A negative code on 200 is a refusal, and its absolute value goes through the
                    // 412 codes: -10 leads to SessionExpiration, and an empty body's -1 becomes 1,
                    // which reaches ResponseStatus412. Only codes of 0 or more reach
                    // ResponseStatus200.
                    if (_responseCode < 0)
                    {
                        _responseCode = Mathf.Abs(_responseCode);
                        CheckFailed412(_responseCode);
                    }
                    else
                    {
                        ResponseStatus200();
                    }
                    break;
                case 401:
                    ResponseStatus401();
                    break;
                case 412:
                    CheckFailed412(_responseCode);
                    break;
                // Any other status, such as 500, sends issue500 as a backup report; a BACKUP
                // request goes to ResponseStatusFailed instead, so a failing report does not raise
                // another report.
                default:
                    if (_restType != REST.BACKUP)
                    {
                        NetworkCommunication.Instance.SecondaryBackup(issue500);
                    }
                    else
                    {
                        ResponseStatusFailed();
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps the server's code to an action: the session codes 10, 11, 20, 30, 40 and 50 all
        /// expire the session, 12 is treated like an unknown status, and any other code goes to the
        /// subclass's ResponseStatus412.
        /// </summary>
        private void CheckFailed412(int responseCode)
        {
            switch (responseCode)
            {
                case 10://No Authorization Header
                    SessionExpiration();
                    break;
                case 11://User Not Logged In
                    SessionExpiration();
                    break;
                case 12://Token Not Found(Not get a json from client)
                    if (_restType != REST.BACKUP)
                    {
                        NetworkCommunication.Instance.SecondaryBackup(issue500);
                    }
                    else
                    {
                        ResponseStatusFailed();
                    }
                    break;
                case 20://custom exception
                    SessionExpiration();
                    break;
                case 30://Not Found
                    SessionExpiration();
                    break;
                case 40://Forbiden
                    SessionExpiration();
                    break;
                case 50://InvalidContent
                    SessionExpiration();
                    break;
                default:
                    ResponseStatus412();
                    break;
            }
        }

        /// <summary>
        /// Default handling when no reply comes: a no-internet popup whose close reports failure
        /// with true. Subclasses may replace it with a silent failure.
        /// </summary>
        protected virtual void ResponseStatusNoInternet()
        {
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"),
                null, null,
                (type) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, true);
                    }
                });
        }

        /// <summary>
        /// A 401 marks the Facebook token as expired through FacebookManager.
        /// </summary>
        protected virtual void ResponseStatus401()
        {
            FacebookManager.Instance.FBTokenExpiration(false);
        }

        /// <summary>
        /// The shared isSessionExpired flag lets only the first expiring reply act while it stays
        /// set, so parallel failures open one popup.
        /// </summary>
        private void SessionExpiration()
        {
            if (!NetworkCommunication.Instance.isSessionExpired)
            {
                NetworkCommunication.Instance.isSessionExpired = true;
                // At scene index 0 the whole game restarts instead of showing a popup;
                // SINGLE_GAME_PLATFORM decides which scene manager is read.
                if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && ((int)PlatformPanelManager.Instance.currentScene) != 0) ||
               (!ExclusiveConstants.SINGLE_GAME_PLATFORM && ((int)SceneManager.Instance.currentScene) != 0))
                {
                    // On a login or register panel, the data is reset and the reconnection
                    // callback runs without any popup.
                    if (PanelManager.Instance.lastPanel != null &&
                   (PanelManager.Instance.lastPanel.type == PANEL.LOGIN_CHOICE ||
                    PanelManager.Instance.lastPanel.type == PANEL.LOGIN_EMAIL ||
                    PanelManager.Instance.lastPanel.type == PANEL.REGISTER_EMAIL))
                    {
                        NetworkCommunication.Instance.ResetAllData(true);
                        NetworkCommunication.Instance.ReConnectionCallback(true);
                    }
                    else
                    {
                        ForegroundManager.Instance.HideLoader();

                        ForegroundManager.Instance.OpenPopupSpecial(POPUP.SESSION_EXPIRED,
                            Constants.GetSpecialInfo("session_expired"), null, null,
                            (data) =>
                            {
                                // When the popup closes, all data is reset and the login choice
                                // panel opens, switching to MAIN first when another scene is
                                // showing.
                                NetworkCommunication.Instance.ResetAllData(true);
                                if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
                               (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
                                {
                                    PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
                                }
                                else if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                                {
                                    PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
                                }
                                else
                                {
                                    SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
                                }
                            });
                    }
                }
                else
                {
                    NetworkCommunication.Instance.DestroyAllObjectsAndReStart(true);
                }
            }
        }

        /// <summary>
        /// Derives the login secret from this device's unique identifier: the MD5 of a fixed
        /// prefix, the identifier and a fixed suffix, written as lowercase hex with two digits per
        /// byte, so always 32 characters and the same each time on one device.
        /// </summary>
        protected string GetSecret()
        {
            string decodeKey = "SECRET_PREFIX_PLACEHOLDER";
            MD5 md5 = MD5.Create();
            string decodeSecret = decodeKey + NetworkCommunication.Instance.GetUniqueIdentifier() + "SECRET_SUFFIX_PLACEHOLDER";

            byte[] rawSecret = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(decodeSecret));

            System.Text.StringBuilder extractedSecret = new System.Text.StringBuilder();
            for (int i = 0; i < rawSecret.Length; ++i)
            {
                extractedSecret.Append(rawSecret[i].ToString("x2"));
            }
            return extractedSecret.ToString();
        }

        /// <summary>
        /// Clears the stored user id and access token before any popup, so a failed login leaves no
        /// old session behind; every popup reports failure with false when closed.
        /// </summary>
        protected void LoginEmailFailed()
        {
            NetworkID.DeleteID("BigTimeUserID");
            NetworkID.DeleteID("BigTimeUserAccessToken");

            switch (_responseCode)
            {
                // Code 1 is an invalid email and 6 an email already used by a Facebook account; 2
                // and any other code show the general failure popup.
                case 1:
                    ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_invalid"),
                        null, null,
                        (data) =>
                        {
                            if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, false);
                            }
                        });
                    break;
                case 2:
                    ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"),
                        null, null,
                        (data) =>
                        {
                            if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, false);
                            }
                        });
                    break;
                case 6:
                    ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_email_used_by_facebook"),
                        null, null,
                        (data) =>
                        {
                            if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, false);
                            }
                        });
                    break;
                default:
                    ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"),
                        null, null,
                        (data) =>
                        {
                            if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, false);
                            }
                        });
                    break;
            }
        }

        /// <summary>
        /// Ends the current transfer by stopping its timer entry and disposing and clearing _www; a
        /// second call finds _www null and skips the disposal.
        /// </summary>
        protected void StopRequest()
        {
            TimeManager.Instance.StopTimer(WaitForRequest());

            if (_www != null)
            {
                // The spinner covers disposing an unfinished transfer.
                bool isUnfinished = !_www.isDone;
                if (isUnfinished)
                {
                    Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
                    Handheld.StartActivityIndicator();
                }

                _www.Dispose();
                _www = null;

                if (isUnfinished)
                {
                    Handheld.StopActivityIndicator();
                }
            }
        }

        /// <summary>
        /// Ends the transfer and counts the attempt. Below MAX_RETRY it queues WaitForRequest again
        /// with the same headers and body; otherwise it goes to ResponseStatusNoInternet.
        /// </summary>
        protected void RetryCall()
        {
            StopRequest();
            _retryCount++;
            TimeManager.Instance.StopTimer(WaitForRequest());

            // The count is compared after its increment, so with MAX_RETRY at 0 this branch is
            // always taken and no request is resent.
            if (_retryCount >= MAX_RETRY)
            {
                ResponseStatusNoInternet();
            }
            else
            {
                TimeManager.Instance.AddTimer(WaitForRequest());
            }
        }
    }

    /// <summary>
    /// Requests ads by the id list from TalnetroAdsManager. Code 0 passes the data on and other
    /// codes call neither callback; refusals retry, which ends in a silent failure through the
    /// override below.
    /// </summary>
    public class GetTalnetroAds : NetworkRequest
    {
        public GetTalnetroAds(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
        {
        }

        protected override void Initialize()
        {
            AddField("talnetroAdIds", TalnetroAdsManager.Instance.GetAdIdsStringList());
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
        }

        protected override void ResponseStatus412()
        {
            RetryCall();
        }

        protected override void ResponseStatusFailed()
        {
            RetryCall();
        }

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }
    }

    /// <summary>
    /// Tells the server the asset bundle is loaded. On code 0 the BigTimeBundleLoaded preference is
    /// set to 1 before the success callback runs; other codes retry.
    /// </summary>
    public class AssetBundleLoaded : NetworkRequest
    {
        public AssetBundleLoaded(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
        {
        }

        protected override void Initialize()
        {
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                PlayerPrefs.SetInt("BigTimeBundleLoaded", 1);
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                RetryCall();
            }
        }

        protected override void ResponseStatus412()
        {
            RetryCall();
        }

        protected override void ResponseStatusFailed()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }
    }

    /// <summary>
    /// Fetches asset bundle data for this platform, sending cv as 0. Code 1 offers an optional
    /// update, and code 2 forces one, whether it comes on 412 or as -2 on 200.
    /// </summary>
    public class GetAssetBundle : NetworkRequest
	{
		public GetAssetBundle(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void Initialize()
        {
			AddField("cv", "0");
            AddField("platform", Constants.PLATFORM);
		}

		protected override void ResponseStatus200()
		{
			if(_responseCode == 0)
			{
				if (OnCallSucceed != null)
				{
					OnCallSucceed(_restType, _responseData);
				}
			}
			else if(_responseCode == 1)
			{
                // The first callback continues with the received data; the second resets all data
                // and opens the store page.
                ForegroundManager.Instance.OpenPopupSpecial(POPUP.VERSION_AVAILABLE, Constants.GetSpecialInfo("version_available"),
	                null, null,
	                (data) =>
	                {
						if (OnCallSucceed != null)
						{
							OnCallSucceed(_restType, _responseData);
						}
	                },
					(data) =>
					{
                        NetworkCommunication.Instance.ResetAllData(true);
                        OpenAppStore.Open("APP_STORE_ID_PLACEHOLDER", "PACKAGE_NAME_PLACEHOLDER");
					});
			}
			else
			{
				RetryCall();
			}
		}

		protected override void ResponseStatus412()
		{
			if(_responseCode == 2)
			{
                // Only the store path is offered, and neither OnCallSucceed nor OnCallFailed is
                // called.
                ForegroundManager.Instance.OpenPopupSpecial(POPUP.VERSION_NEED, Constants.GetSpecialInfo("version_need"),
					null, null,
					(data) =>
					{
                        NetworkCommunication.Instance.ResetAllData(true);
                        OpenAppStore.Open("APP_STORE_ID_PLACEHOLDER", "PACKAGE_NAME_PLACEHOLDER");
					});
            }
            else
            {
                RetryCall();
            }
		}

		protected override void ResponseStatusFailed()
		{
			RetryCall();
		}

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }
    }

    /// <summary>
    /// Device login with the device id and its secret. Code 0 stores the four credentials before
    /// the success callback runs; any other code is a refusal.
    /// </summary>
    public class Login : NetworkRequest
    {
        /// <summary>
        /// No token by default, since a successful login is what stores appId and appToken.
        /// </summary>
        public Login(REST restType, string url, bool needToken = false) : base(restType, url, needToken)
        {
        }

        protected override void Initialize()
        {
            AddField("deviceId", NetworkCommunication.Instance.GetUniqueIdentifier());
            AddField("secret", GetSecret());
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                // The four keys are read in order, and a missing one throws at its indexer,
                // leaving any earlier values already stored.
                Dictionary<string, string> credentials = JsonConvert.DeserializeObject<Dictionary<string, string>>(_responseData);
                NetworkID.UserID = credentials["userId"];
                NetworkID.UserAccessToken = credentials["accessToken"];
                NetworkID.AppID = credentials["appId"];
                NetworkID.AppToken = credentials["appToken"];
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                // Any positive code on 200, and any 412 routed to the handler below, clears the
                // user keys and shows the matching popup.
                LoginEmailFailed();
            }
        }

        protected override void ResponseStatus412()
        {
            LoginEmailFailed();
        }

        protected override void ResponseStatusFailed()
        {
            // Status failures retry, and since Login keeps the base no-internet handler, this ends
            // in the popup and a failure reported with true.
            RetryCall();
        }
    }

    /// <summary>
    /// Success only on code 0, with the version the server holds. Other codes are retried.
    /// </summary>
    public class CheckVersion : NetworkRequest
    {
        public CheckVersion(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
        {
        }

        protected override void Initialize()
        {
            AddField("platform", Constants.PLATFORM);
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                // As with Login, retries end in the base no-internet popup, because this class
                // keeps the base handler.
                RetryCall();
            }
        }

        protected override void ResponseStatus412()
        {
            RetryCall();
        }

        protected override void ResponseStatusFailed()
        {
            RetryCall();
        }
    }

    /// <summary>
    /// A call that succeeds only on code 0; any other answer, and no answer, fails with false,
    /// without a popup.
    /// </summary>
    public abstract class QuietRequest : NetworkRequest
    {
        public QuietRequest(REST restType, string url, bool needToken) : base(restType, url, needToken)
        {
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                // Only positive codes get here, since SetData sends negative ones to
                // CheckFailed412.
                ResponseStatusFailed();
            }
        }

        protected override void ResponseStatus412()
        {
            ResponseStatusFailed();
        }

        protected override void ResponseStatusFailed()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }
    }

    public class AddAppBonusCredit : QuietRequest
    {
        private string _gameName;
        private string _eventId;
        private int _count;
        private string _code;

        /// <summary>
        /// The values are held until Start, because Initialize adds them only after construction;
        /// count is sent as decimal text.
        /// </summary>
        public AddAppBonusCredit(REST restType, string url, string gameName, string eventId, int count, string code, bool needToken = true) : base(restType, url, needToken)
        {
            _gameName = gameName;
            _eventId = eventId;
            _count = count;
            _code = code;
        }

        protected override void Initialize()
        {
            AddField("gameName", _gameName);
            AddField("eventId", _eventId);
            AddField("count", _count.ToString());
            AddField("code", _code);
        }
    }

    /// <summary>
    /// Sends the issue500 line of a call the server answered unexpectedly; being quiet, a report
    /// never shows a popup or reports itself.
    /// </summary>
    public class SecondaryBackup : QuietRequest
    {
        private string _issue;

        public SecondaryBackup(REST restType, string url, string issue, bool needToken = true) : base(restType, url, needToken)
        {
            _issue = issue;
        }

        protected override void Initialize()
        {
            AddField("issue", _issue);
        }
    }

    /// <summary>
    /// Connection probe without credentials.
    /// </summary>
    public class CheckConnection : QuietRequest
    {
        /// <summary>
        /// Sends only fullversion, because needToken defaults to false and Initialize adds nothing.
        /// </summary>
        public CheckConnection(REST restType, string url, bool needToken = false) : base(restType, url, needToken)
        {
        }

        protected override void Initialize()
        {
        }
    }

    /// <summary>
    /// The mini-game's score and its progress string; success carries the progress the server
    /// keeps, and a failure leaves the game over screen as it is.
    /// </summary>
    public class SubmitScore : QuietRequest
    {
        private int _score;
        private string _progress;

        /// <summary>
        /// gameId comes from ExclusiveConstants.MINIGAME_ID, so the score and progress are filed
        /// under this build's game.
        /// </summary>
        public SubmitScore(REST restType, string url, int score, string progress, bool needToken = true) : base(restType, url, needToken)
        {
            _score = score;
            _progress = progress;
        }

        protected override void Initialize()
        {
            AddField("gameId", ExclusiveConstants.MINIGAME_ID);
            AddField("score", _score.ToString());
            AddField("progress", _progress);
        }
    }
}
