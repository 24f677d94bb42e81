/*
 * Keeps one shared list of running powerup effects and drives them frame by frame. The first
 * AddEffect creates a hidden ticker object that survives scene loads and forwards its Update here.
 * Each tick calls Execute on every effect. Those reporting IsComplete get Exit and the complete
 * event, and are queued. The queue is drained only after the loop, so indices never shift
 * mid-pass, and each removal raises the remove event.
 */
using System;
using System.Collections.Generic;
using GALMEZA.Patterns;
using GALMEZA.Reusable.Scriptable.Powerups;
using UnityEngine;

public class ContiniousEffectsController : ScriptableSingleton<ContiniousEffectsController> {
    private List<SimpleEndlessEffect> _effects = new List<SimpleEndlessEffect>();
    List<SimpleEndlessEffect> _listToRemove = new List<SimpleEndlessEffect>();

    public Action<SimpleEndlessEffect> OnAddEffect;
    public Action<SimpleEndlessEffect> OnRemoveEffect;
    public Action<SimpleEndlessEffect> OnCompleteEffect;

    private EffectsTicker _ticker;

    public void AddEffect(SimpleEndlessEffect effect) {
        if (_ticker == null) {
            // A ScriptableObject gets no Update from the engine: a hidden object ticks this controller each frame.
            _ticker = new GameObject("ContiniousEffectsTicker").AddComponent<EffectsTicker>();
            _ticker.Controller = this;
            DontDestroyOnLoad(_ticker.gameObject);
        }
        // Duplicates are judged by the effect asset's own instance ID, so applying the same asset
        // again while it runs does not add it a second time.
        if (!IsAlreadyAdded(effect, effect.GetInstanceID())) {
            _effects.Add(effect);
            RaiseOnAddEffect(effect);
        }
    }

    public void RemoveEffect(SimpleEndlessEffect effect) {
        _effects.Remove(effect);
        RaiseOnRemoveEffect(effect);
    }

    /// <summary>
    /// Builds a new list of running effects whose instance ID equals the given one, and returns an
    /// empty list when none match.
    /// </summary>
    public List<SimpleEndlessEffect> GetEffects(int instanceID) {
        List<SimpleEndlessEffect> result = new List<SimpleEndlessEffect>();
        foreach (SimpleEndlessEffect simpleEndlessEffect in _effects) {
            if (simpleEndlessEffect.GetInstanceID() == instanceID) {
                result.Add(simpleEndlessEffect);
            }
        }
        return result;
    }

    private void RemoveCompletedEffects() {
        if (_listToRemove.Count == 0) return;
        foreach (SimpleEndlessEffect effect in _listToRemove) {
            RemoveEffect(effect);
        }
        _listToRemove.Clear();
    }

    public bool IsAlreadyAdded(SimpleEndlessEffect effectType, int instanceID) {
        // Matching is on instance ID alone.
        return _effects.Exists(eff => eff.GetInstanceID() == instanceID);
    }

    private void Update() {
        UpdateEffects();
    }

    private void UpdateEffects() {
        // Example: with effects A and B where A completes this frame, A gets Exit and the complete
        // event, B still executes, then A is removed and the remove event fires.
        for (int i = 0; i < _effects.Count; i++) {
            _effects[i].Execute();
            if (_effects[i].IsComplete) {
                _effects[i].Exit();
                RaiseOnCompleteEffect(_effects[i]);
                _listToRemove.Add(_effects[i]);
            }
        }
        RemoveCompletedEffects();

    }

    class EffectsTicker : MonoBehaviour {
        public ContiniousEffectsController Controller;

        void Update() {
            Controller.Update();
        }
    }

    void RaiseOnAddEffect(SimpleEndlessEffect effect) {
        if (OnAddEffect != null) {
            OnAddEffect(effect);
        }
    }

    void RaiseOnRemoveEffect(SimpleEndlessEffect effect) {
        if (OnRemoveEffect != null) {
            OnRemoveEffect(effect);
        }
    }

    void RaiseOnCompleteEffect(SimpleEndlessEffect effect) {
        if (OnCompleteEffect != null) {
            OnCompleteEffect(effect);
        }
    }
}
