/*
 * One pooled row in the quest list. It shows a quest's localized title, its progress on every
 * slider, and the group of objects configured for the quest's current state. SetQuest binds the
 * row to a quest and subscribes to OnValuesUpdate, which redraws the row; the subscription is
 * dropped on disable and restored on enable.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System;
using System.Collections.Generic;

using SmartLocalization;

using Core.QuestSystem;

namespace GameUI.Quest
{
    public class QuestUIView : MonoBehaviour
    {

        [SerializeField]
        private Text _headerLabel;

        [SerializeField]
        private Slider[] _progressBars;

        /// <summary>
        /// Inspector-configured group of objects to show for one QuestState.
        /// </summary>
        [Serializable]
        internal class StateContainer
        {
            public QuestState CurrentState;
            [SerializeField]
            private GameObject[] _activeObjects;

            public void SetActive(bool isActive)
            {
                foreach (var item in _activeObjects)
                {
                    item.SetActive(isActive);
                }
            }
        }

        [SerializeField]
        private List<StateContainer> _states;
        private StateContainer _currentState;

        public QuestUnit TrackedQuest { get; private set; }

        [Inject]
        private QuestUIInfo _infoView;

        public void SetQuest(QuestUnit quest)
        {
            TrackedQuest = quest;
            TrackedQuest.OnValuesUpdate += OnQuestUpdate;
            UpdateView();
        }

        private void OnQuestUpdate()
        {
            UpdateView();
        }

        private void OnEnable()
        {
            if (TrackedQuest != null)
            {
                TrackedQuest.OnValuesUpdate += OnQuestUpdate;
                UpdateView();
            }
        }

        private void OnDisable()
        {
            if (TrackedQuest != null)
            {
                TrackedQuest.OnValuesUpdate -= OnQuestUpdate;
            }
        }

        private void UpdateView()
        {
            _headerLabel.text = LanguageManager.Instance.GetTextValue(TrackedQuest.GetTitle());
            foreach (var item in _progressBars)
            {
                // Every slider shows the same overall quest progress.
                item.value = TrackedQuest.GetProgress();
            }
            SetState(TrackedQuest.State);
        }

        private void SetState(QuestState state)
        {
            if (_currentState != null)
            {
                _currentState.SetActive(false);
            }
            // The first container whose state matches is used. If none matches, the previous one
            // stays hidden and nothing is shown.
            _currentState = _states.Find(s => { return s.CurrentState == state; });
            
            if (_currentState != null)
            {
                _currentState.SetActive(true);
            }
        }

        public void BtnShowInfo()
        {
            // Sends this row's quest to the shared detail panel.
            _infoView.ShowInfo(TrackedQuest);
        }
    }
}
