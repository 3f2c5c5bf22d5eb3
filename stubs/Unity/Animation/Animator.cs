// Stand-in for UnityEngine.Animator (Unity engine animation module), written for this project's
// callers: a one-layer state machine over states and transitions that the host lays out (there are
// no clips). Each frame (EngineLoop.Ticking) the animator enters its default state if it has none,
// calls OnStateUpdate, then takes at most one transition: the "any state" transitions first, then
// those from the current state, in the order they were added. A transition fires on its trigger
// (consumed when used) and/or its bool parameter value; one without either fires when the current
// state's length has passed (exit time). On a transition the new state's behaviours get OnStateEnter,
// then the old state's get OnStateExit, as in a zero-length engine transition. A state may name a
// method (the animation event at the end of its clip) that is called on the animator's GameObject
// components once the state's length has passed (at once for length 0). Disabling the animator
// resets it to no state and clears its parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        private class StateEntry
        {
            public string name;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
            public string finishEvent;
            public float length;
        }

        [Serializable]
        private class TransitionEntry
        {
            public string from;
            public string to;
            public string trigger;
            public string boolName;
            public bool boolValue = true;
            public bool canTransitionToSelf;
        }

        [SerializeField] private List<StateEntry> m_States = new List<StateEntry>();
        [SerializeField] private List<TransitionEntry> m_Transitions = new List<TransitionEntry>();
        [SerializeField] private string m_DefaultState;

        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private HashSet<string> triggers = new HashSet<string>();
        private StateEntry current;
        private float timeInState;
        private bool finishSent;

        /// <summary>Host API: adds a state with its behaviours; the first state added is the default one.
        /// finishEvent names a method called on this GameObject's components when the state has lasted
        /// length seconds.</summary>
        public void AddState(string name, IEnumerable<StateMachineBehaviour> behaviours = null, string finishEvent = null, float length = 0f)
        {
            var state = new StateEntry { name = name, finishEvent = finishEvent, length = length };
            if (behaviours != null)
            {
                state.behaviours.AddRange(behaviours);
            }
            m_States.Add(state);
            if (m_DefaultState == null)
            {
                m_DefaultState = name;
            }
        }

        /// <summary>Host API: adds a transition; fromState null means "any state".</summary>
        public void AddTransition(string fromState, string toState, string trigger = null, string boolName = null, bool boolValue = true, bool canTransitionToSelf = false)
        {
            if (FindState(toState) == null)
            {
                throw new ArgumentException("Animator has no state " + toState);
            }
            m_Transitions.Add(new TransitionEntry
            {
                from = fromState,
                to = toState,
                trigger = trigger,
                boolName = boolName,
                boolValue = boolValue,
                canTransitionToSelf = canTransitionToSelf
            });
        }

        /// <summary>Host API: the state entered first.</summary>
        public string defaultState
        {
            get => m_DefaultState;
            set => m_DefaultState = value;
        }

        /// <summary>Host API: the name of the current state, or null before the first frame.</summary>
        public string currentStateName => current?.name;

        public static int StringToHash(string name)
        {
            // FNV-1a: the same name always gives the same number.
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return current == null ? default(AnimatorStateInfo) : Info(current);
        }

        protected void OnEnable()
        {
            EngineLoop.Ticking -= Update;
            EngineLoop.Ticking += Update;
        }

        protected void OnDisable()
        {
            EngineLoop.Ticking -= Update;
            current = null;
            triggers.Clear();
            bools.Clear();
        }

        /// <summary>Evaluates the state machine for one frame (run by the frame loop).</summary>
        public void Update(float deltaTime)
        {
            if (!isActiveAndEnabled || m_States.Count == 0)
            {
                return;
            }
            if (current == null)
            {
                Enter(FindState(m_DefaultState) ?? m_States[0], null);
            }
            else
            {
                timeInState += deltaTime;
                AnimatorStateInfo info = Info(current);
                foreach (StateMachineBehaviour behaviour in current.behaviours.ToList())
                {
                    behaviour.OnStateUpdate(this, info, 0);
                }
            }
            if (!SendFinishEvent())
            {
                return;
            }
            TransitionEntry transition = m_Transitions.Where(t => t.from == null).Concat(m_Transitions.Where(t => t.from != null && t.from == current.name))
                .FirstOrDefault(CanFire);
            if (transition == null)
            {
                return;
            }
            if (transition.trigger != null)
            {
                triggers.Remove(transition.trigger);
            }
            Enter(FindState(transition.to), current);
            SendFinishEvent();
        }

        private bool CanFire(TransitionEntry t)
        {
            if (t.from == null && !t.canTransitionToSelf && t.to == current.name)
            {
                return false;
            }
            if (t.trigger != null && !triggers.Contains(t.trigger))
            {
                return false;
            }
            if (t.boolName != null && GetBool(t.boolName) != t.boolValue)
            {
                return false;
            }
            if (t.trigger == null && t.boolName == null)
            {
                return timeInState >= current.length;
            }
            return true;
        }

        private void Enter(StateEntry next, StateEntry previous)
        {
            AnimatorStateInfo previousInfo = previous == null ? default(AnimatorStateInfo) : Info(previous);
            current = next;
            timeInState = 0f;
            finishSent = false;
            AnimatorStateInfo info = Info(next);
            foreach (StateMachineBehaviour behaviour in next.behaviours.ToList())
            {
                behaviour.OnStateEnter(this, info, 0);
            }
            if (previous != null)
            {
                foreach (StateMachineBehaviour behaviour in previous.behaviours.ToList())
                {
                    behaviour.OnStateExit(this, previousInfo, 0);
                }
            }
        }

        /// <summary>Calls the current state's end-of-clip event once; false when the animator got disabled.</summary>
        private bool SendFinishEvent()
        {
            if (current == null)
            {
                return false;
            }
            if (finishSent || current.finishEvent == null || timeInState < current.length)
            {
                return true;
            }
            finishSent = true;
            bool received = false;
            string finishEvent = current.finishEvent;
            foreach (MonoBehaviour receiver in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = EngineLoop.FindMethod(receiver.GetType(), finishEvent);
                if (method == null)
                {
                    continue;
                }
                received = true;
                try
                {
                    method.Invoke(receiver, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
            if (!received)
            {
                Debug.LogWarning("Animation event '" + finishEvent + "' on " + name + " has no receiver");
            }
            return isActiveAndEnabled && current != null;
        }

        private StateEntry FindState(string name)
        {
            return m_States.FirstOrDefault(s => s.name == name);
        }

        private AnimatorStateInfo Info(StateEntry state)
        {
            float normalized = state == current ? (state.length > 0f ? timeInState / state.length : 1f) : 1f;
            return new AnimatorStateInfo(state.name, normalized, state.length);
        }
    }
}
