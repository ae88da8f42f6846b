/*
 * Runs a Kiip reward flow and then tears down the parent object. SwitchScene shows a loader,
 * clears any stored reward and saves a Kiip moment whose name is chosen from the decrypted last
 * draw credit amount. The Kiip callbacks then steer the flow: a failed session, a failed moment or
 * a moment with no poptart ends the offer, and otherwise the poptart is shown. A content callback
 * stores the reward quantity, encrypted, in _ticket. When the poptart is dismissed, a stored
 * reward is decrypted, shown in a popup and credited through the popup's callback before EndOffer
 * runs; with no stored reward, EndOffer runs at once.
 */
using UnityEngine;

namespace TALNETRO
{
    public class AnimationEvent : MonoBehaviour
    {
        /// <summary>
        /// kKey1 and kKey2 encrypt the quantity in onContentEvent and decrypt it in
        /// onDismissPoptartEvent, so both places must keep using the same pair.
        /// </summary>
        private const string kKey1 = "ENCRYPTION_KEY_PLACEHOLDER";
        private const string kKey2 = "ENCRYPTION_SALT_PLACEHOLDER";

        public Animator glowExplosion;

        /// <summary>
        /// Encrypted reward quantity from the last content callback; empty means no reward arrived,
        /// and SwitchScene clears it so an earlier flow's reward is not granted again.
        /// </summary>
        private string _ticket = string.Empty;

        /// <summary>
        /// Kiip's events are static, so a handler added here stays attached after this object is
        /// gone unless OnDisable removes it; every subscription here has a matching removal there.
        /// </summary>
        private void OnEnable()
        {
            Kiip.sessionFailedToStartEvent += sessionFailedToStartEvent;
            Kiip.sessionStartedEvent += sessionStartedEvent;     
            Kiip.onSaveMomentFailedEvent += onSaveMomentFailedEvent;
            Kiip.onSaveMomentFinishedEvent += onSaveMomentFinishedEvent;
            Kiip.onContentEvent += onContentEvent;
            Kiip.onShowNotificationEvent += onShowNotificationEvent;
            Kiip.onClickNotificationEvent += onClickNotificationEvent;
            Kiip.onDismissNotificationEvent += onDismissNotificationEvent;
            Kiip.onShowModalEvent += onShowModalEvent;
            Kiip.onDismissModalEvent += onDismissModalEvent;
            Kiip.onShowPoptartEvent += onShowPoptartEvent;
            Kiip.onDismissPoptartEvent += onDismissPoptartEvent;
            Kiip.onVideoShowEvent += onVideoShowEvent;
            Kiip.onVideoDismissEvent += onVideoDismissEvent;
        }

        private void OnDisable()
        {
            Kiip.sessionFailedToStartEvent -= sessionFailedToStartEvent;
            Kiip.sessionStartedEvent -= sessionStartedEvent;     
            Kiip.onSaveMomentFailedEvent -= onSaveMomentFailedEvent;
            Kiip.onSaveMomentFinishedEvent -= onSaveMomentFinishedEvent;
            Kiip.onContentEvent -= onContentEvent;
            Kiip.onShowNotificationEvent -= onShowNotificationEvent;
            Kiip.onClickNotificationEvent -= onClickNotificationEvent;
            Kiip.onDismissNotificationEvent -= onDismissNotificationEvent;
            Kiip.onShowModalEvent -= onShowModalEvent;
            Kiip.onDismissModalEvent -= onDismissModalEvent;
            Kiip.onShowPoptartEvent -= onShowPoptartEvent;
            Kiip.onDismissPoptartEvent -= onDismissPoptartEvent;
            Kiip.onVideoShowEvent -= onVideoShowEvent;
            Kiip.onVideoDismissEvent -= onVideoDismissEvent;
        }

        private void sessionFailedToStartEvent(string param)
        {
            Debug.Log("sessionFailedToStartEvent: " + param);
            // EndOffer destroys the parent GameObject, so no further step of this flow runs after
            // a failed session.
            EndOffer();
        }

        private void sessionStartedEvent()
        {
            
        }

        private void onSaveMomentFailedEvent(string param)
        {
            Debug.Log("onSaveMomentFailedEvent: " + param);
            EndOffer();
        }

        private void onSaveMomentFinishedEvent(bool hasPoptart)
        {
            Debug.Log("onSaveMomentFinishedEvent ---- " + hasPoptart);
            // With a poptart, the flow continues when its dismissal reaches onDismissPoptartEvent;
            // without one there is nothing to show, so the offer ends here.
            if(hasPoptart)
            {
                Kiip.showPoptart();
            }
            else
            {
                EndOffer();
            }
        }
       
