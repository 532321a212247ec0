// Stand-in for Unity (Animation module): Animator (parameters and current state kept; a state's clip runs its length and calls its animation events, nothing is drawn), AnimatorStateInfo, StateMachineBehaviour, RuntimeAnimatorController, AnimationClip, AnimationEvent. Not the real engine.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    /// <summary>Stand-in: the controller is its states as its data writes them, {"states":[{"name":"Attack","trigger":"Attack",
    /// "clip":{"length":0.5,"events":[{"time":0.2,"functionName":"OnAttack"}]}}]}: a state is entered by Play or by its trigger
    /// (when its "conditions", e.g. [{"parameter":"AttackIndex","equals":0}], all hold, as a transition's), plays its clip once and returns to "Idle".</summary>
    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        public class State
        {
            public string name;
            public string trigger;
            public AnimationClip clip;
            public Condition[] conditions;
        }

        /// <summary>Holds when the parameter (int, bool as 1/0, or float) equals the value.</summary>
        [Serializable]
        public class Condition
        {
            public string parameter;
            public float equals;
        }

        [SerializeField, JsonProperty("states")] internal State[] m_States = Array.Empty<State>();

        public AnimationClip[] animationClips => Array.ConvertAll(m_States ?? Array.Empty<State>(), s => s.clip);

        internal State Find(Func<State, string> key, int hash, Func<Condition, bool> holds = null)
        {
            foreach (var s in m_States ?? Array.Empty<State>())
                if (!string.IsNullOrEmpty(key(s)) && Animator.StringToHash(key(s)) == hash
                    && (holds == null || Array.TrueForAll(s.conditions ?? Array.Empty<Condition>(), c => holds(c)))) return s;
            return null;
        }
    }

    public class AnimationClip : Object
    {
        [SerializeField, JsonProperty("length")] float m_Length;
        [SerializeField, JsonProperty("events")] AnimationEvent[] m_Events = Array.Empty<AnimationEvent>();

        [JsonIgnore] public float length { get => m_Length; set => m_Length = value; }
        [JsonIgnore] public float frameRate { get; set; } = 60f;
        [JsonIgnore] public AnimationEvent[] events { get => (AnimationEvent[])(m_Events ?? Array.Empty<AnimationEvent>()).Clone(); set => m_Events = (AnimationEvent[])(value ?? Array.Empty<AnimationEvent>()).Clone(); }
    }

    /// <summary>A call of a method by name on the Animator's object when the clip reaches the time, with the parameter its type asks for.</summary>
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortHash, int fullHash, float normalizedTime, float speed)
        {
            shortNameHash = shortHash; fullPathHash = fullHash; this.normalizedTime = normalizedTime; this.speed = speed;
            length = 1f; loop = false; speedMultiplier = 1f; tagHash = 0;
        }
        public int shortNameHash { get; }
        public int fullPathHash { get; }
        public int nameHash => fullPathHash;
        public float normalizedTime { get; }
        public float length { get; }
        public float speed { get; }
        public float speedMultiplier { get; }
        public int tagHash { get; }
        public bool loop { get; }
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == shortNameHash || h == fullPathHash; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == tagHash && tagHash != 0;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    /// <summary>
    /// Keeps parameters and the current state; draws nothing. The state starts as "Idle" and changes on Play/CrossFade or a
    /// trigger of the controller's states (each frame, after Update), whose clip runs its length calling its animation events on
    /// this object's MonoBehaviours; changes call OnStateExit/OnStateEnter of the StateMachineBehaviours added with the stand-in AddStateBehaviour.
    /// Stand-in members for tests: AddStateBehaviour, IsTriggerSet, CurrentStateName, SendAnimationEvent.
    /// </summary>
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> HashNames = new Dictionary<int, string>();
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        readonly HashSet<int> _triggers = new HashSet<int>();
        readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();
        int _stateHash = StringToHash("Idle");
        float _stateStartTime;
        RuntimeAnimatorController.State _playing;
        float _clipTime;

        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        public int layerCount => 1;
        public bool isInitialized => true;
        public bool hasBoundPlayables => runtimeAnimatorController != null;

        /// <summary>A stable 32-bit hash of a name (FNV-1a over UTF-8); the name is remembered so states can be reported by name.</summary>
        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            uint h = 2166136261;
            foreach (var b in Encoding.UTF8.GetBytes(name)) { h ^= b; h *= 16777619; }
            lock (HashNames) HashNames[(int)h] = name;
            return (int)h;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => _bools.TryGetValue(id, out var v) && v;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => _floats[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => _ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => _ints.TryGetValue(id, out var v) ? v : 0;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => _triggers.Add(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _triggers.Remove(id);
        /// <summary>Stand-in: whether a trigger is set and not reset yet (a trigger is consumed when it enters a state of the controller).</summary>
        public bool IsTriggerSet(string name) => IsTriggerSet(StringToHash(name));
        public bool IsTriggerSet(int id) => _triggers.Contains(id);

        /// <summary>Stand-in: name of the current state.</summary>
        public string CurrentStateName { get { lock (HashNames) return HashNames.TryGetValue(_stateHash, out var n) ? n : _stateHash.ToString(); } }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => StateInfo(_stateHash);
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        public float GetLayerWeight(int layerIndex) => layerIndex == 0 ? 1f : 0f;
        public void SetLayerWeight(int layerIndex, float weight) { }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => EnterState(stateNameHash);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => Play(stateName, layer);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity) => Play(stateNameHash, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateName, layer);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateHashName, layer);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateHashName, layer);

        public void Rebind() { _floats.Clear(); _ints.Clear(); _bools.Clear(); _triggers.Clear(); _stateHash = StringToHash("Idle"); _playing = null; }
        void Update() => Update(Time.deltaTime);

        /// <summary>A set trigger of a state enters it; the playing clip advances and calls the events it passes, and ends in "Idle".</summary>
        public void Update(float deltaTime)
        {
            foreach (var id in new List<int>(_triggers))
            {
                var state = runtimeAnimatorController?.Find(s => s.trigger, id, Holds);
                if (state == null) continue;
                _triggers.Remove(id);
                EnterState(StringToHash(state.name));
            }
            if (_playing?.clip == null) return;
            float from = _clipTime, length = _playing.clip.length;
            _clipTime += deltaTime * speed;
            var playing = _playing;
            foreach (var e in playing.clip.events)
                if (e.time >= from && (e.time < _clipTime || _clipTime >= length)) SendAnimationEvent(e);
            if (_clipTime >= length && _playing == playing) EnterState(StringToHash("Idle"));
        }
        public void WriteDefaultValues() { }

        bool Holds(RuntimeAnimatorController.Condition c)
        {
            int id = StringToHash(c.parameter);
            return (_ints.TryGetValue(id, out var i) ? i : _bools.TryGetValue(id, out var b) ? (b ? 1 : 0) : GetFloat(id)) == c.equals;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour { foreach (var b in _behaviours) if (b is T t) return t; return null; }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { var l = new List<T>(); foreach (var b in _behaviours) if (b is T t) l.Add(t); return l.ToArray(); }
        /// <summary>Stand-in: attaches a state behaviour (what the controller asset would hold) so Play/CrossFade report to it.</summary>
        public void AddStateBehaviour(StateMachineBehaviour behaviour) { if (behaviour != null) _behaviours.Add(behaviour); }

        /// <summary>Stand-in: calls an animation-event method by name on the MonoBehaviours of this object, as an animation clip's event would.</summary>
        public void SendAnimationEvent(string functionName, object argument = null) =>
            SendAnimationEvent(t => FindEventMethod(t, functionName, argument), _ => argument);

        void SendAnimationEvent(AnimationEvent e) =>
            SendAnimationEvent(t => Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                x => x.Name == e.functionName && x.GetParameters().Length <= 1), parameterType => Argument(parameterType, e));

        /// <summary>Calls the event's method (the first a MonoBehaviour of this object or one of its base types declares) with the argument its parameter takes.</summary>
        void SendAnimationEvent(Func<Type, MethodInfo> find, Func<Type, object> argument)
        {
            foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                for (var t = mb.GetType(); t != null; t = t.BaseType)
                {
                    var m = find(t);
                    if (m == null) continue;
                    var ps = m.GetParameters();
                    try { m.Invoke(mb, ps.Length == 0 ? null : new[] { argument(ps[0].ParameterType) }); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
                    break;
                }
            }
        }

        static object Argument(Type t, AnimationEvent e) =>
            t == typeof(string) ? e.stringParameter : t == typeof(float) ? e.floatParameter : t == typeof(int) ? e.intParameter
            : t.IsEnum ? Enum.ToObject(t, e.intParameter) : t == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter;

        static MethodInfo FindEventMethod(Type t, string name, object argument)
        {
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name) continue;
                var ps = m.GetParameters();
                if (ps.Length == 0 || ps.Length == 1 && (argument == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(argument)))
                    return m;
            }
            return null;
        }

        void EnterState(int hash)
        {
            var old = StateInfo(_stateHash);
            _stateHash = hash;
            _stateStartTime = Time.time;
            _playing = runtimeAnimatorController?.Find(s => s.name, hash);
            _clipTime = 0f;
            var now = StateInfo(hash);
            foreach (var b in _behaviours.ToArray()) b.OnStateExit(this, old, 0);
            foreach (var b in _behaviours.ToArray()) b.OnStateEnter(this, now, 0);
        }

        AnimatorStateInfo StateInfo(int hash)
        {
            string name;
            lock (HashNames) HashNames.TryGetValue(hash, out name);
            int full = name != null ? StringToHash("Base Layer." + name) : hash;
            return new AnimatorStateInfo(hash, full, Math.Max(0f, Time.time - _stateStartTime) * speed, speed);
        }
    }
}
