/*
 * Contract with one method that takes a float named percents.
 */
using UnityEngine;


public interface IEffector
{
    void ApplyEffector(float percents);
}
