// Stand-in for UnityEngine.EventSystems event data and handler interfaces: BaseEventData (Use), PointerEventData
// and the handlers the app's components implement.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IUpdateSelectedHandler : IEventSystemHandler
    {
        void OnUpdateSelected(BaseEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        internal bool used;

        public BaseEventData(EventSystem eventSystem) { }

        /// <summary>Marks the event as handled: the event system then skips navigation and submit this frame.</summary>
        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>The pointer's screen position.</summary>
        public Vector2 position { get; set; }
    }
}
