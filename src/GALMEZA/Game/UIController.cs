/*
 * Base types for UI panels. A UIController turns its own GameObject on or off, calls OnActivate,
 * and reports an open-menu event with its Name when it opens. UIControllerParent holds child
 * controllers and finds them by Name, by exact type, or recursively through nested parents. Its
 * SetActive variants visit every child, switching the matching ones on and all others off.
 */
using System.Linq;
using UnityEngine;

namespace GALMEZA.Game
{
    public abstract class UIController : MonoBehaviour
    {

        /// <summary>
        /// Defaults to None; subclasses override it to be matched by SetActive(name) and
        /// GetController(name).
        /// </summary>
        public virtual global::Game.UI.ControllerNames Name
        {
            get
            {
                return global::Game.UI.ControllerNames.None;
            }
        }

        public virtual void SetActive(global::Game.UI.ControllerNames name)
        {
            // Any controller whose Name does not match is switched off, so broadcasting one name
            // leaves only the match active.
            SetActive(name == Name);
        }
        public virtual void SetActive(bool state)
        {
            gameObject.SetActive(state);
            OnActivate(state);
            // Reported only on opening; the null-conditional skips the report when
            // GameSignals.Events is null.
            if (state) GameSignals.Events?.ReportEvent(EventConstants.UI.OPEN_MENU, Name.ToString());
        }

        public virtual void Initialize()
        {

        }

        public virtual void OnActivate(bool state){}
    }
    public abstract class UIControllerParent : UIController
    {

        public UIController[] UIControllers;

        public T GetController<T>(global::Game.UI.ControllerNames name) where T : UIController
        {
            // First child with that Name, or null if none matches or if the match is not a T.
            return UIControllers.FirstOrDefault(x => x.Name == name) as T;
        }
        public T GetController<T>() where T : UIController
        {
            // Matches the exact runtime type only, so subclasses of T are not found, unlike
            // SetActiveController<T>, which uses is.
            return UIControllers.FirstOrDefault(x => x.GetType() == typeof(T)) as T;
        }

        public T GetControllerRecursive<T>() where T : UIController
        {
            // Checks the direct children first, then searches each nested parent depth-first in
            // array order; the first match found wins.
            var controller = UIControllers.FirstOrDefault(x => x.GetType() == typeof(T)) as T;
            if (controller == null)
            {
                foreach (var item in UIControllers)
                {
                    if (item is UIControllerParent)
                    {
                        controller = (item as UIControllerParent).GetControllerRecursive<T>();
                        if (controller != null) break;
                    }
                }
            }
            return controller;
        }

        public virtual T SetActiveController<T>() where T : UIController
        {

            T controller = null;
            for (int i = 0; i < UIControllers.Length; i++)
            {
                // Uses is, so children of subclass types also count. More than one child can be
                // switched on, and the last match is returned; with no match every child is
                // switched off and null is returned.
                bool current = UIControllers[i] is T;
                if (current)
                {
                    controller = UIControllers[i] as T;
                }
                UIControllers[i].SetActive(current);
            }
            return controller;
        }
        public virtual UIController SetActiveController(UIController target = null)
        {
            UIController controller = null;

            for (int i = 0; i < UIControllers.Length; i++)
            {
                // A null target matches nothing, so every child is switched off and null is
                // returned.
                bool current = target == UIControllers[i];
                if (current)
                {
                    controller = UIControllers[i];
                }
                UIControllers[i].SetActive(current);
            }
            return controller;
        }
        public virtual UIController SetActiveController(GameObject go)
        {
            UIController controller = null;

            for (int i = 0; i < UIControllers.Length; i++)
            {
                bool current = (go == UIControllers[i].gameObject);
                if (current)
                {
                    controller = UIControllers[i];
                }
                UIControllers[i].SetActive(current);
            }
            return controller;
        }
        public virtual void SetActivePanel(GameObject go)
        {

            for (int i = 0; i < UIControllers.Length; i++)
            {
                bool current = (go == UIControllers[i].gameObject);
                UIControllers[i].SetActive(current);
            }
        }

        /// <summary>
        /// Each child decides for itself by comparing its own Name.
        /// </summary>
        public virtual void SetActiveController(global::Game.UI.ControllerNames name)
        {
            for (int i = 0; i < UIControllers.Length; i++)
            {
                UIControllers[i].SetActive(name);
            }
        }


    }
}
