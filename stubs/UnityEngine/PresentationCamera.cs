// Stand-in for Unity's Camera, Screen, Gizmos and GUILayout; a plain stand-in, not Unity.
// Cameras are orthographic and map world to screen by their position and size on the stand-in screen;
// gizmos and immediate-mode GUI draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>A 1920x1080 screen that offers the common 16:9 sizes; SetResolution takes effect at once.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static Resolution[] resolutions
        {
            get
            {
                return new Resolution[]
                {
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1600, height = 900 },
                    new Resolution { width = 1920, height = 1080 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullscreen;
        }
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        public Camera()
        {
            cameras.Add(this);
        }

        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first live, enabled camera on an active object tagged "MainCamera", else null.</summary>
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c == null);
                foreach (Camera c in cameras)
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        private float PixelsPerUnit
        {
            get { return Screen.height / (2f * this.orthographicSize); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = this.transform.position;
            return new Vector3(
                (position.x - eye.x) * this.PixelsPerUnit + Screen.width / 2f,
                (position.y - eye.y) * this.PixelsPerUnit + Screen.height / 2f,
                position.z - eye.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = this.transform.position;
            return new Vector3(
                eye.x + (position.x - Screen.width / 2f) / this.PixelsPerUnit,
                eye.y + (position.y - Screen.height / 2f) / this.PixelsPerUnit,
                eye.z + position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    /// <summary>Immediate-mode GUI that draws nothing: buttons are never pressed and toggles keep their value.</summary>
    public static class GUILayout
    {
        public static bool Button(string text)
        {
            return false;
        }

        public static void Label(string text)
        {
        }

        public static bool Toggle(bool value, string text)
        {
            return value;
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }
    }
}