        private void onContentEvent(Kiip.Content content)
        {
            Debug.Log("onContentEvent = " + content);
            // Each content callback overwrites _ticket, so only the last quantity received before
            // dismissal is rewarded.
            _ticket = Encryption.Encrypt(kKey1, kKey2, content.quantity);
        }

        private void onShowNotificationEvent()
        {

        }

        private void onClickNotificationEvent()
        {

        }

        private void onDismissNotificationEvent()
        {

        }

        private void onShowModalEvent()
        {
            
        }

        private void onDismissModalEvent()
        {

        }

        private void onShowPoptartEvent()
        {

        }

        private void onDismissPoptartEvent()
        {

            Debug.Log("onDismissPoptartEvent");
            // An empty _ticket means no content callback came in, so nothing is credited.
            if(!string.IsNullOrEmpty(_ticket))
            {
                var tickets = Encryption.DecryptInt(kKey1, kKey2, _ticket);
                // The amount is passed both as a number and as a comma-formatted string. Crediting
                // and EndOffer sit inside the popup callback, so they run only when the popup
                // invokes it.
                ForegroundManager.Instance.OpenPopupSpecial(POPUP.TICKET_EARNED, Constants.GetSpecialInfo("watched_video"), new long[] { tickets }, new[] { Conversion.AddCommas(tickets) }, (string type) =>
                    {
                        ScoreManager.Instance.AddCredit("Rewards", "rewards", tickets);
                        EndOffer();
                    });
            }
            else
            {
                EndOffer();
            }
        }

        private void onVideoShowEvent()
        {

        }
        private void onVideoDismissEvent()
        {

        }

        /// <summary>
        /// Entry point of the flow; the loader is shown before the moment is saved, and EndOffer is
        /// what moves on to the game selection panel.
        /// </summary>
        public void SwitchScene()
        {
            ForegroundManager.Instance.ShowLoader(true, false);

            _ticket = string.Empty;
            long credits = Encryption.DecryptLong("DRAW_CREDIT_KEY_PLACEHOLDER", "DRAW_CREDIT_SALT_PLACEHOLDER", PlayerProfile.LastDrawCredit);
            // Each branch picks a tier by half-open range, and the lower-bound checks repeat what
            // earlier branches already ruled out. For example, 0 or a negative value gives
            // "ticket_0", 999 gives "ticket_1", 4999 gives "ticket_1K", 5000 gives "ticket_5K",
            // and 100000 or more gives "ticket_100K".
            if(credits < 1)
            {
                Kiip.saveMoment("ticket_0");
            }
            else if(credits >= 1 && credits < 1000)
            {
                Kiip.saveMoment("ticket_1");
            }
            else if(credits >= 1000 && credits < 5000)
            {
                Kiip.saveMoment("ticket_1K");
            }
            else if(credits >= 5000 && credits < 10000)
            {
                Kiip.saveMoment("ticket_5K");
            }
            else if(credits >= 10000 && credits < 20000)
            {
                Kiip.saveMoment("ticket_10K");
            }
            else if(credits >= 20000 && credits < 50000)
            {
                Kiip.saveMoment("ticket_20K");
            }
            else if(credits >= 50000 && credits < 100000)
            {
                Kiip.saveMoment("ticket_50K");
            }
            else
            {
                Kiip.saveMoment("ticket_100K");
            }
        }

        /// <summary>
        /// Destroying the parent also destroys this child component at the end of the frame, which
        /// runs OnDisable and detaches the Kiip handlers.
        /// </summary>
        void EndOffer()
        {
            Constants.IS_DRAWING = false;
            ForegroundManager.Instance.stripPanel.ShowDrawMessage();
            PlayerPrefs.DeleteKey("BigTimeWinnerFirstName");
            PlayerPrefs.DeleteKey("BigTimeWinnerLastName");
            PlayerPrefs.DeleteKey("BigTimeWinnerPrize");
            
            PlayerPrefs.DeleteKey("BigTimeWinnerCharityFirstName");
            PlayerPrefs.DeleteKey("BigTimeWinnerCharityLastName");
            PlayerPrefs.DeleteKey("BigTimeWinnerCharityPrize");
            PlayerPrefs.DeleteKey("BigTimeWinnerCharityEnable");

            PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
            Destroy(transform.parent.gameObject);
        }

        /// <summary>
        /// Requires glowExplosion to be assigned and to have a state named "Glow_ExplosionShort".
        /// </summary>
        public void ShowGlow()
        {
            glowExplosion.Play("Glow_ExplosionShort");
        }
    }
}
