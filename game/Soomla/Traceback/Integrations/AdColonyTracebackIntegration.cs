/*
 * Describes one traceback integration to its native base class by returning fixed strings: a
 * lowercase identifier, a display name, a version, and the paths of its iOS and Android libraries.
 * A private constructor leaves creation to the class itself.
 */
namespace Soomla.Traceback.Integrations
{
	public class AdColonyTracebackIntegration : NativeTracebackIntegration
	{
		private const string TAG = "SoomlaTraceback AdColonyIntegration";
		// Singleton
		private static AdColonyTracebackIntegration instance = null;
		private AdColonyTracebackIntegration() {}
		
		/// <summary>
		/// Builds the instance on the first read and returns that same object on later reads.
		/// </summary>
		private static AdColonyTracebackIntegration Instance {
			get {
				if(instance == null) {
					instance = new AdColonyTracebackIntegration();
				}
				return instance;
			}
		}

        public override string GetIntegrationName()
        {
            return "adcolony";
        }

		public override string GetIntegrationDisplayName()
		{
			return "AdColony";
		}

        public override string GetIntegrationVersion()
        {
            return "5.1.1";
        }

		public override string[] GetDependencies() 
		{
			// One library path per platform, iOS first, then Android.
			return new string[] {
				"Plugins/iOS/SoomlaTraceback/libAdColonyTracebackIntegration.a",
				"Plugins/Android/SoomlaTraceback/libs/AdColonyTracebackIntegration.jar",
			};
		}

		public override string GetiOSClassName()
		{
			return "";
		}
		
		public override string GetAndroidClassName()
		{
			return "";
		}
	}
}
