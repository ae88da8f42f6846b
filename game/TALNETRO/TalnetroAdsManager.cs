using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// Holds the platform's own ad ids (set in the scene) and, after each login, asks the server
    /// for those ads and keeps the answer.
    /// </summary>
    public class TalnetroAdsManager : Singleton<TalnetroAdsManager>
    {
        [SerializeField]
        private string[] _talnetroAdIds = new string[0];

        private string _talnetroAdsData = string.Empty;

        /// <summary>
        /// The server's last answer, as it came; empty until one arrives.
        /// </summary>
        public string talnetroAdsData
        {
            get
            {
                return _talnetroAdsData;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }

        private void OnEnable()
        {
            NetworkCommunication.OnLoginGameFinished += LoginGameFinished;
            NetworkCommunication.OnGetTalnetroAds += ReceivedTalnetroAds;
        }

        private void OnDisable()
        {
            NetworkCommunication.OnLoginGameFinished -= LoginGameFinished;
            NetworkCommunication.OnGetTalnetroAds -= ReceivedTalnetroAds;
        }

        /// <summary>
        /// The ids joined with commas and no spaces, e.g. "3,7"; empty when there are none.
        /// </summary>
        public string GetAdIdsStringList()
        {
            return string.Join(",", _talnetroAdIds);
        }

        private void LoginGameFinished()
        {
            NetworkCommunication.Instance.GetTalnetroAds();
        }

        private void ReceivedTalnetroAds(string data)
        {
            _talnetroAdsData = data;
        }
    }
}
