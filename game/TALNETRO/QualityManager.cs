using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// Sets the frame rate and tells the listeners of "OnSetQuality" the quality chosen in the
	/// scene.
	/// </summary>
	public class QualityManager : Singleton<QualityManager>
	{
		[SerializeField] private QualitySetting _quality = QualitySetting.HIGH;

		void Start()
		{
			Application.targetFrameRate = ExclusiveConstants.QUALITY_MANAGER_TARGET_FRAMERATE;
			Messenger.Broadcast<QualitySetting>("OnSetQuality", _quality);
		}
	}
}
