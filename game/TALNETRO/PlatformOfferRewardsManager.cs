/*
 * Keeps a persistent singleton that tracks which numeric reward indices the player has already
 * received, and stores that list in PlayerPrefs as an encrypted comma-separated string. It also
 * grants a one-time bonus of draw points. CallForCurrentAppRewardCredit either asks
 * NetworkCommunication to add the bonus credit or, when no bonus event id comes back, only records
 * the reward index. A success event named "Bonus" then records the index and adds APP_BONUS_CREDIT
 * to the encrypted draw-point total. Awake does not read the saved list, so
 * loadReceivedTicketsForGames has to run before the list is queried.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;
using System.Text;

namespace TALNETRO
{
    public class PlatformOfferRewardsManager : MonoBehaviour
    {
        /// <summary>
        /// Set only by the Instance getter, which reuses a scene object when one exists.
        /// </summary>
        private static PlatformOfferRewardsManager _instance = null; 

        /// <summary>
        /// Stays empty when the FreeStuffOffers text resource is absent.
        /// </summary>
        private string _freeStuffOffersData = string.Empty;
        /// <summary>
        /// Received reward indices; updateReceivedTickets checks Contains before adding, so entries
        /// added through it are unique.
        /// </summary>
        private List<int> _receivedTicketList = new List<int> ();

        public static PlatformOfferRewardsManager Instance
        {
            get
            {
                // Lazy lookup: it searches the loaded scenes first and creates a new GameObject
                // only if none is found.
                if(_instance == null)
                {
                    _instance = FindObjectOfType(typeof(PlatformOfferRewardsManager)) as PlatformOfferRewardsManager;
                    if(_instance == null)
                    {
                        _instance = new GameObject("PlatformOfferRewardsManager").AddComponent<PlatformOfferRewardsManager>();
                    }
                }

                return _instance;
            }
        }

        public string freeStuffOffersData
        {
            get
            {
                return _freeStuffOffersData;
            }
        }

        void Awake()
        {
            // Lets the list and the event subscriptions survive scene loads.
            DontDestroyOnLoad(this.gameObject);
            PlayerPrefs.DeleteKey("BT_RewardedR");
            // Subscribed here and removed in OnDisable; Awake runs once per component, so
            // re-enabling it does not attach the handlers again.
            NetworkCommunication.OnAddedAppBonusCreditSucceed += OnAddedAppBonusCreditSucceed;
            NetworkCommunication.OnAddedAppBonusCreditFailed += OnAddedAppBonusCreditFailed;

            TextAsset freeStuffOffers = Resources.Load<TextAsset>("FreeStuffOffers");
            if(freeStuffOffers != null)
            {
                _freeStuffOffersData = freeStuffOffers.text;
            }
        }

        void OnDisable()
        {
            NetworkCommunication.OnAddedAppBonusCreditSucceed -= OnAddedAppBonusCreditSucceed;
            NetworkCommunication.OnAddedAppBonusCreditFailed -= OnAddedAppBonusCreditFailed;
        }

        /// <summary>
        /// Returns the live list, so changes a caller makes are written out on the next save.
        /// </summary>
        public List<int> getReceivedTicketList()
        {
            return _receivedTicketList;
        }

        /// <summary>
        /// Joins the indices with commas, e.g. [3, 7, 12] gives "3,7,12"; an empty list gives an
        /// empty string.
        /// </summary>
        public string getReceivedTicketListsString()
        {
            string receivedTicketString = string.Empty;

            for(int i=0; i<_receivedTicketList.Count; i++)
            {
                if(i != 0)
                {
                    receivedTicketString += "," + _receivedTicketList[i] + string.Empty;
                }
                else
                {
                    receivedTicketString += string.Empty + _receivedTicketList[i] + string.Empty;
                }
            }

            return receivedTicketString;
        }

        /// <summary>
        /// Parses the index, adds it only if it is new, and returns true only in that case. Null or
        /// empty input returns false. Non-numeric text makes Int32.Parse throw.
        /// </summary>
        public bool updateReceivedTickets(string appReward)
        {
            if(string.IsNullOrEmpty(appReward))
                return false;

            bool bNeedToUpdateTicket = false;
            int reward = Int32.Parse(appReward);

            // Index 5 is never recorded and returns before anything is saved.
            if (reward == 5)
            {
                return false;
            }
                
            if(!_receivedTicketList.Contains(reward))
            {
                _receivedTicketList.Add(reward);
                bNeedToUpdateTicket = true;
            }

            // Runs even when nothing was added, so each accepted call rewrites the stored entry.
            saveReceivedTicketsForGames();

            return bNeedToUpdateTicket;
        }

        private void saveReceivedTicketsForGames()
        {
            string encryptReceivedTicketLists = Encryption.Encrypt("<ENCRYPTION_KEY>", "<APP_KEY>", getReceivedTicketListsString());
            PlayerPrefs.SetString("BT_RGTickets", encryptReceivedTicketLists);
        }

        /// <summary>
        /// Merges the saved indices into the current list one at a time through
        /// updateReceivedTickets, which skips duplicates and saves after each one. For example,
        /// "3,7" adds 3 and saves "3", then adds 7 and saves "3,7".
        /// </summary>
        public void loadReceivedTicketsForGames()
        {
            string receivedTicketString = PlayerPrefs.GetString("BT_RGTickets", string.Empty);

            if(receivedTicketString != string.Empty)
            {
                string decryptedTicketString = Encryption.Decrypt("<ENCRYPTION_KEY>", "<APP_KEY>", receivedTicketString);

                string[] ticketList = decryptedTicketString.Split(',');

                if(ticketList.Length > 0)
                {
                    for(int i=0; i<ticketList.Length; i++)
                    {
                        updateReceivedTickets(ticketList[i]);
                    }
                }
            }    
        }

        /// <summary>
        /// Returns -1 when the minigame reward is already recorded or the network is unavailable;
        /// otherwise it returns the bonus amount.
        /// </summary>
        public long GetReward()
        {
            int adsId = ExclusiveConstants.MINIGAME_REWARD_INDEX;

            if(_receivedTicketList.Contains(adsId))
            {
                return -1;
            }
            else
            {
                if(NetworkListener.Instance.AbleToConnectWithNetwork(false))
                {
                    return ExclusiveConstants.APP_BONUS_CREDIT;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// True only when the parsed index is not yet in the list.
        /// </summary>
        public bool IsRewardAvailable(string rewardType)
        {
            if(string.IsNullOrEmpty(rewardType))
            {
                return false;
            }
            else
            {
                int reward = Int32.Parse(rewardType);

                if(_receivedTicketList.Contains(reward))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Does nothing offline. Online, an empty event id means the reward is already recorded, so
        /// AddRewardToUserData only re-saves the list.
        /// </summary>
        public void CallForCurrentAppRewardCredit()
        {
            if(NetworkListener.Instance.AbleToConnectWithNetwork(false))
            {
                string userBonusEventId = GetBonusEventID();
                if(userBonusEventId != string.Empty)
                {
                    // OnAddedAppBonusCreditSucceed reacts only to the game name "Bonus", the same
                    // as the first argument here.
                    NetworkCommunication.Instance.AddAppBonusCredit("Bonus", userBonusEventId, 1, GetBonusEventCode());
                }
                else
                {
                    AddRewardToUserData();
                }
            }
        }

        public string GetBonusEventID()
        {
            int adsId = ExclusiveConstants.MINIGAME_REWARD_INDEX;

            if(_receivedTicketList.Contains(adsId) || !NetworkListener.Instance.AbleToConnectWithNetwork(false))
            {
                return string.Empty;
            }

            return "user_bonus_sp17";
        }

        /// <summary>
        /// Uses the same conditions as GetBonusEventID, so the two are either both empty or both
        /// set.
        /// </summary>
        public string GetBonusEventCode()
        {
            int adsId = ExclusiveConstants.MINIGAME_REWARD_INDEX;

            if(_receivedTicketList.Contains(adsId) || !NetworkListener.Instance.AbleToConnectWithNetwork(false))
            {
                return string.Empty;
            }

            return "sp17";
        }

        /// <summary>
        /// Grants only when the credit is positive and the index is newly recorded, so a repeated
        /// success event adds nothing. For example, stored draw points of 100 with a credit of 50
        /// become 150, written back encrypted.
        /// </summary>
        private void CallForCurrentAppRewardCreditSuccess()
        {
            bool bNeedToUpdateTicket = false;

            if(ExclusiveConstants.APP_BONUS_CREDIT > 0)
            {
                bNeedToUpdateTicket = updateReceivedTickets(ExclusiveConstants.MINIGAME_REWARD_INDEX.ToString());

                if(bNeedToUpdateTicket)
                {
                    long previousValue = Encryption.DecryptLong("<ENCRYPTION_KEY>", "<APP_KEY>", PlayerProfile.DrawPoints);
                    long newValue = previousValue + ExclusiveConstants.APP_BONUS_CREDIT;
                    PlayerProfile.DrawPoints = Encryption.Encrypt("<ENCRYPTION_KEY>", "<APP_KEY>", newValue);
                    ForegroundManager.Instance.stripPanel.UpdateTicketOnly (true);
					ForegroundManager.Instance.stripPanel.UpdateLevelBar();

                    // Single-game builds report the current game's name; other builds report a
                    // fixed name.
                    if(ExclusiveConstants.SINGLE_GAME_PLATFORM)
                    {
                        Analytics.CustomEvent("Ads Completed Per User", new Dictionary<string, object>
                            {
                                { "Game Name", PlatformPanelManager.Instance.gameInfo.GameName }
                            });
                    }
                    else
                    {
                        Analytics.CustomEvent("Ads Completed Per User", new Dictionary<string, object>
                            {
                                { "Game Name", "Big Time" }
                            });
                    }
                }
            }
        }

        void OnAddedAppBonusCreditSucceed(string gameName)
        {
			PlatformDebugConsole.Print("*** OnAddedAppBonusCreditSucceed gameName " + gameName, false);

            if(gameName == "Bonus")
            {
                // Goes through Instance, so the award lands on the singleton even if another
                // component received the event.
                Instance.AwardAddedAppBonusCredit();
            }
        }
		
        /// <summary>
        /// Only logs, so the list is unchanged and the reward stays available.
        /// </summary>
        void OnAddedAppBonusCreditFailed()
        {
			PlatformDebugConsole.Print("*** OnAddedAppBonusCreditFailed ", false);
        }

        public void AwardAddedAppBonusCredit()
        {
            CallForCurrentAppRewardCreditSuccess();
        }

        /// <summary>
        /// Records the minigame index without adding any draw points.
        /// </summary>
        public void AddRewardToUserData()
        {
            updateReceivedTickets(ExclusiveConstants.MINIGAME_REWARD_INDEX.ToString());
        }
    }
}
