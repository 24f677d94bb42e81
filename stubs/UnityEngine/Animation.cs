// Engine stand-in: Animator keeps its parameters, layer weights and IK goals and answers them back (no controller runs); Animation; AnimationCurve.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public struct AnimatorStateInfo
    {
        readonly string m_name;
        internal AnimatorStateInfo(string name) { m_name = name; }
        /// <summary>
        /// Compares against the bare state name only. Unity's IsName also accepts the
        /// layer-qualified path, such as "Base Layer.Default", which is false here.
        /// </summary>
        public bool IsName(string name) => name == m_name;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, object> m_params = new Dictionary<string, object>();
        [NonSerialized] Dictionary<int, float> m_layerWeights = new Dictionary<int, float>();
        [NonSerialized] Dictionary<AvatarIKGoal, Goal> m_ik = new Dictionary<AvatarIKGoal, Goal>();
        class Goal { public Vector3 pos; public Quaternion rot = Quaternion.identity; public float posWeight, rotWeight; }
        Vector3 m_lookAt;
        float[] m_lookAtWeights = new float[5];

        /// <summary>
        /// A name that was never set gives default here with no message, where Unity logs that the
        /// parameter does not exist. A value stored under another type, such as SetBool then
        /// GetFloat, also gives default.
        /// </summary>
        T Get<T>(string name) => m_params.TryGetValue(name, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => m_params[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetFloat(string name, float value) => m_params[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetInteger(string name, int value) => m_params[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        /// <summary>Nothing consumes a trigger here: it stays set until ResetTrigger.</summary>
        public void SetTrigger(string name) => m_params[name] = true;
        public void ResetTrigger(string name) => m_params[name] = false;

        public void SetLayerWeight(int layerIndex, float weight) => m_layerWeights[layerIndex] = weight;
        /// <summary>No state machine runs, so every layer stays in its entry state, "Default".</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo("Default");

        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) => m_lookAtWeights = new[] { weight, bodyWeight, headWeight, eyesWeight, clampWeight };
        public void SetLookAtPosition(Vector3 lookAtPosition) => m_lookAt = lookAtPosition;
        Goal IK(AvatarIKGoal goal) => m_ik.TryGetValue(goal, out var g) ? g : m_ik[goal] = new Goal();
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => IK(goal).pos = goalPosition;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => IK(goal).rot = goalRotation;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => IK(goal).posWeight = value;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => IK(goal).rotWeight = value;
    }

    public class Animation : Behaviour { }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] m_keys;
        public AnimationCurve(params Keyframe[] keys) { m_keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        public AnimationCurve() : this(new Keyframe[0]) { }
        public Keyframe[] keys { get => (Keyframe[])m_keys.Clone(); set => m_keys = value.OrderBy(k => k.time).ToArray(); }
        public int length => m_keys.Length;

        /// <summary>Linear between the keys around time; the end keys hold beyond them; 0 without keys.</summary>
        public float Evaluate(float time)
        {
            if (m_keys == null || m_keys.Length == 0) return 0f;
            if (time <= m_keys[0].time) return m_keys[0].value;
            for (int i = 1; i < m_keys.Length; i++)
                if (time <= m_keys[i].time)
                {
                    Keyframe a = m_keys[i - 1], b = m_keys[i];
                    // Unity interpolates with the keys' tangents, so between two keys its value
                    // can differ from this straight-line blend.
                    return b.time > a.time ? Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
                }
            return m_keys[m_keys.Length - 1].value;
        }
    }
}
