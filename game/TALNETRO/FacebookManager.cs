using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

namespace TALNETRO
{
    /// <summary>
    /// Persistent singleton for the Facebook session: when the backend refuses the user (status
    /// 401), the Facebook session and the user's credentials end here.
    /// </summary>
    public class FacebookManager : Singleton<FacebookManager>
    {
        private readonly List<string> _readPermissions = new List<string> { "public_profile" };

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Signs out of Facebook and clears the user ID and token. With isSignInAgain the Facebook
        /// sign-in opens at once; otherwise the login choice panel opens.
        /// </summary>
        public void FBTokenExpiration(bool isSignInAgain)
        {
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }

            NetworkID.DeleteID("BigTimeUserID");
            NetworkID.DeleteID("BigTimeUserAccessToken");

            if (isSignInAgain)
            {
                FB.LogInWithReadPermissions(_readPermissions, SignInResult);
            }
            else
            {
                PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
            }
        }

        /// <summary>
        /// A signed-in user logs in to the backend again; a cancelled or failed sign-in goes back to
        /// the login choice.
        /// </summary>
        private void SignInResult(ILoginResult result)
        {
            if (FB.IsLoggedIn)
            {
                NetworkCommunication.Instance.Login();
            }
            else
            {
                PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
            }
        }
    }
}
