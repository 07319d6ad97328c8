// Stand-in for the Unity engine: the EventSystems namespace (src/ only imports it).
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
        public bool IsPointerOverGameObject() => false;
    }
}
