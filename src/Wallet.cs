// The player's currencies by code ("SOFT" crystals, "GOLD", "SLOT" bought inventory slots), kept across runs in the tamper-checked prefs.
public static class Wallet
{
    const string KEY_PREFIX = "WALLET_";

    public static int GetCurrency(string code)
    {
        return SafePlayerPrefs.GetInt(KEY_PREFIX + code);
    }

    public static void AddCurrency(string code, int amount)
    {
        SafePlayerPrefs.SetInt(KEY_PREFIX + code, GetCurrency(code) + amount);
    }

    public static void Spend(string code, int amount)
    {
        AddCurrency(code, -amount);
    }
}
