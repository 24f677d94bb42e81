/*
 * Manual test of the crash reporting path. It sets a user id on the controller, throws an
 * exception five seconds after start on Android, and prints every message Unity logs to the screen
 * so the result can be read on the device.
 */
using System.Collections;
using UnityEngine;

namespace GALMEZA.Plugins.Splunk.Tests
{
    public class SplunkTest : MonoBehaviour 
    {
        private string logMsg;

        void Start()
        {
            SingletonMonoBehaviour<SplunkController>.Instance.SetUserID( "John Doe" );

            if ( Application.platform == RuntimePlatform.Android )
            {
                StartCoroutine( CallCrash() );
            }
        }

        private IEnumerator CallCrash()
        {
            yield return new WaitForSeconds( 5f );
            // cause an exception
            string msg = null;
            // Calling ToString on a null string throws a NullReferenceException, which Unity logs
            // as an exception and the controller forwards.
            msg.ToString();
        }

        void OnEnable()
        {
            Application.logMessageReceived += HandleCallback;
        }

        void OnDisable()
        {
            Application.logMessageReceived -= HandleCallback;
        }

        void HandleCallback( string condition, string stackTrace, LogType type )
        {
            logMsg += string.Format( "\nLEVEL:{0}, CONDITION:{1}\nSTACKTRACE {2}", type.ToString(), condition, stackTrace );
        }

        void OnGUI()
        {
            GUI.Label( new Rect( 0, 0, Screen.width, Screen.height ), logMsg );
        }
    }
}
