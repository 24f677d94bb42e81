/*
 * Editor context-menu commands rename the GameObject: they prepend Prefix, or cut the name at
 * SplitChar's first character.
 */
using UnityEngine;

public class AddNamePrefix : MonoBehaviour
{
    public string Prefix = "_";
    public string SplitChar = " ";

    [ContextMenu("Add")]
    void Add()
    {
        name = Prefix + name;
    }

    [ContextMenu("Split")]
    void Split()
    {
        name = name.Split(SplitChar[0])[0];
    }
}
