/*
 * Tracks whether the game can reach the server and shows or hides the no-connection alerts and
 * ticket lock on the main and game scenes. A single persistent instance counts a timer down in
 * Update and, on the MAIN scene, asks NetworkCommunication for a connection check when it runs
 * out. The check's callback, successful calls and failed calls all feed UpdateStatus and the
 * cached Connected flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
    public class NetworkListener : MonoBehaviour
    {
        /// <summary>
        /// Seconds between checks while connected.
        /// </summary>
        private const float NETWORK_CHECK_INTERVAL = 10f;

        private static NetworkListener _instance;
        private bool _connected = true;

        private float _nextListen;

        /// <summary>
        /// Length of the ticket text when it was last measured, so the lock is moved only when that
        /// length changes.
        /// </summary>
        private int _ticketTextLength = 0;

        /// <summary>
        /// Finds an existing listener or creates one on a new GameObject on first use; Awake then
        /// keeps it across scene loads.
        /// </summary>
        public static NetworkListener Instance
        {
            get
            {
                if (_instance == null)
                {

                    _instance = FindObjectOfType(typeof(NetworkListener)) as NetworkListener;
                    if (_instance == null)
                    {
                        _instance = new GameObject("NetworkListener").AddComponent<NetworkListener>();
                    }
                }
                return _instance;
            }
        }

        public bool Connected
        {
            get
            {
                return _connected;
            }
        }

        private void Awake()
        {
            _connected = true;
            _nextListen = NETWORK_CHECK_INTERVAL;
            DontDestroyOnLoad(gameObject);
            CheckConnection();

            // The alerts start hidden when the strip exists, matching the connected state set
            // above.
            if (ForegroundManager.Instance.stripPanel.Online != null)
            {
                ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(false);
                ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(false);
                ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(false);
            }
        }

        /// <summary>
        /// While disconnected the countdown is capped at 1 and reduced twice per frame, so checks
        /// on MAIN come about every half second instead of every 10.
        /// </summary>
        private void Update()
        {
            _nextListen -= Time.deltaTime;
            if (!_connected)
            {
                if (_nextListen > 1)
                {
                    _nextListen = 1;
                }
                _nextListen -= Time.deltaTime;
            }

            if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
                (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
            {
                if (_nextListen <= 0)
                {
                    CheckConnection();
                }
            }
        }

        /// <summary>
        /// Both pausing and resuming ask for a check, without the countdown gate that
        /// CheckConnection uses.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            NetworkCommunication.Instance.CheckConnectionWithCallbackAndReturn(isConnectedCallback, 1);
        }

        /// <summary>
        /// Checks only when the countdown has reached zero, then restarts it at 10 s so checks
        /// don't pile up while one is pending.
        /// </summary>
        public void CheckConnection()
        {
            if (_nextListen <= 0)
            {
                NetworkCommunication.Instance.CheckConnectionWithCallbackAndReturn(isConnectedCallback, 1);
                _nextListen = NETWORK_CHECK_INTERVAL;
            }
        }

        private void isConnectedCallback(bool isConnect)
        {
            _nextListen = NETWORK_CHECK_INTERVAL;
            PlatformDebugConsole.Print("isConnectedCallback Setting _connected to " + isConnect);
            // A failed check is overruled when NetworkCommunication reports being online.
            if (!isConnect && NetworkCommunication.Instance.isOnline)
            {
                isConnect = true;
            }

            UpdateStatus(isConnect);
            _connected = isConnect;
        }

        /// <summary>
        /// Shows or hides the no-connection alerts and ticket lock only on the MAIN and GAME
        /// scenes; elsewhere nothing changes.
        /// </summary>
        private void UpdateStatus(bool isConnect)
        {
            bool isMainOrGameScreen = false;

            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                isMainOrGameScreen = PlatformPanelManager.Instance.currentScene == SCENE.MAIN ||
                        PlatformPanelManager.Instance.currentScene == SCENE.GAME;
            }
            else
            {
                isMainOrGameScreen = SceneManager.Instance.currentScene == SCENE.MAIN ||
                        SceneManager.Instance.currentScene == SCENE.GAME;
            }

            if (isMainOrGameScreen)
            {
                if (!isConnect)
                {
                    if (ForegroundManager.Instance.stripPanel.Online != null)
                    {
                        if (!ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.activeInHierarchy)
                        {
                            ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(true);
                            ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(true);
                            ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(true);
                        }

                        if (_ticketTextLength != ForegroundManager.Instance.stripPanel.Online.ticketSize.text.Length)
                        {
                            RectTransform ticketSimulateTransform = ForegroundManager.Instance.stripPanel.Online.ticketSize.GetComponent<RectTransform>();
                            if (ticketSimulateTransform != null) {
                                RectTransform ticketLockTransform = ForegroundManager.Instance.stripPanel.Online.ticketLock.GetComponent<RectTransform>();
                                if (ticketLockTransform != null)
                                {
                                    // Estimates the ticket text's width in units of fontSize /
                                    // 1.6: a base of 1.2 units, half a unit for each 1 or comma
                                    // and one unit for every other character, capped at 330, and
                                    // moves the lock that far left. For fontSize 32 and text
                                    // 1,250, a unit is 20, so 24 + 10 + 10 + 20 + 20 + 20 = 104
                                    // and x becomes -104.
                                    const float DEFAULT_TEXT_MAXWIDTH = 330.0f;
                                    const float SIZE_DIVIDE = 1.6f;
                                    int fontSize = ForegroundManager.Instance.stripPanel.Online.ticketSize.fontSize;
                                    float fontAspectRatio = 1.0f / SIZE_DIVIDE;
                                    string ticketText = ForegroundManager.Instance.stripPanel.Online.ticketSize.text;
                                    float strLen = (float)fontSize * fontAspectRatio * 1.2f;
                                    _ticketTextLength = ticketText.Length;
                                    for (int index = 0; index < ticketText.Length; ++index)
                                    {
                                        if (!ticketText[index].Equals(string.Empty))
                                        {
                                            // Make length calc for digit 1 and , at 0.5
                                            if (ticketText[index].ToString().IndexOf("1") != -1 ||
                                                ticketText[index].ToString().IndexOf(",") != -1)
                                            {
                                                strLen += fontSize * fontAspectRatio * 0.5f;
                                            }
                                            else
                                            {
                                                strLen += fontSize * fontAspectRatio;
                                            }
                                        }
                                    }

                                    if (strLen > DEFAULT_TEXT_MAXWIDTH)
                                    {
                                        strLen = DEFAULT_TEXT_MAXWIDTH;
                                    }

                                    ticketLockTransform.anchoredPosition = new Vector2(-strLen, ticketLockTransform.anchoredPosition.y);
                                }
                            }
                        }
                    }
                }
                else if(ForegroundManager.Instance.stripPanel.Online != null)
                {
                    // All three are hidden only when the first alert is showing, so repeated
                    // connected reports do no work.
                    if (ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.activeInHierarchy)
                    {
                        ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(false);
                        ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(false);
                        ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// A successful call counts as a passed check: the countdown restarts and the alerts are
        /// hidden.
        /// </summary>
        public void RecordSuccessfulCall()
        {
            _nextListen = NETWORK_CHECK_INTERVAL;
            PlatformDebugConsole.Print("RecordSuccessfulCall setting _connected to true");

            UpdateStatus(true);
            _connected = true;
        }

        /// <summary>
        /// Marks the connection lost, then lets the device's reachability decide, so a failed call
        /// with a network available leaves Connected true.
        /// </summary>
        public void RecordFailedCallToDb()
        {
            _connected = false;
            IsNetworkReachable(true);
        }

        private bool IsNetworkReachable(bool updateStrip = false)
        {
            // Reachability only tells whether a network is available, not whether the server
            // answers.
            bool networkReachable = !(Application.internetReachability == NetworkReachability.NotReachable);
            _connected = networkReachable;
            if (updateStrip)
            {
                UpdateStatus(_connected);
            }

            return networkReachable;
        }

        /// <summary>
        /// A cached true is returned without checking; otherwise reachability is queried and
        /// stored, which can turn Connected back on.
        /// </summary>
        public bool AbleToConnectWithNetwork(bool updateStrip = false)
        {
            if (_connected)
            {
                return true;
            }
            else
            {
                return IsNetworkReachable(updateStrip);
            }
        }
    }
}
