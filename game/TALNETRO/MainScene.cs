namespace TALNETRO
{
	/// <summary>
	/// The platform's own scene. Its start runs the start-up: login, version check, bundle version
	/// (Scene.GetAssetBundle), then the intro and the first-time tutorial check.
	/// </summary>
	public class MainScene : Scene {
		/// <summary>
		/// The platform's start-up: notifications are registered and received rewards loaded once.
		/// </summary>
		void Start() {
			new CBGNotificationServices();
			PlatformOfferRewardsManager.Instance.loadReceivedTicketsForGames();
			ForegroundManager.Instance.ShowLoader(true, false);
			NetworkCommunication.Instance.Login();
		}

		/// <summary>
		/// Hides Scene's own OnDestroy, so its cleanup runs here; the bundle version handler of a
		/// start-up cut short (a version popup left open) is removed too, or it would outlive the
		/// scene on the static event.
		/// </summary>
		void OnDestroy() {
			CleanupEvents();
			NetworkCommunication.OnGetBundleVersion -= GetAssetBundle;
		}

		/// <summary>
		/// A start-up step whose no-internet popup was closed runs again; a reconnection after the
		/// data was reset logs in again.
		/// </summary>
		protected override void CheckConnection(bool isConnect, REST rest) {
			switch (rest) {
			case REST.LOGIN:
				NetworkCommunication.Instance.Login();
				break;
			case REST.CHECK_VERSION:
				NetworkCommunication.Instance.CheckVersion();
				break;
			}
		}

		/// <summary>
		/// Subscribes once however often the login finishes; the answer arrives in
		/// VersionCheckComplete.
		/// </summary>
		protected override void OnLoginGameFinished() {
			NetworkCommunication.OnCheckVersion -= VersionCheckComplete;
			NetworkCommunication.OnCheckVersion += VersionCheckComplete;
			NetworkCommunication.Instance.CheckVersion();
		}
	}
}
