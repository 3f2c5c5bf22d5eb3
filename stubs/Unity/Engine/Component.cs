// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine), written for this
// project's callers: the lifecycle messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy) found by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }

        internal void Attach(GameObject gameObject) => owner = gameObject;

        internal void MarkDestroyed()
        {
            destroyed = true;
            live.Remove(this);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Behaviour b && owner.activeInHierarchy) b.OnBecameInactive();
            if (this is MonoBehaviour m) m.OnDestroyed();
            owner.components.Remove(this);
            MarkDestroyed();
        }

        public bool CompareTag(string tag) => owner.CompareTag(tag);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => owner.GetComponentsInChildren(includeInactive, result);
        public T GetComponentInParent<T>(bool includeInactive = false) => owner.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => owner.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken;
        internal bool onEnableCalled;
        internal bool started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) CallEnable();
                else CallDisable();
            }
        }

        public bool isActiveAndEnabled => !destroyed && isEnabled && gameObject != null && gameObject.activeInHierarchy;

        internal void SetEnabledQuietly(bool value) => isEnabled = value;

        internal void OnBecameActive()
        {
            if (destroyed) return;
            if (!awoken)
            {
                awoken = true;
                EngineLoop.Register(this);
                EngineLoop.SendMessage(this, "Awake");
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (isEnabled) CallEnable();
        }

        internal void OnBecameInactive()
        {
            if (awoken && isEnabled) CallDisable();
            if (this is MonoBehaviour m) m.StopAllCoroutines();
        }

        private void CallEnable()
        {
            if (onEnableCalled) return;
            onEnableCalled = true;
            EngineLoop.SendMessage(this, "OnEnable");
        }

        private void CallDisable()
        {
            if (!onEnableCalled) return;
            onEnableCalled = false;
            EngineLoop.SendMessage(this, "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal void OnDestroyed()
        {
            StopAllCoroutines();
            if (awoken) EngineLoop.SendMessage(this, "OnDestroy");
            EngineLoop.Unregister(this);
        }

        /// <summary>
        /// Only the IEnumerator form exists in this stub, while Unity's MonoBehaviour can also
        /// start a coroutine by method name with StartCoroutine(string).
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartRoutine(routine, this);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray())
                if (c.Routine == routine) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) c.Stop();
        }

        public static void print(object message) => Debug.Log(message);
    }
}
