/*
 * Row shape for key-value SQLite tables: each row holds one named property value as text, with its
 * Id and type name; the subclasses store the same columns in tables of their own.
 */
using SQLite4Unity3d;

[Table("UltimateData")]
public class UltimateData
{
    public UltimateData() { }

    public int Id { get; set; }

    public string PropertyName { get; set; }

    public string Value { get; set; }

    public string Type { get; set; }

    /// <summary>
    /// Concatenates the Value strings, e.g. "3" + "4" gives "34", and mutates and returns rec1
    /// itself, so a += b changes the object a refers to.
    /// </summary>
    public static UltimateData operator +(UltimateData rec1, UltimateData rec2)
    {
        rec1.Value += rec2.Value;
       return rec1;
    }
}

[Table("ConfigData")]
public class ConfigData : UltimateData
{
    public ConfigData() { }
}

[Table("InventoryData")]
public class InventoryData : UltimateData
{
    public InventoryData() { }
}

[Table("CraftData")]
public class CraftData : UltimateData
{
    public CraftData() { }
}
