/*
 * Fallback state that is always active. It stops the agent and waits a random time from
 * randomWaitRange, ending early when a target appears or Health.Percents drops below 0.1.
 */
using System;
using UnityEngine;
using GALMEZA.Reusable;
using GALMEZA.Game.AI;

/// <summary>
/// Main state when entity can't procees smarter with current condition
/// </summary>
[Serializable]
public class IdleBehaviourState : SmartAIBehaviourState
{
    [SerializeField]
    private bool _isEnded;
    /// <summary>
    /// A fresh wait is drawn on every Enter.
    /// </summary>
    public RangedFloat randomWaitRange = new RangedFloat(2f, 5f);

    private float _timer;
    private float _nextStateTime;

    public override States StateID
    {
        get { return States.Idle; }
    }

    /// <summary>
    /// Can idle state start with current condition (will be always active when other states not started)
    /// </summary>
    /// <returns>True</returns>
    public override bool IsActive()
    {
        return true;
    }

    /// <summary>
    /// Idle state lasts for a wile with chech in IsEnded method
    /// </summary>
    /// <returns>End of idle</returns>
    public override bool IsEnded()
    {
        // Example: Enter at time 10 with a draw of 3.2 ends after time 13.2.
        return _isEnded = (Time.time - _timer > _nextStateTime) || (Entity.TargetObject || Entity.Health.Percents < 0.1f);
    }

    /// <summary>
    /// Enter to state, initialize fields
    /// </summary>
    public override void Enter()
    {
        Entity.LerpSpeed(0);
        Entity.NavAgent.isStopped = true;

        // The timer restarts on each entry.
        _timer = Time.time;
        _nextStateTime = randomWaitRange.GetRandomValue();
    }

    /// <summary>
    /// Nothing to do while idle
    /// </summary>
    public override void Execute()
    {
    }

    /// <summary>
    /// Exit from state
    /// </summary>
    public override void Exit()
    {

    }
}
