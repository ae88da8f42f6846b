// Stand-in for the Soomla Traceback SDK: only the abstract base that the two integration
// descriptors override. The SDK reads these values to bundle each integration's native files.
namespace Soomla.Traceback
{
	public abstract class NativeTracebackIntegration
	{
		public abstract string GetIntegrationName();
		public abstract string GetIntegrationDisplayName();
		public abstract string GetIntegrationVersion();
		public abstract string[] GetDependencies();
		public abstract string GetiOSClassName();
		public abstract string GetAndroidClassName();
	}
}
