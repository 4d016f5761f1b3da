// Stand-in for the game engine's animation system: an Animator with parameters and a small state
// machine that the host gives as data (states with lengths and named events, transitions on
// triggers, conditions or the end of a state, sub-state machines with behaviours). See README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public class AnimatorState
    {
        internal string name, machine;
        internal float length;
        internal bool loop;
        internal readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();

        /// <summary>An animation event: calls the named method on the animator's object at that time.</summary>
        public AnimatorState Event(float time, string function) { events.Add(new KeyValuePair<float, string>(time, function)); return this; }
    }

    public class AnimatorTransition
    {
        internal string from, to, userName;
        internal bool atEnd;
        internal readonly List<KeyValuePair<string, object>> conditions = new List<KeyValuePair<string, object>>();
        readonly RuntimeAnimatorController controller;
        internal AnimatorTransition(RuntimeAnimatorController controller) { this.controller = controller; }

        public AnimatorTransition OnTrigger(string parameter)
        {
            controller.Parameter(parameter, AnimatorControllerParameterType.Trigger);
            conditions.Add(new KeyValuePair<string, object>(parameter, true));
            return this;
        }
        public AnimatorTransition When(string parameter, bool value)
        {
            controller.Parameter(parameter, AnimatorControllerParameterType.Bool);
            conditions.Add(new KeyValuePair<string, object>(parameter, value));
            return this;
        }
        /// <summary>Taken once the current state has played to its end.</summary>
        public AnimatorTransition AtEnd() { atEnd = true; return this; }
        /// <summary>The transition's user name, reported by GetAnimatorTransitionInfo in the frame it is taken.</summary>
        public AnimatorTransition Named(string name) { userName = name; return this; }
    }

    /// <summary>The animator data the host gives each animated object. "Any" as a source means any state.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly string defaultState;
        internal readonly List<AnimatorState> states = new List<AnimatorState>();
        internal readonly List<AnimatorTransition> transitions = new List<AnimatorTransition>();
        internal readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        internal readonly Dictionary<string, List<Type>> behaviours = new Dictionary<string, List<Type>>();

        /// <summary>
        /// Here the controller is built in code from a default state name and the State,
        /// Transition, Parameter and Behaviour calls, whereas in Unity a runtime controller comes
        /// from an asset and has no such builder methods.
        /// </summary>
        public RuntimeAnimatorController(string defaultState) { this.defaultState = defaultState; }

        public AnimatorState State(string stateName, float length, string machine = null, bool loop = false)
        {
            var s = new AnimatorState { name = stateName, length = length, machine = machine, loop = loop };
            states.Add(s);
            return s;
        }

        public AnimatorTransition Transition(string from, string to)
        {
            var t = new AnimatorTransition(this) { from = from, to = to };
            transitions.Add(t);
            return t;
        }

        public RuntimeAnimatorController Parameter(string parameterName, AnimatorControllerParameterType type)
        {
            if (!parameters.Any(p => p.name == parameterName)) parameters.Add(new AnimatorControllerParameter { name = parameterName, type = type });
            return this;
        }

        public RuntimeAnimatorController Behaviour<T>(string machine) where T : StateMachineBehaviour
        {
            if (!behaviours.ContainsKey(machine)) behaviours[machine] = new List<Type>();
            behaviours[machine].Add(typeof(T));
            return this;
        }
    }

    /// <summary>
    /// Only these three callbacks exist here, whereas Unity's StateMachineBehaviour also has
    /// OnStateEnter, OnStateUpdate, OnStateMove and OnStateIK.
    /// </summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public struct AnimatorStateInfo
    {
        internal string name, machine;
        public bool IsName(string n) { return name != null && (n == name || n == machine + "." + name || n == "Base Layer." + name); }
    }

    public struct AnimatorTransitionInfo
    {
        internal string userName;
        public bool IsUserName(string n) { return userName != null && userName == n; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] readonly Dictionary<string, AnimatorControllerParameter> declared = new Dictionary<string, AnimatorControllerParameter>();
        [NonSerialized] readonly Dictionary<string, object> values = new Dictionary<string, object>();
        [NonSerialized] readonly Dictionary<string, List<StateMachineBehaviour>> machines = new Dictionary<string, List<StateMachineBehaviour>>();
        [NonSerialized] AnimatorState current;
        [NonSerialized] float time, eventsFrom;
        [NonSerialized] string transitionName;
        [NonSerialized] bool initialized;

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                Init();
                return declared.Values.ToArray();
            }
        }

        void Set(string n, AnimatorControllerParameterType type, object value)
        {
            // Setting a parameter the controller lacks declares it here, so later Get calls and
            // the parameters list see it, whereas Unity only logs a warning and keeps nothing.
            if (!declared.ContainsKey(n)) declared[n] = new AnimatorControllerParameter { name = n, type = type };
            values[n] = value;
        }
        T Get<T>(string n) { return values.TryGetValue(n, out var v) && v is T t ? t : default(T); }

        public void SetTrigger(string n) { Set(n, AnimatorControllerParameterType.Trigger, true); }
        public void SetBool(string n, bool value) { Set(n, AnimatorControllerParameterType.Bool, value); }
        public bool GetBool(string n) { return Get<bool>(n); }
        public void SetFloat(string n, float value) { Set(n, AnimatorControllerParameterType.Float, value); }
        public float GetFloat(string n) { return Get<float>(n); }
        public void SetInteger(string n, int value) { Set(n, AnimatorControllerParameterType.Int, value); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Init();
            return current == null ? new AnimatorStateInfo()
                : new AnimatorStateInfo { name = current.name, machine = current.machine };
        }

        /// <summary>
        /// The name is kept only until the next Tick because a transition here switches state at
        /// once, whereas Unity blends over the transition's duration and reports its info for that
        /// whole time.
        /// </summary>
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo { userName = transitionName }; }

        /// <summary>Back to the default state with default parameters, as on re-enabling.</summary>
        public void Rebind() { Reset(); }

        internal void Reset()
        {
            initialized = false;
            declared.Clear();
            values.Clear();
            current = null;
            transitionName = null;
        }

        void Init()
        {
            if (initialized) return;
            initialized = true;
            var c = runtimeAnimatorController;
            if (c == null) return;
            foreach (var p in c.parameters)
                if (!declared.ContainsKey(p.name))
                {
                    declared[p.name] = p;
                    values[p.name] = p.type == AnimatorControllerParameterType.Float ? 0f : p.type == AnimatorControllerParameterType.Int ? (object)0 : false;
                }
            machines.Clear();
            foreach (var pair in c.behaviours)
                machines[pair.Key] = pair.Value.Select(t => (StateMachineBehaviour)ScriptableObject.CreateInstance(t)).ToList();
            Enter(c.states.First(s => s.name == c.defaultState));
        }

        void Enter(AnimatorState state)
        {
            current = state;
            time = 0;
            eventsFrom = -1;
        }

        void ForBehaviours(string machine, Action<StateMachineBehaviour> call)
        {
            if (machine == null || !machines.TryGetValue(machine, out var list)) return;
            foreach (var b in list)
            {
                try { call(b); }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }

        internal void Tick(float dt)
        {
            if (runtimeAnimatorController == null) return;
            Init();
            transitionName = null;
            time += dt;
            var state = current;
            foreach (var e in state.events.Where(e => e.Key > eventsFrom && e.Key <= time).ToList())
            {
                gameObject.SendMessage(e.Value);
                if (current != state || !initialized) return;
            }
            eventsFrom = time;
            if (state.loop && state.length > 0 && time >= state.length) { time %= state.length; eventsFrom = -1; }

            var candidates = runtimeAnimatorController.transitions.Where(t => t.from == "Any" && t.to != state.name)
                .Concat(runtimeAnimatorController.transitions.Where(t => t.from == state.name || (state.machine != null && t.from == state.machine)));
            foreach (var t in candidates)
            {
                if (t.atEnd && time < state.length) continue;
                if (!t.conditions.All(c => values.TryGetValue(c.Key, out var v) && v.Equals(c.Value))) continue;
                foreach (var c in t.conditions)
                    if (declared.TryGetValue(c.Key, out var p) && p.type == AnimatorControllerParameterType.Trigger) values[c.Key] = false;
                Go(runtimeAnimatorController.states.First(s => s.name == t.to), t.userName);
                return;
            }
        }

        void Go(AnimatorState next, string userName)
        {
            var old = current;
            var info = GetCurrentAnimatorStateInfo(0);
            ForBehaviours(old.machine, b => b.OnStateExit(this, info, 0));
            // Both machine callbacks get 0 as stateMachinePathHash, whereas Unity passes the hash
            // of the machine's path.
            if (old.machine != next.machine) ForBehaviours(old.machine, b => b.OnStateMachineExit(this, 0));
            Enter(next);
            if (old.machine != next.machine) ForBehaviours(next.machine, b => b.OnStateMachineEnter(this, 0));
            transitionName = userName;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent = 0, float outTangent = 0)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float slope = (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, 0, slope), new Keyframe(t1, v1, slope, 0));
        }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1)
        {
            return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        }

        /// <summary>Cubic Hermite between keys, clamped at both ends.</summary>
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                Keyframe k0 = keys[i], k1 = keys[i + 1];
                if (t > k1.time) continue;
                float d = k1.time - k0.time, s = (t - k0.time) / d, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * d * k0.outTangent
                    + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * d * k1.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
