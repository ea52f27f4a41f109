// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system and the selected
// object; no input module, raycasts or select events.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        [System.NonSerialized] GameObject m_CurrentSelected;

        static EventSystem()
        {
            Engine.ResetHooks += () => systems.Clear();
        }

        // The first enabled event system.
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == m_CurrentSelected) return;
            m_CurrentSelected = selected;
        }

        protected virtual void OnEnable()
        {
            systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            systems.Remove(this);
        }
    }
}
