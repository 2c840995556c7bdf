// Stand-in for Unity's UnityEngine.Animator (animation module): parameters (bool/int/float/trigger) and the requested state kept as data; no animation is evaluated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly HashSet<int> m_Triggers = new HashSet<int>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        int m_StateHash;
        float m_StateTime;

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        public bool writeDefaultValuesOnDisable { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool logWarnings { get; set; } = true;
        public bool stabilizeFeet { get; set; }
        public bool isHuman => avatar != null && avatar.isHuman;
        public bool isInitialized => true;
        public bool hasBoundPlayables => false;
        public bool isOptimizable => false;
        public bool hasRootMotion => false;
        public int layerCount => 1;
        /// <summary>
        /// Counts only the parameters written so far (a trigger only while it is set), whereas
        /// Unity counts those the controller defines.
        /// </summary>
        public int parameterCount => m_Floats.Count + m_Ints.Count + m_Bools.Count + m_Triggers.Count;
        public float humanScale => 1f;
        public Vector3 deltaPosition => Vector3.zero;
        public Quaternion deltaRotation => Quaternion.identity;
        public Vector3 velocity => Vector3.zero;
        public Vector3 angularVelocity => Vector3.zero;
        public Vector3 rootPosition { get => transform.position; set => transform.position = value; }
        public Quaternion rootRotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 bodyPosition { get; set; }
        public Quaternion bodyRotation { get; set; } = Quaternion.identity;
        public float feetPivotActive { get; set; }
        public float playbackTime { get; set; }

        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        /// <summary>
        /// Damping is ignored and the value is set at once, whereas Unity eases toward it over
        /// dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out var v) && v;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Ints.TryGetValue(id, out var v) ? v : 0;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => m_Triggers.Add(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => m_Triggers.Remove(id);
        public bool IsParameterControlledByCurve(string name) => false;
        public bool IsParameterControlledByCurve(int id) => false;

        /// <summary>Whether a trigger is set and not yet consumed (the stand-in never consumes triggers by itself).</summary>
        internal bool IsTriggerSet(int id) => m_Triggers.Contains(id);

        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, 0f);
        /// <summary>
        /// The layer is ignored, and one state is kept for the whole animator, whereas Unity tracks
        /// one per layer.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) { m_StateHash = stateNameHash; m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime; }
        /// <summary>
        /// fixedTime is dropped and the state starts at 0, unlike Unity, which starts it that many
        /// seconds in.
        /// </summary>
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Play(stateName, layer, 0f);
        /// <summary>
        /// Cross-fades switch at once with no transition, so IsInTransition stays false, unlike
        /// Unity.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateHashName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateHashName, layer);

        public bool HasState(int layerIndex, int stateID) => true;
        public bool IsInTransition(int layerIndex) => false;
        /// <summary>
        /// Only a layer named Base Layer exists here, whatever layers the controller defines in
        /// Unity.
        /// </summary>
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : "";
        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out var w) ? w : (layerIndex == 0 ? 1f : 0f);
        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_StateHash, m_StateTime, speed);
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => default;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public void GetCurrentAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips) => clips.Clear();
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public int GetCurrentAnimatorClipInfoCount(int layerIndex) => 0;

        public void Rebind() { m_StateHash = 0; m_StateTime = 0; }
        /// <summary>
        /// Only the stored state time advances; Unity also evaluates the graph and writes the
        /// animated values.
        /// </summary>
        public void Update(float deltaTime) { m_StateTime += deltaTime * speed; }
        public void StartPlayback() { }
        public void StopPlayback() { }
        public void StartRecording(int frameCount) { }
        public void StopRecording() { }
        public void WriteDefaultValues() { }
        public void ApplyBuiltinRootMotion() { }

        /// <summary>
        /// Always null here, while Unity returns the bone of a humanoid avatar.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => null;

        /// <summary>
        /// IK and look-at calls are ignored, and their getters return zero or identity, unlike
        /// Unity.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public Vector3 GetIKPosition(AvatarIKGoal goal) => Vector3.zero;
        public Quaternion GetIKRotation(AvatarIKGoal goal) => Quaternion.identity;
        public float GetIKPositionWeight(AvatarIKGoal goal) => 0f;
        public float GetIKRotationWeight(AvatarIKGoal goal) => 0f;
        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { }
        public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtWeight(float weight, float bodyWeight) { }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight) { }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight) { }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) { }
        public void SetBoneLocalRotation(HumanBodyBones humanBoneId, Quaternion rotation) { }
        public T GetBehaviour<T>() where T : StateMachineBehaviour => null;
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => new T[0];
    }
}
