namespace TALNETRO
{
	/// <summary>
	/// The multi-game platform's name for the scene calls; this single-game build hands them to
	/// PlatformPanelManager.
	/// </summary>
	public static class SceneManager
	{
		public static PlatformPanelManager Instance
		{
			get
			{
				return PlatformPanelManager.Instance;
			}
		}
	}
}
