// Stand-in for UnityEngine.EventSystems.EventTrigger: entries whose callbacks run for their event type.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only drag types here; Unity's enum lists every event type.
    /// </summary>
    public enum EventTriggerType { BeginDrag = 13, EndDrag = 14 }

    public class EventTrigger : Behaviour, IBeginDragHandler, IEndDragHandler
    {
        [System.Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [System.Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers { get { return m_Delegates; } }

        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in m_Delegates.ToArray())
            {
                if (entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
            }
        }
    }
}
