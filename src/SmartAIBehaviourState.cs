/*
 * Default every concrete state overrides: never active, always ended, with empty hooks. StateID
 * throws, so a subclass without its own id fails on first use.
 */
using System;
using UnityEngine;
using GALMEZA.Game.AI;

/// <summary>
/// Base class for smart ai behaviour state
/// </summary>
[Serializable]
public class SmartAIBehaviourState : FSMState<SmartAI, States>
{
    public override States StateID
    {
        get { throw new ArgumentException("State ID not spicified in child class"); }
    }

    public override bool IsActive() { return false; }
    public override bool IsEnded() { return true; }
    public override void Enter() { }
    public override void Execute() { }
    public override void Exit() { }
}
