// The game's texts by key, handed on to SmartLocalization's LanguageManager.
using SmartLocalization;

public static class Localization
{
    /// <summary>The text of a tip (keys are the English texts), or "" when there is none.</summary>
    public static string GetTip(string key)
    {
        var text = LanguageManager.Instance.GetTextValue(key);
        return text == key ? string.Empty : text;
    }

    /// <summary>The text of "Category.key" ("Error." or "DailyBonus"), or the key itself when there is none.</summary>
    public static string GetValueWithinCategory(string category, string key)
    {
        var fullKey = category.TrimEnd('.') + "." + key;
        var text = LanguageManager.Instance.GetTextValue(fullKey);
        return text == fullKey ? key : text;
    }
}
