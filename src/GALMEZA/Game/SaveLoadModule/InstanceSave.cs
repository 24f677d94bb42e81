/*
 * Gives a scene object a nonzero handler id and records its scene name; the two together form its
 * save key. The id is taken lazily from the engine instance ID, or is set from outside when saved
 * objects are restored.
 */
using System;
using UnityEngine;

namespace GALMEZA.Game.SaveLoadModule {
    public class InstanceSave : MonoBehaviour, IInstanceSave {
        [SerializeField]
        public int _handlerId;

        [SerializeField]
        string _scene;

        public int HandlerId {
            get {
                if (_handlerId == 0) { InitializeHandler(); }
                return _handlerId;
            }

            set {
                _handlerId = value;
            }
        }

        public string Scene {
            get {
                return _scene;
            }

            set {
                _scene = value;
            }
        }

        [ContextMenu("Initialize In Editor")]
        public virtual void InitializeEditor() {
            InitializeHandler();
        }

        public virtual void InitializeHandler(Predicate<int> extraPredicate = null) {
            if (_handlerId == 0) {
                _handlerId = GetInstanceID();
            }

            _scene = gameObject.scene.name;

            // When the caller's predicate reports the id as taken, it is raised by one, once, and
            // the new value is not checked again.
            if (extraPredicate!=null && extraPredicate(_handlerId)) {
                _handlerId = _handlerId + 1;
            }
        }
    }
}
