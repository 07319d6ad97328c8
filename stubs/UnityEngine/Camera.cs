// Stand-in for the Unity engine: orthographic Camera (screen/world mapping, no rendering) and RectTransformUtility.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }

        public static Camera main => Engine.SceneObjects()
            .Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>
        /// Always maps as an orthographic camera looking along +z, ignoring the orthographic flag
        /// and the camera's rotation, unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 cam = transform.position;
            float unit = orthographicSize / (Screen.height / 2f);
            return new Vector3(cam.x + (p.x - Screen.width / 2f) * unit, cam.y + (p.y - Screen.height / 2f) * unit, cam.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 cam = transform.position;
            float pixels = (Screen.height / 2f) / orthographicSize;
            return new Vector3(Screen.width / 2f + (p.x - cam.x) * pixels, Screen.height / 2f + (p.y - cam.y) * pixels, p.z - cam.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}
