// Stand-in for the Unity engine (not Unity's code): values, physics, input, GUI, screen and the other
// engine services that src/ and player/ call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : this;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    // Kept as Euler angles in degrees
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Rect
    {
        public float x, y;
        /// <summary>
        /// Width and height are dropped, unlike Unity's Rect, which keeps them.
        /// </summary>
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; }
    }

    public class Material : Object { }
    public class Texture : Object { }
    public class Canvas : Behaviour { }
    public class FixedJoint : Component { }
    public class Collision { public Vector3 relativeVelocity; }
    public enum ForceMode { Impulse }
    public enum ScaleMode { ScaleToFit }
    public enum KeyCode { Tab, Escape }

    // The first read of material makes the renderer's own copy
    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        private bool ownCopy;
        public Material material
        {
            get
            {
                if (!ownCopy) sharedMaterial = new Material { name = sharedMaterial.name + " (Instance)" };
                ownCopy = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownCopy = false; }
        }
    }

    public class Collider : Component
    {
        /// <summary>
        /// Only a Rigidbody on the same object counts; Unity also finds one on a parent.
        /// </summary>
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool isKinematic;
        public Vector3 velocity;

        // An impulse away from the point, lifted by the upwards modifier, falling linearly to zero at the radius
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 offset = transform.position - explosionPosition;
            if (isKinematic || offset.magnitude > explosionRadius) return;
            Vector3 away = (offset + new Vector3(0, upwardsModifier, 0)).normalized;
            velocity += away * (explosionForce * (1 - offset.magnitude / explosionRadius) / mass);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// A collider counts only if its object's position is within the radius, whereas Unity
        /// counts any collider whose shape touches the sphere.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Engine.scene.SelectMany(g => g.GetComponents<Collider>()).Where(c => (c.transform.position - position).magnitude <= radius).ToArray();
    }

    public static class Application
    {
        public static string dataPath;
        public static int targetFrameRate;
        public static int loadedLevel;
        public static string loadedLevelName;
        public static void LoadLevel(string name) => Engine.pendingLevel = Engine.Level(name);
        public static void LoadLevel(int index) => Engine.pendingLevel = index;
        public static void Quit() => Engine.quit = true;
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// A fixed step from the frame-rate cap instead of Unity's measured frame time: with no cap
        /// and timeScale 1 it is 1/60, with a cap of 30 it is 1/30, and it is 0 while paused.
        /// </summary>
        public static float deltaTime => (Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60) * timeScale;
    }

    // The player sets what is pressed for one frame
    public static class Input
    {
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly HashSet<int> buttons = new HashSet<int>();
        public static float scroll;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttons.Contains(button);
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;
    }

    public static class Screen
    {
        public static int width, height;
        public static bool fullScreen, lockCursor;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        private static int level;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = Math.Clamp(index, 0, 5);
    }

    // What was drawn is recorded for the frame
    public static class GUI
    {
        public static readonly List<string> drawn = new List<string>();
        public static void Label(Rect position, string text) => drawn.Add(text);
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) =>
            drawn.Add(image.name + " at " + position.x + "," + position.y);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Mathf
    {
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    // A real HTTP GET of the URL
    public class WWW
    {
        private readonly Task<string> download;
        public WWW(string url) { download = new HttpClient { Timeout = TimeSpan.FromSeconds(10) }.GetStringAsync(url); }
        internal void Finish() => ((IAsyncResult)download).AsyncWaitHandle.WaitOne();
        public string text => error == null ? download.Result : "";
        public string error
        {
            get
            {
                Finish();
                return download.IsCompletedSuccessfully ? null : download.Exception.GetBaseException().Message;
            }
        }
    }
}
