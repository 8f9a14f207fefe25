// Stand-in for the game engine's UI event system (UnityEngine.EventSystems): the pointer handler
// interfaces and the event data that the engine hands them. UnityEngine.UI is only a namespace
// here, for the scripts' using lines.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    class Namespace
    {
    }
}
