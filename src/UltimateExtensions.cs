/*
 * Converts between typed objects and key-value UltimateData rows by reflection over public
 * properties: ToUltimate turns one object into one row per property under a shared Id, and the
 * ToClass overloads rebuild objects by matching each row's PropertyName to a property name. The
 * ToItemType extensions read the group from an id or parse an ItemTypes name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class UltimateExtensions
{
    /// <summary>
    /// Casts the group number from UltimateDataService.ToItemType, e.g. 12034567 gives
    /// (ItemTypes)2.
    /// </summary>
    public static Game.DataBase.ItemTypes ToItemType(this int id)
    {
        return (Game.DataBase.ItemTypes)UltimateDataService.ToItemType(id);
    }

    /// <summary>The group of an UltimateData row from its Type column, which holds the ItemTypes name.</summary>
    public static int ToItemType(this string type)
    {
        // Enum.Parse is case-sensitive here and throws for a name that is not a member.
        return (int)System.Enum.Parse(typeof(Game.DataBase.ItemTypes), type);
    }

    /// <summary>
    /// Builds one T from one object's rows. Properties without a matching row keep their defaults;
    /// enum properties are parsed by name, Id is taken from the row's Id column, and the rest are
    /// converted from the Value text. Unlike the array overload, Id is set only if a row is named
    /// "Id", and empty values are still passed to ChangeType.
    /// </summary>
    public static T ToClass<T>(this IEnumerable<UltimateData> datas) where T : new()
    {
        T data = new T();

        var properties = typeof(T).GetProperties();

        for (int i = 0; i < properties.Length; i++)
        {
            var prop = datas.FirstOrDefault(x => x.PropertyName == properties[i].Name);

            if (prop != null)
            {
                if (properties[i].PropertyType.BaseType == typeof(System.Enum))
                {
                    properties[i].SetValue(data, System.Enum.Parse(properties[i].PropertyType, prop.Value), null);
                }
                else if (properties[i].Name == "Id")
                {
                    properties[i].SetValue(data, System.Convert.ChangeType(prop.Id, properties[i].PropertyType), null);
                }
                else
                {
                    properties[i].SetValue(data, System.Convert.ChangeType(prop.Value, properties[i].PropertyType), null);
                }
            }
        }

        return data;
    }

    /// <summary>
    /// Builds one T per bucket. Each bucket must hold at least one row, because Id is always read
    /// from its first row; UltimateDataToCache makes only non-empty buckets. Empty Value text is
    /// skipped, leaving the property's default.
    /// </summary>
    public static T[] ToClass<T>(this List<UltimateData>[] datas) where T : new()
    {
        T[] dataArray = new T[datas.Length];

        var properties = typeof(T).GetProperties();

        for (int j = 0; j < datas.Length; j++)
        {
            dataArray[j] = new T();

            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].Name == "Id")
                {
                    properties[i].SetValue(dataArray[j], System.Convert.ChangeType(datas[j][0].Id, properties[i].PropertyType), null);
                }
                else
                {
                    var prop = datas[j].FirstOrDefault(x=>x.PropertyName == properties[i].Name);

                    if (prop != null)
                    {
                        if (properties[i].PropertyType.BaseType == typeof(System.Enum))
                        {
                            properties[i].SetValue(dataArray[j], System.Enum.Parse(properties[i].PropertyType, prop.Value), null);
                        }
                        else if (!string.IsNullOrEmpty(prop.Value))
                        {
                            properties[i].SetValue(dataArray[j], System.Convert.ChangeType(prop.Value, properties[i].PropertyType), null);
                        }
                    }
                }
                
            }
        }

        return dataArray;
    }

    /// <summary>
    /// Inverse of ToClass: one row per public property, all sharing id, with Value as the
    /// property's ToString (null becomes empty) and Type as the type's short name, e.g. an int
    /// property gives "Int32". The Id property also becomes a row, which the array ToClass ignores.
    /// </summary>
    public static IEnumerable<UltimateData> ToUltimate<T>(this T data, int id) where T : new()
    {
        var properties = typeof(T).GetProperties();

        var resultData = new UltimateData[properties.Length];

        for (int i = 0; i < properties.Length; i++)
        {
            resultData[i] = new UltimateData()
            {
                Id = id,
                PropertyName = properties[i].Name,
                Value = (properties[i].GetValue(data, null) ?? string.Empty).ToString(),
                Type = properties[i].PropertyType.Name
            };
        }

        return resultData;
    }
}
