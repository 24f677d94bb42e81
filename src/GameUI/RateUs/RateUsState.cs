// The player's answer to the rate-us window; stored as a number in RateUsWindowState (missing key = None).
namespace GameUI.RateUs
{
    public enum RateUsState
    {
        None = 0,
        Later = 1,
        No = 2,
        Yes = 3
    }
}
