/*
 * Opens or closes the quest window by toggling its root object.
 */
using UnityEngine;

namespace GameUI
{
    public class QuestUIProxy : MonoBehaviour
    {
        [SerializeField]

        private GameObject _questRoot;

        public void SetWindowState(bool isActive)
        {
            _questRoot.SetActive(isActive);
        }
    }
}
