/*
 * Contract that each crash reporting platform implements, so SplunkController can call the same
 * set of methods on every platform.
 */
namespace GALMEZA.Plugins.Splunk
{
    public interface ISplunkBehavior
    {
        void InitAndStartSession(string apiKey, bool enableDebug);

        void CreateCrash();

        void LogException( string stackTrace );

        void StartSession();

        void StopSession();

        void LogException( string msg , string cause );

        void SetUserID( string info );
    }
}
