// Stand-in for Unity's UnityEngine.EventSystems pointer and drag handlers.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    // The host builds one per pointer event; position is in screen pixels.
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}
