/*
 * Base for UI controllers that show their state by toggling their GameObject; subclasses may
 * override this.
 */
using UnityEngine;

namespace GameUI
{
    public abstract class AbstractUIController : MonoBehaviour
    {
        public virtual void SetState(bool isActive)
        {
            gameObject.SetActive(isActive);
        }
    }
}
