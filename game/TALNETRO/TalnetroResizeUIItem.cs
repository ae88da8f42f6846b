using UnityEngine;

namespace TALNETRO
{
	public class TalnetroResizeUIItem : MonoBehaviour
	{
		[SerializeField]
		private bool useParticleCam;

		void Awake()
		{
			if(ResolutionManager.Instance.LongerThanReference())
			{
				Vector2 cameraCoords = Vector2.zero;
				if(useParticleCam && ForegroundManager.Instance.ParticleCameraCanvas != null)
				{
					RectTransform canvasRect = ForegroundManager.Instance.ParticleCameraCanvas.GetComponent<RectTransform>();
					if(canvasRect != null)
					{
						cameraCoords = canvasRect.sizeDelta;
						Vector2 talnetroCoords = ResolutionManager.Instance.ReferenceResolution;
						float widthRatio = talnetroCoords.x / cameraCoords.x;
						float heightRatio = talnetroCoords.y / cameraCoords.y;
#if  UNITY_ANDROID
						//Make adjustment for Android when it is a Cell Phone
						if(ResolutionManager.Instance.IsAndroidPhone())
						{
							if((cameraCoords.x == 1440 && cameraCoords.y == 2560) || (cameraCoords.x == 1440 && cameraCoords.y == 2265))
							{
								transform.localScale = new Vector3(.85f, .85f, 1f);
							}
							else
							{
								if (heightRatio < widthRatio)
								{
									transform.localScale = new Vector3(heightRatio, heightRatio, heightRatio);
								}
								else
								{
									transform.localScale = new Vector3(widthRatio, widthRatio, widthRatio);
								}
							}
						}
						else //Set default for Android Tablet
#endif
						{
							if (heightRatio < widthRatio)
							{
								transform.localScale = new Vector3(heightRatio, heightRatio, heightRatio);
							}
							else
							{
								transform.localScale = new Vector3(widthRatio, widthRatio, widthRatio);
							}
						}
					}
				}
			}
		}
	}
}
