// Stand-in for Unity's UI and event-system packages (Text, Image, Slider, pointer handlers): only
// what the game's scripts, the example and the tests use. Nothing is drawn; the host sends the
// pointer events.
namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
    }

    public class Slider : Component
    {
        public float value { get; set; }
    }
}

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
