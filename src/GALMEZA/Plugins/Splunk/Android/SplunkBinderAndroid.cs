/*
 * Connects crash reporting to the Splunk MINT Android library through Unity's Java interop.
 * SplunkActivity gets the Unity player's current activity and application context and builds Java
 * exception objects. SplunkBinderAndroid uses these to call MINT's static methods that start a
 * session, log an exception built from a message and a cause, and set a user id. Every call
 * creates a new AndroidJavaClass for the MINT class.
 */
using UnityEngine;

namespace GALMEZA.Plugins.Splunk.Android
{
    public class SplunkActivity
    {
        /// <summary>
        /// Both static fields are set when the class is first used. The getters below refill them
        /// only on Android and only when they are null.
        /// </summary>
        private static AndroidJavaClass unityActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        private static AndroidJavaObject activityObj = unityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");

        public static AndroidJavaClass GetUnityActivity()
        {
            if ( Application.platform == RuntimePlatform.Android && unityActivityClass == null )
            {
                unityActivityClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
            }
            return unityActivityClass;
        }

        public static AndroidJavaObject GetCurrentActivity()
        {
            if ( Application.platform == RuntimePlatform.Android && activityObj == null )
            {
                 activityObj = unityActivityClass.GetStatic<AndroidJavaObject>( "currentActivity" );
            }
            return activityObj;           
        }

        public static AndroidJavaObject GetAppContext()
        {
            AndroidJavaObject activityObj = GetCurrentActivity();
            
            // The context comes from the cached activity, so it belongs to the activity that was
            // current when the activity was first fetched.
            return activityObj.Call<AndroidJavaObject>("getApplicationContext");
        }

        public static AndroidJavaClass GetSplunkClass()
        {
            return new AndroidJavaClass( "com.splunk.mint.Mint" );
        }

        public static AndroidJavaObject GetJavaExceptionObj( string msg )
        {
            return new AndroidJavaObject( "java.lang.Exception", msg );
        }

        public static AndroidJavaObject GetJavaExceptionObj( string msg , AndroidJavaObject throwable )
        {
            return new AndroidJavaObject( "java.lang.Exception", msg, throwable );
        }

        public static AndroidJavaObject GetJavaThrowableObj( string cause )
        {
            return new AndroidJavaObject( "java.lang.Throwable", cause );
        }
    }


    public class SplunkBinderAndroid : ISplunkBehavior
    {
        public void CreateCrash()
        {
            // Logs a fixed message and cause as an exception; the app does not actually crash.
            LogException("test crash", "because we can");
        }


        public void InitAndStartSession(string apiKey, bool enableDebug)
        {
            // Only the context and apiKey are passed to MINT, and flush is called right after the
            // session starts.
            SplunkActivity.GetSplunkClass().CallStatic( "initAndStartSession", SplunkActivity.GetAppContext(), apiKey );
            SplunkActivity.GetSplunkClass().CallStatic( "flush" );
        }

        public void LogException(string stackTrace)
        {
            
        }

        public void LogException( string msg, string cause )
        {
            // The cause string becomes a java.lang.Throwable, which is nested inside a
            // java.lang.Exception that carries the message.
            SplunkActivity.GetSplunkClass().CallStatic( "logException", 
                                                        SplunkActivity.GetJavaExceptionObj( msg, SplunkActivity.GetJavaThrowableObj( cause ) ) );
        }

        public void SetUserID( string info )
        {
            SplunkActivity.GetSplunkClass().CallStatic( "setUserIdentifier" , info );
        }

        public void StartSession()
        {

        }

        public void StopSession()
        {

        }
    }
}
