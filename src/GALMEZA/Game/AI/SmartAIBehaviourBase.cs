using UnityEngine;

namespace GALMEZA.Game.AI
{
    /// <summary>
    /// Base class for smart ai behaviour
    /// </summary>
    public abstract class SmartAIBehaviourBase : FSMBaseBehavior<SmartAI, States>
    { }
}
