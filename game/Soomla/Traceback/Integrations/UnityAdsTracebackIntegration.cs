/*
 * Describes the UnityAds integration to the native traceback base class by overriding its metadata
 * getters: fixed names, a version and the plugin files it depends on.
 */
using Soomla.Traceback;

namespace Soomla.Traceback.Integrations
{
    public class UnityAdsTracebackIntegration : NativeTracebackIntegration {

        private const string TAG = "SoomlaTraceback UnityAdsIntegration";

        /// <summary>
        /// Private, so only the Instance getter can create an object.
        /// </summary>
        private UnityAdsTracebackIntegration(){

        }

        /// <summary>
        /// Creates the single instance on first read and returns that same object afterwards.
        /// </summary>
        private static UnityAdsTracebackIntegration Instance {
            get{ 
                if(instance == null){
                    instance = new UnityAdsTracebackIntegration();
                }
                return instance;
            }
        }

        private static UnityAdsTracebackIntegration instance;

        public override string GetIntegrationName (){
            return "unityads";
        }

        public override string GetIntegrationDisplayName (){
            return "UnityAds";
        }

        public override string GetIntegrationVersion (){
            return "5.2.0";
        }

        /// <summary>
        /// Builds a new array on each call: the iOS static library first, then the Android jar.
        /// </summary>
        public override string[] GetDependencies (){
            return new string[]{ 
                "Plugins/iOS/SoomlaTraceback/libUnityAdsTracebackIntegration.a",
                "Plugins/Android/SoomlaTraceback/libs/UnityAdsTracebackIntegration.jar"
            };
        }

        public override string GetiOSClassName(){
            return "";
        }

        public override string GetAndroidClassName(){
            return "";
        }
        
    }

}
