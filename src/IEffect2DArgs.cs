/*
 * 2D effect arguments only have to expose a name.
 */
using UnityEngine;

public interface IEffect2DArgs
{
    string Name { get; }
}
