/*
 * Fallback crash reporting behaviour used on platforms other than Android. Every method does
 * nothing except session start, which only writes a log line, so callers need no platform checks.
 */
using UnityEngine;

namespace GALMEZA.Plugins.Splunk.Dummy
{
    public class DummySplunkBehavior : ISplunkBehavior
    {
        public void InitAndStartSession(string apiKey, bool enableDebug)
        {
            Debug.Log("Dummy start session.");
        }

        public void CreateCrash()
        {
           
        }

        public void LogException(string stackTrace)
        {
          
        }

        public void StartSession()
        {
           
        }

        public void StopSession()
        {
            
        }

        public void LogException( string msg, string cause )
        {
           
        }

        public void SetUserID( string info )
        {
            
        }
    }
}
