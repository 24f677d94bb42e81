/*
 * Detail panel for one quest, showing its localized title and text, condition progress slots,
 * reward slots and a reward button. ShowInfo swaps the displayed quest and moves the
 * OnValuesUpdate subscription from the old quest to the new one, so the panel redraws whenever the
 * shown quest changes. A null quest switches the panel to its empty-state content. BtnApplyReward
 * hands the shown quest back to QuestGameManager.
 */
using UnityEngine;
using Zenject;

using SmartLocalization;

using Core.QuestSystem;

using UnityEngine.UI;

namespace GameUI.Quest
{
    public class QuestUIInfo : MonoBehaviour
    {
        [Inject]
        private QuestGameManager _questManager;

        #region Reward
        [SerializeField]
        private Transform _rewardRoot;
        [SerializeField]
        private GameObject _rewardPrefab;
        [SerializeField]
        private QuestInfoSlot[] _rewardSlots;

        #endregion

        #region Condition
        [SerializeField]
        private Transform _conditionRoot;
        [SerializeField]
        private GameObject _conditionPrefab;
        [SerializeField]
        private QuestInfoSlot[] _conditionSlots;

        #endregion

        [SerializeField]
        private Text _questInfo;
        [SerializeField]
        private Text _questName;

        /// <summary>
        /// Quest currently displayed; while the panel is enabled, it is the only quest whose
        /// OnValuesUpdate this panel listens to.
        /// </summary>
        private QuestUnit _quest;

        public QuestUnit Quest { get { return _quest; } }

        [SerializeField]
        private GameObject _enabledContent;
        [SerializeField]
        private GameObject _disabledContent;

        [SerializeField]
        private Button _rewardButton;

        private void Awake()
        {
            // Without a quest at startup, the empty-state content is shown.
            SetView(_quest != null);
        }

        private void OnEnable()
        {
            // Showing the quest again on enable restores the subscription dropped in OnDisable and
            // refreshes any values that changed meanwhile.
            if (_quest != null)
            {
                ShowInfo(_quest);
            }
        }

        private void OnDisable()
        {
            if (_quest != null)
            {
                _quest.OnValuesUpdate -= OnQuestUpdate;
            }
        }

        public void ShowInfo(QuestUnit quest)
        {
            if (_quest != null)
            {
                // Unsubscribing before the reference is replaced stops the old quest from
                // redrawing this panel.
                _quest.OnValuesUpdate -= OnQuestUpdate;
            }
            _quest = quest;

            SetView(_quest != null);

            if (_quest != null)
            {
                _quest.OnValuesUpdate += OnQuestUpdate;
            }
            else
            {
                return;
            }

            UpdateInfo();
        }

        private void UpdateInfo()
        {
            //Show reward button only if quest completed;
            _rewardButton.interactable = _quest.State == QuestState.Complete;

            // Slots are fixed in the inspector. Conditions beyond the slot count are not shown,
            // and slots with no matching or a null condition are hidden.
            for (int i = 0; i < _conditionSlots.Length; i++)
            {
                if (i < _quest.Conditions.Count && _quest.Conditions[i] != null)
                {
                    _conditionSlots[i].InitializeSlot(_quest.Conditions[i].GetProgress(), _quest.Conditions[i].GetSpriteName());
                    _conditionSlots[i].gameObject.SetActive(true);
                }
                else
                {
                    _conditionSlots[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < _rewardSlots.Length; i++)
            {
                // Slot index follows reward index, so a hidden "Quest" reward leaves a gap instead
                // of shifting later rewards up.
                if (i < _quest.Rewards.Count && _quest.Rewards[i] != null && _quest.Rewards[i].RewardType != "Quest") //Hide new quest buttons
                {
                    _rewardSlots[i].InitializeSlot(_quest.Rewards[i].GetInfo(),_quest.Rewards[i].GetSprite()); 
                    _rewardSlots[i].gameObject.SetActive(true);
                }
                else
                {
                    _rewardSlots[i].gameObject.SetActive(false);
                }
            }

            // GetTitle and GetPhrase return keys that are looked up in the current language.
            _questName.text = LanguageManager.Instance.GetTextValue(_quest.GetTitle());
            _questInfo.text = LanguageManager.Instance.GetTextValue(_quest.GetPhrase());
        }

        private void SetView(bool isActive)
        {
            _enabledContent.SetActive(isActive);
            _disabledContent.SetActive(!isActive);
        }

        private void OnQuestUpdate()
        {
            UpdateInfo();
        }

        public void BtnApplyReward()
        {

            if (_quest == null) return;

            // Applies the reward before removing the quest from the manager.
            _questManager.ApplyReward(_quest);
            _questManager.RemoveQuest(_quest);
        }
    }
}
