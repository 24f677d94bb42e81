/*
 * Base for cutscenes that can be run with or without data, paused, resumed and stopped, and that
 * report progress through events; subclasses announce their end by calling Complete.
 */
using UnityEngine.SceneManagement;
using Game.UI;
using GALMEZA.Patterns;
using UnityEngine;
using UnityEngine.UI;

namespace Cutscenes
{
    public abstract class AbstractCutscene : MonoBehaviour
    {
        public abstract void Run();
        public abstract void Run(object data);
        public abstract void Pause();
        public abstract void Resume();
        public abstract void Stop(bool callComplete);

        public event System.Action OnStart;
        public event System.Action OnComplete;
        public event System.Action OnPaused;
        public event System.Action OnResumed;

        protected virtual void Complete()
        {
            // Raises OnComplete only when something is subscribed; overrides must call
            // base.Complete or listeners are never told.
            if (OnComplete != null)
            {
                OnComplete();
            }
        }
    }
}
