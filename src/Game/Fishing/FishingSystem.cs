// The fishing game. StartFishing (the cork fell in water) waits for a bite, then shows the pull UI:
// each pull (PullBtn) fills the swipe bar, which drains while the fish fights. A full bar lands the catch (the drops
// of the water's DropBase go to the inventory); an empty bar loses the fish and a hook. IsActive while it runs.
using System;
using System.Collections;
using System.Linq;
using GALMEZA.Patterns;
using HelperSystem;
using UnityEngine;

namespace Game.Fishing
{
    /// <summary>
    /// Runs one fishing round as a coroutine. StartFishing sets IsActive and starts it; the wait
    /// decides when the bite comes. After that the loop polls Fill each frame while PullBtn raises
    /// it. Finish closes the round, pays out the catch or takes a hook, and raises
    /// OnFishingFinished. IsBiting gates PullBtn, so pulls count only between the bite and the end.
    /// </summary>
    public class FishingSystem : Singleton<FishingSystem>
    {
        [SerializeField]
        private FishingPullUIController _pullUI;
        [SerializeField]
        private FishingSwipeUIController _swipeUI;

        public float BiteTimeMin = 1f;
        public float BiteTimeMax = 4f;
        public float StartFill = 0.5f;
        public float PullStep = 0.2f;
        public float DrainPerSecond = 0.15f;

        public bool IsTutorial;
        public bool IsActive { get; private set; }
        public bool IsBiting { get; private set; }
        public float Fill { get; private set; }

        public static event Action<bool> OnFishingFinished;

        public void StartFishing()
        {
            // A second call while a round runs is ignored; IsActive is cleared only in Finish.
            if (IsActive)
                return;

            IsActive = true;
            StartCoroutine(Fishing());
        }

        IEnumerator Fishing()
        {
            // In the tutorial the bite always comes after BiteTimeMin.
            yield return new WaitForSeconds(IsTutorial ? BiteTimeMin : UnityEngine.Random.Range(BiteTimeMin, BiteTimeMax));

            IsBiting = true;
            Fill = StartFill;
            SetUI(true);
            Report(HelperEventType.FishingTap);

            // The loop ends at either bound. With StartFill 0.5 and PullStep 0.2, three pulls give
            // 1.1 and a catch; with no pulls, a drain of 0.15 per second empties the bar in about
            // 3.3 seconds.
            while (Fill > 0 && Fill < 1)
            {
                // With no drain, a tutorial round can only end in a catch.
                if (!IsTutorial)
                    Fill -= DrainPerSecond * Time.deltaTime;
                if (_swipeUI) _swipeUI.SetFill(Fill);
                yield return null;
            }

            Finish(Fill >= 1);
        }

        public void PullBtn()
        {
            if (!IsBiting)
                return;

            Fill += PullStep;
            Report(HelperEventType.FishingSwipe);
        }

        void Finish(bool success)
        {
            IsBiting = false;
            SetUI(false);

            var fishing = PlayerAttack.HasInstance ? PlayerAttack.Instance.GameAttackWeapon as FishingAttack : null;
            if (success)
            {
                if (fishing != null && fishing.WaterFound != null)
                    fishing.WaterFound.GetDrop(fishing.WaterFound.transform.position);
            }
            else
            {
                // The hook is the first equipped Supply. With none, FirstOrDefault gives a default
                // pair whose Value is null, so nothing is taken.
                var hook = PlayerEquipManager.Instance.EquipedItems.FirstOrDefault(x => x.Key is Game.DataBase.Supply).Value;
                if (hook != null && hook.Count > 0)
                {
                    hook.Count--;
                    hook.EquipedCount--;
                }
                SingletonMonoBehaviour<TipsController>.Instance.SetTip("Fishing failed. You lost a hook.");
            }

            // IsActive is cleared before the event, so a listener may start a new round.
            IsActive = false;
            if (OnFishingFinished != null) OnFishingFinished(success);
        }

        void SetUI(bool state)
        {
            if (_pullUI) _pullUI.SetActive(state);
            if (_swipeUI) _swipeUI.SetActive(state);
        }

        void Report(HelperEventType type)
        {
            // Skipped when no helper controller or event listener exists.
            if (AutoSingletonMonoBehaviour<HelperController>.HasInstance && AutoSingletonMonoBehaviour<HelperController>.Instance.EventListener != null)
                AutoSingletonMonoBehaviour<HelperController>.Instance.EventListener.ReportEvent(type);
        }
    }
}
