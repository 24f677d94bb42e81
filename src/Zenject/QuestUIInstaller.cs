/*
 * Binds the quest list row pool, prewarmed with 10 rows created from the prototype prefab. It also
 * binds the scene's QuestUIInfo instance, so the controller and every row share one detail panel.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using GameUI.Quest;

namespace Zenject
{
    public class QuestUIInstaller : MonoInstaller<QuestUIInstaller>
    {
        [SerializeField]
        private GameObject _questViewPrototype;
        [SerializeField]
        private QuestUIInfo _questInfo;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<QuestUIView, QuestUIController.Pool>().
                WithInitialSize(10).
                FromComponentInNewPrefab(_questViewPrototype);
            Container.Bind<QuestUIInfo>().FromInstance(_questInfo);
        }
    }
}
