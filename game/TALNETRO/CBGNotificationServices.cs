using UnityEngine;

namespace TALNETRO
{
	public class CBGNotificationServices
	{
		public CBGNotificationServices ()
		{
			#if UNITY_IOS
			NotificationServices.RegisterForNotifications (NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
			#endif
		}
	}
}
