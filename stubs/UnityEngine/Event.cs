// Stand-in for UnityEngine's IMGUI Event and EventType: the event of the current OnGUI pass. The host
// queues input through GUIPasses; each pass sees one Event, in coordinates local to the current
// window or scroll view. Outside the passes Event.current is null.
namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, ScrollWheel, Repaint, Layout, Used }

    public class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        // Mouse movement since the previous mouse event; for ScrollWheel (0, wheel amount).
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public char character { get; set; }
        public KeyCode keyCode { get; set; }

        public Event() { }
        public Event(Event other)
        {
            type = other.type; mousePosition = other.mousePosition; delta = other.delta;
            button = other.button; character = other.character; keyCode = other.keyCode;
        }

        // Marks the event as taken: later controls in this pass see EventType.Used.
        public void Use() => type = EventType.Used;
    }
}
