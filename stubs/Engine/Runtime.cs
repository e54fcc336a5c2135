// Stand-in for the game engine's (UnityEngine) math, time, input, screen, physics, animator and
// logging: plain replacements with only the members the scripts, the start and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>A rotation kept as Euler angles in degrees, applied Z, then X, then Y.</summary>
    public struct Quaternion
    {
        Vector3 euler;
        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { euler = new Vector3(x, y, z) };
        public Vector3 eulerAngles => new Vector3(Mathf.Repeat(euler.x, 360), Mathf.Repeat(euler.y, 360), Mathf.Repeat(euler.z, 360));

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float r = q.euler.z * Mathf.Deg2Rad, p = q.euler.x * Mathf.Deg2Rad, w = q.euler.y * Mathf.Deg2Rad;
            v = new Vector3(v.x * MathF.Cos(r) - v.y * MathF.Sin(r), v.x * MathF.Sin(r) + v.y * MathF.Cos(r), v.z);
            v = new Vector3(v.x, v.y * MathF.Cos(p) - v.z * MathF.Sin(p), v.y * MathF.Sin(p) + v.z * MathF.Cos(p));
            return new Vector3(v.x * MathF.Cos(w) + v.z * MathF.Sin(w), v.y, -v.x * MathF.Sin(w) + v.z * MathF.Cos(w));
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180f / MathF.PI, Deg2Rad = MathF.PI / 180f;
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;

        /// <summary>Eases current toward target along the shorter way round, as a critically damped spring.</summary>
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
        {
            // Unlike Unity's SmoothDampAngle, this version has no maxSpeed limit and no step that
            // keeps the result from overshooting the target.
            float delta = Repeat(target - current, 360f);
            target = current + (delta > 180f ? delta - 360f : delta);
            float omega = 2f / MathF.Max(0.0001f, smoothTime), x = omega * Time.deltaTime;
            float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target, temp = (currentVelocity + omega * change) * Time.deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * decay;
            return target + (change + temp) * decay;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties, whereas Unity's JsonUtility writes only
        /// serializable fields, so the output can differ for types that have properties.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    public enum KeyCode { A, D, S, W, Space, Escape, LeftShift, LeftCommand }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>
        /// An unknown axis name gives 0 here, whereas Unity throws for an axis not set up in its
        /// input settings; also, only W, A, S and D count, not the arrow keys or controllers.
        /// </summary>
        public static float GetAxisRaw(string axis) => axis == "Horizontal" ? Axis(KeyCode.D, KeyCode.A) : axis == "Vertical" ? Axis(KeyCode.W, KeyCode.S) : 0f;
        static float Axis(KeyCode plus, KeyCode minus) => (GetKey(plus) ? 1f : 0f) - (GetKey(minus) ? 1f : 0f);

        /// <summary>Stand-in only: the key goes down for the next frame and up after it.</summary>
        public static void Press(KeyCode key) { Hold(key); pressed.Add(key); }
        /// <summary>Stand-in only: the key goes down and stays held until Release.</summary>
        public static void Hold(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void Release(KeyCode key) => held.Remove(key);

        internal static void EndFrame()
        {
            down.Clear();
            held.ExceptWith(pressed);
            pressed.Clear();
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => width + "x" + height;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list of three sizes, whereas Unity reports the sizes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { (800, 600), (1280, 720), (1920, 1080) }.Select(r => new Resolution { width = r.Item1, height = r.Item2 }).ToArray();
        public static Resolution currentResolution { get; internal set; } = resolutions[1];
        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The change takes effect at once here, whereas Unity applies a resolution change when
            // the current frame ends.
            currentResolution = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int level;
        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class Animator : Behaviour
    {
        [NonSerialized] public Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>
        /// Any name is stored, whereas Unity sets only the parameters that the animator controller
        /// defines and warns about any others.
        /// </summary>
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0f;

        /// <summary>Moves the parameter toward value, covering deltaTime / dampTime of the way each call.</summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(name);
            parameters[name] = dampTime <= 0f ? value : current + (value - current) * MathF.Min(1f, deltaTime / dampTime);
        }
    }

    public class Collider : Component { }

    /// <summary>A box around its object's position: solid ground for raycasts and controllers, or a trigger.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
        public bool isTrigger;
        internal Vector3 Min => transform.position + center - size / 2f;
        internal Vector3 Max => transform.position + center + size / 2f;

        internal bool Contains(Vector3 p) => p.x >= Min.x && p.x <= Max.x && p.y >= Min.y && p.y <= Max.y && p.z >= Min.z && p.z <= Max.z;
        internal bool Under(Vector3 p) => p.x >= Min.x && p.x <= Max.x && p.z >= Min.z && p.z <= Max.z;
    }

    /// <summary>Moves its object, whose position is its feet, and stops it on top of a solid box below.</summary>
    public class CharacterController : Collider
    {
        /// <summary>Whether the last Move was stopped by the ground below.</summary>
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            // Only downward motion is ever stopped, and only on top of a box; Unity's controller
            // also collides sideways and upward.
            Vector3 from = transform.position, to = from + motion;
            isGrounded = false;
            foreach (BoxCollider box in Physics.Solids())
                if (motion.y < 0 && box.Under(to) && from.y >= box.Max.y - 1e-4f && to.y < box.Max.y) { to.y = box.Max.y; isGrounded = true; }
            transform.position = to;
        }
    }

    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        internal static IEnumerable<BoxCollider> Solids() => Engine.Live<BoxCollider>().Where(b => !b.isTrigger);

        /// <summary>The nearest solid box that the ray meets within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            foreach (BoxCollider box in Solids())
            {
                float[] lo = { box.Min.x, box.Min.y, box.Min.z }, hi = { box.Max.x, box.Max.y, box.Max.z };
                float near = 0f, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (MathF.Abs(d[i]) < 1e-6f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i]) near = float.MaxValue;
                        continue;
                    }
                    float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
                    near = MathF.Max(near, MathF.Min(a, b));
                    far = MathF.Min(far, MathF.Max(a, b));
                }
                // A ray that starts inside a box hits it at distance 0 here, whereas Unity's
                // raycast does not report a collider that contains the ray's origin.
                if (near <= far && near < hitInfo.distance) hitInfo = new RaycastHit { distance = near, collider = box };
            }
            return hitInfo.collider != null;
        }
    }
}
