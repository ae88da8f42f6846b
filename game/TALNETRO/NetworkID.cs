/*
 * Keeps the user and app credentials in PlayerPrefs behind static properties and records where
 * blank values came from. Each setter stores its value. A blank value also makes TrackEmptyKey
 * capture up to three calling method names, kept per key for the access token, app token and app
 * id, and a non-blank value clears that key's record. RecordAnyIncorrectEmptyKey, called by
 * network requests, sends one analytics event for each record still set.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;

namespace TALNETRO
{
    public class NetworkID
    {
        /// <summary>
        /// Getters return an empty string when the key is missing.
        /// </summary>
        public static string UserID
        {
            get
            {
                return PlayerPrefs.GetString("BigTimeUserID", string.Empty);
            }
            set
            {
                // A blank user id is logged, but no caller record is kept for this key.
                if (string.IsNullOrEmpty(value))
                {
                    TrackEmptyKey("BigTimeUserID");
                }

                PlayerPrefs.SetString("BigTimeUserID", value);
            }
        }

        public static string UserAccessToken
        {
            get
            {
                return PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    TrackEmptyKey("BigTimeUserAccessToken");
                }
                else
                {
                    // A non-blank value clears any earlier record, so analytics report only blanks
                    // still in effect.
                    _functionToSetBlankAccessToken = string.Empty;
                }

                PlayerPrefs.SetString("BigTimeUserAccessToken", value);
            }
        }

        public static string AppID
        {
            get
            {
                return PlayerPrefs.GetString("BigTimeAppID", string.Empty);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    TrackEmptyKey("BigTimeAppID");
                }
                else
                {
                    _functionToSetBlankAppID = string.Empty;
                }

                PlayerPrefs.SetString("BigTimeAppID", value);
            }
        }

        public static string AppToken
        {
            get
            {
                return PlayerPrefs.GetString("BigTimeAppToken", string.Empty);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    TrackEmptyKey("BigTimeAppToken");
                }
                else
                {
                    _functionToSetBlankAppToken = string.Empty;
                }

                PlayerPrefs.SetString("BigTimeAppToken", value);
            }
        }

        /// <summary>
        /// Only the two user keys are handled, each followed by a blank-key log; any other key is
        /// ignored.
        /// </summary>
        public static void DeleteID(string idKey)
        {
            switch (idKey)
            {
                case "BigTimeUserID":
                    PlayerPrefs.DeleteKey("BigTimeUserID");
                    TrackEmptyKey("BigTimeUserID");
                    break;
                case "BigTimeUserAccessToken":
                    PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
                    TrackEmptyKey("BigTimeUserAccessToken");
                    break;
            }
        }

        private static string _functionToSetBlankAppID = string.Empty;
        private static string _functionToSetBlankAppToken = string.Empty;
        private static string _functionToSetBlankAccessToken = string.Empty;

        /// <summary>
        /// Frames 0 and 1 are this method and the setter or DeleteID, so names start at frame 2 and
        /// at most three are kept, joined by hyphens. For example, AppID set inside
        /// Login.ResponseStatus200, reached through both SetData overloads, can give
        /// ResponseStatus200-SetData-SetData.
        /// </summary>
        private static void TrackEmptyKey(string key)
        {
            string methodInfo = string.Empty;
            StackTrace stackTrace = new StackTrace();
            if (stackTrace != null && stackTrace.GetFrame(1) != null)
            {
                int traceNumber = 0;
                for (int i = 2; i < stackTrace.FrameCount; ++i)
                {
                    if (traceNumber < 3)
                    {
                        methodInfo += stackTrace.GetFrame(i).GetMethod().Name;
                        traceNumber++;
                        if (traceNumber < 3)
                        {
                            methodInfo += "-";
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Every blank write is printed with its key and call path, for all four keys including
            // UserID.
            PlatformDebugConsole.Print(" ##### IT HAPPENED ##### " + key + " - " + methodInfo, true);
            if (key == "BigTimeUserAccessToken")
            {
                _functionToSetBlankAccessToken = methodInfo;
            }
            else if (key == "BigTimeAppToken")
            {
                _functionToSetBlankAppToken = methodInfo;
            }
            else if (key == "BigTimeAppID")
            {
                _functionToSetBlankAppID = methodInfo;
            }
        }

        /// <summary>
        /// Records are not cleared here, so each triggering request repeats the same events until a
        /// non-blank value is set.
        /// </summary>
        public static void RecordAnyIncorrectEmptyKey(string networkCall)
        {
            // CallWithPath joins both parts, for example BACKUP |
            // ResponseStatus200-SetData-SetData.
            if (!string.IsNullOrEmpty(_functionToSetBlankAccessToken))
            {
                Analytics.CustomEvent("BigTimeUserAccessToken-EmptyNull",
                    new Dictionary<string, object>
                    {
                    { "From_Function", _functionToSetBlankAccessToken },
                    { "NetworkCall", networkCall },
                    { "CallWithPath", networkCall + " | " + _functionToSetBlankAccessToken }
                    });
            }

            if (!string.IsNullOrEmpty(_functionToSetBlankAppToken))
            {
                Analytics.CustomEvent("BigTimeAppToken-EmptyNull",
                    new Dictionary<string, object>
                    {
                    { "From_Function", _functionToSetBlankAppToken },
                    { "NetworkCall", networkCall },
                    { "CallWithPath", networkCall + " | " + _functionToSetBlankAppToken }
                    });
            }

            if (!string.IsNullOrEmpty(_functionToSetBlankAppID))
            {
                Analytics.CustomEvent("BigTimeAppID-EmptyNull",
                    new Dictionary<string, object>
                    {
                    { "From_Function", _functionToSetBlankAppID },
                    { "NetworkCall", networkCall },
                    { "CallWithPath", networkCall + " | " + _functionToSetBlankAppID }
                    });
            }
        }
    }
}
