/*
 * Keeps the quest list panel in step with one of two quest sources chosen by tab. Construct
 * registers an active and a completed collection and selects the active one. UpdateQuestViews then
 * matches pooled QuestUIView rows to that collection, spawning rows for new quest ids and
 * despawning rows whose quest has left it. While the panel is enabled, QuestGameManager's static
 * add and remove events trigger the same update, and the shared QuestUIInfo panel falls back to
 * the first quest in the current collection.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;
using Core.QuestSystem;


namespace GameUI.Quest
{
    public class QuestUIController : MonoBehaviour
    {

        public class Pool : MonoMemoryPool<QuestUIView>
        { }

        private DiContainer _container;

        private Pool _pool;

        [SerializeField]
        private Transform _questViewsContent;

        private QuestGameManager _questManager;
        private QuestTracker _tracker;
        private QuestUIInfo _infoView;

        //Helper
        private List<int> _removeIDList = new List<int>(30);
        /// <summary>
        /// Rows keyed by quest id; at most one row exists per id.
        /// </summary>
        private Dictionary<int, QuestUIView> _createdViews = new Dictionary<int, QuestUIView>();
        private Dictionary<TabType, IQuestCollection> _contentTypes = new Dictionary<TabType, IQuestCollection>();
        /// <summary>
        /// Must be set through SetContent before UpdateQuestViews runs, since every update reads
        /// from it.
        /// </summary>
        private IQuestCollection _activeCollection;

        [Inject]
        private void Construct(DiContainer container, Pool pool, QuestGameManager questManager, QuestUIInfo infoView, QuestTracker tracker)
        {
            _container = container;
            _pool = pool;
            _questManager = questManager;
            _infoView = infoView;
            _tracker = tracker;
            _contentTypes.Add(TabType.Active, new ActiveQuestCollection(questManager));
            _contentTypes.Add(TabType.Completed, new CompletedQuestCollection(tracker));
            SetContent(TabType.Active);
        }

        private void OnEnable()
        {
            QuestGameManager.OnQuestAdded += OnQuestAddedHandler;
            QuestGameManager.OnQuestRemoved += OnQuestRemovedHandler;
            UpdateQuestViews();
        }

        private void OnDisable()
        {
            QuestGameManager.OnQuestRemoved -= OnQuestRemovedHandler;
            QuestGameManager.OnQuestAdded -= OnQuestAddedHandler;
        }

        private void UpdateQuestViews()
        {
            var list = _activeCollection.GetCollection();
            foreach (var item in list)
            {
                // Fills the info panel with the first listed quest, but only when the panel shows
                // nothing.
                if (_infoView.Quest == null)
                {
                    _infoView.ShowInfo(item);
                }
                if (!_createdViews.ContainsKey(item.ID))
                {
                    CreateQuestView(item);
                }
            }
            foreach (var item in _createdViews)
            {
                // Compares rows to the fresh list by QuestUnit reference, not by id.
                if (!list.Contains(item.Value.TrackedQuest))
                {
                    _removeIDList.Add(item.Key);
                }
            }
            foreach (var item in _removeIDList)
            {

                RemoveView(item);
            }
            _removeIDList.Clear();
        }

        private void CreateQuestView(QuestUnit quest)
        {
            var view = _pool.Spawn();
            view.SetQuest(quest);
            view.transform.SetParent(_questViewsContent);
            view.transform.localScale = Vector3.one;
            view.gameObject.SetActive(true);

            _createdViews.Add(quest.ID, view);
        }


        private void RemoveView(int id)
        {
            if (_createdViews.ContainsKey(id))
            {
                _pool.Despawn(_createdViews[id]);
                _createdViews.Remove(id);
            }
        }


        private void OnQuestRemovedHandler(QuestUnit quest)
        {
            UpdateQuestViews();
            // Runs after the rows are updated. If the removed quest was on the info panel, the
            // panel moves to the first remaining quest.
            if (_infoView.Quest == quest)
            {
                SetDefaultQuestInfo();
            }
        }

        private void SetDefaultQuestInfo()
        {
            var list = _activeCollection.GetCollection();
            // With no quests, the info panel is cleared and shows its empty-state content.
            if (list.IsNullOrEmpty())
            {
                _infoView.ShowInfo(null);
                return;
            }

            var quest = list.First();
            if (quest != null)
            {
                _infoView.ShowInfo(quest);
            }
        }


        private void OnQuestAddedHandler(QuestUnit quest)
        {
            UpdateQuestViews();
        }

        /// <summary>
        /// Switching tabs first points the info panel at the new collection's first quest, then
        /// rebuilds the rows.
        /// </summary>
        public void SetContent(TabType type)
        {
            _activeCollection = _contentTypes[type];
            SetDefaultQuestInfo();
            UpdateQuestViews();
        }

        /// <summary>
        /// Integer overload for UI callbacks. The value is cast to TabType, and a value with no
        /// registered collection makes the dictionary lookup throw.
        /// </summary>
        public void SetContent(int id)
        {
            SetContent((TabType)id);
        }       
    }
}
