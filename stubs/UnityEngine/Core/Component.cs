// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the component queries, enabled
// with OnEnable/OnDisable, coroutines and Invoke on the simulated player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;

        public GameObject gameObject => gameObjectField;

        public Transform transform => gameObjectField?.transform;

        public override string name
        {
            get => gameObjectField != null ? gameObjectField.name : base.name;
            set
            {
                if (gameObjectField != null) gameObjectField.name = value;
                else base.name = value;
            }
        }

        public bool CompareTag(string tag) => gameObjectField.CompareTag(tag);

        public T GetComponent<T>() => gameObjectField.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => gameObjectField.TryGetComponent(out component);

        public T[] GetComponents<T>() => gameObjectField.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => gameObjectField.GetComponents(results);

        public T GetComponentInChildren<T>() => gameObjectField.GetComponentInChildren<T>(false);

        public T[] GetComponentsInChildren<T>() => gameObjectField.GetComponentsInChildren<T>(false);

        public T GetComponentInParent<T>() => gameObjectField.GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => gameObjectField.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool enableSent;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObjectField != null && gameObjectField.activeInHierarchy && awoken;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (gameObjectField == null || !gameObjectField.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Engine.StopCoroutine(routine);
        }

        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);

        /// <summary>
        /// A method name that does not exist is skipped silently when due, unlike Unity, which logs
        /// an error.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

        /// <summary>
        /// Unity also has a parameterless CancelInvoke that cancels every pending call; here only
        /// the named form exists.
        /// </summary>
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }
}
