// Stand-in for UnityEngine.UI.Selectable: the interactable flag, with parent CanvasGroups taken into
// account as Unity does; navigation between selectables is not modelled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;

        // Turning it off drops the selection if this object holds it, as in Unity.
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && gameObject != null && es.currentSelectedGameObject == gameObject)
                {
                    es.SetSelectedGameObject(null);
                }
            }
        }

        // False when any enabled CanvasGroup on this object or above is not interactable.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable) return false;
                }
            }
            return true;
        }

        // Moving focus to a neighbour is not modelled: nothing happens.
        public virtual void OnMove(AxisEventData eventData)
        {
        }
    }
}
