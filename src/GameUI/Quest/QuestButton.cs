/*
 * Button handler that opens the quest window through a scene QuestUIProxy, found by
 * FindObjectOfType and cached. If none exists, the click does nothing and the search is repeated
 * on the next click.
 */
using UnityEngine;
using Core.QuestSystem;

namespace GameUI.Quest
{
    public class QuestButton : MonoBehaviour
    {
        private QuestUIProxy _controller;

        private QuestUIProxy GetQuestUIController()
        {
            if (_controller == null)
            {
                _controller = FindObjectOfType<QuestUIProxy>();
            }
            return _controller;
        }

        public void BtnShowUI()
        {
            var ctrl = GetQuestUIController();
            if (ctrl != null)
            {
                ctrl.SetWindowState(true);
            }
        }
    }
}
