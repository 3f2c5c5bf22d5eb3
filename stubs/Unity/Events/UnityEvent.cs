// Stand-in for UnityEngine.Events (Unity engine): UnityAction, UnityEvent and UnityEvent<T0>,
// written for this project's callers. An event keeps two lists of listeners:
// - persistent listeners, the scene's wiring: plain serializable entries (a target Object, a method
//   name and an optional constant argument) that the host adds with AddPersistentListener and that
//   are called by reflection. Instantiate copies them and remaps targets inside the clone.
// - runtime listeners from AddListener / RemoveListener / RemoveAllListeners (not serialized).
// Invoke calls the persistent listeners first, then the runtime ones, as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>One entry of the scene's wiring: call methodName on target, with argument if it is set,
    /// else with the event's own arguments if the method takes them, else with no argument.</summary>
    [Serializable]
    public class PersistentListener
    {
        public Object target;
        public string methodName;
        public object argument;

        public PersistentListener()
        {
        }

        public PersistentListener(Object target, string methodName, object argument)
        {
            this.target = target;
            this.methodName = methodName;
            this.argument = argument;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentListener> persistentListeners = new List<PersistentListener>();

        /// <summary>Host API: wires the event to a method of a scene object, as the inspector does.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            persistentListeners.Add(new PersistentListener(target, methodName, argument));
        }

        protected void InvokePersistent(object[] eventArgs, Type[] eventTypes)
        {
            foreach (PersistentListener listener in persistentListeners.ToList())
            {
                // A destroyed or missing target is skipped, as the engine does.
                if (listener.target == null || string.IsNullOrEmpty(listener.methodName))
                {
                    continue;
                }
                object[] callArgs;
                MethodInfo method = Resolve(listener, eventArgs, eventTypes, out callArgs);
                if (method == null)
                {
                    Debug.LogError("UnityEvent: no method " + listener.methodName + " on " + listener.target.GetType().Name
                        + " fits the wired call");
                    continue;
                }
                try
                {
                    method.Invoke(listener.target, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        private static IEnumerable<MethodInfo> Candidates(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition)
                    {
                        yield return m;
                    }
                }
            }
        }

        private static MethodInfo Resolve(PersistentListener listener, object[] eventArgs, Type[] eventTypes, out object[] callArgs)
        {
            List<MethodInfo> methods = Candidates(listener.target.GetType(), listener.methodName).ToList();
            callArgs = null;
            if (listener.argument != null)
            {
                // A constant argument: the method with one parameter that takes it, converted if needed.
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(listener.argument))
                    {
                        callArgs = new[] { listener.argument };
                        return m;
                    }
                }
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    object converted;
                    if (ps.Length == 1 && TryConvert(listener.argument, ps[0].ParameterType, out converted))
                    {
                        callArgs = new[] { converted };
                        return m;
                    }
                }
                return null;
            }
            // The event's own arguments (a dynamic call), when the method takes them.
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == eventTypes.Length && eventTypes.Length > 0)
                {
                    bool fits = true;
                    for (int i = 0; i < ps.Length; i++)
                    {
                        fits &= ps[i].ParameterType.IsAssignableFrom(eventTypes[i]);
                    }
                    if (fits)
                    {
                        callArgs = eventArgs;
                        return m;
                    }
                }
            }
            // Else a method without parameters.
            foreach (MethodInfo m in methods)
            {
                if (m.GetParameters().Length == 0)
                {
                    callArgs = new object[0];
                    return m;
                }
            }
            return null;
        }

        private static bool TryConvert(object value, Type type, out object converted)
        {
            converted = null;
            try
            {
                if (type.IsEnum)
                {
                    converted = value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    converted = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized]
        private List<UnityAction> runtimeListeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            runtimeListeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            runtimeListeners.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            runtimeListeners.Clear();
        }

        public void Invoke()
        {
            InvokePersistent(new object[0], Type.EmptyTypes);
            foreach (UnityAction call in runtimeListeners.ToList())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized]
        private List<UnityAction<T0>> runtimeListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            runtimeListeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            runtimeListeners.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            runtimeListeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 }, new[] { typeof(T0) });
            foreach (UnityAction<T0> call in runtimeListeners.ToList())
            {
                call(arg0);
            }
        }
    }
}
