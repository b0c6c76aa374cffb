// A plain stand-in for the Unity engine: only the members that src/ calls, and a player loop that the
// start calls once a frame (Start, physics, Update, coroutines and invokes, at a fixed 0.02 s step).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 forward => new(0, 0, 1);
        public static Vector3 back => new(0, 0, -1);
        public static Vector3 left => new(-1, 0, 0);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 down => new(0, -1, 0);
        public float magnitude => System.MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color black => new(0, 0, 0, 1);
        public static Color white => new(1, 1, 1, 1);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        public static float Abs(float f) => System.Math.Abs(f);
        public static float Min(float a, float b) => System.Math.Min(a, b);
        public static int RoundToInt(float f) => (int)System.Math.Round(f);
    }

    public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow, Space, LeftShift }

    public enum ForceMode { Impulse }

    public static class Input
    {
        internal static HashSet<KeyCode> pressed = new();
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        // The start presses a key for the coming frame.
        public static void Press(KeyCode key) => pressed.Add(key);
    }

    public class SerializeField : System.Attribute { }

    public record WaitForSeconds(float seconds);

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            // Unity's Instantiate without a parent argument gives the clone no parent and also
            // copies child objects. Here the memberwise-copied Transform keeps the original's
            // parent, and no children are copied.
            var copy = new GameObject(original.name + "(Clone)");
            copy.components.Clear();
            foreach (var c in original.components) {
                copy.Add(c.Clone());
            }
            return copy;
        }

        public static void Destroy(GameObject obj)
        {
            if (obj != null) {
                // Unity destroys at the end of the frame, and a destroyed object then compares
                // equal to null. Here activeInHierarchy turns false at once, but the object never
                // compares equal to null.
                obj.destroyed = true;
            }
        }

        public static T[] FindObjectsOfType<T>() => PlayerLoop.All<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new();
        internal bool destroyed, prefab;

        // A prefab takes no part in the loop; Instantiate puts copies of it in the scene.
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            this.prefab = prefab;
            AddComponent<Transform>();
            if (!prefab) {
                PlayerLoop.objects.Add(this);
            }
        }

        public Transform transform => GetComponent<Transform>();
        public bool activeInHierarchy => !destroyed && !prefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new() => Add(new T());

        internal T Add<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale = new(1, 1, 1);

        /// <summary>
        /// Unity's position also applies the parent's rotation and scale. Here only the parent's
        /// position is added, and localScale is never used.
        /// </summary>
        public Vector3 position
        {
            get => (parent?.position ?? default) + localPosition;
            set => localPosition = value - (parent?.position ?? default);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Unity calls a script's Start, Update and OnTriggerStay by name, private or not.
        internal void Call(string method, params object[] args) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Step(this, routine);
        public void StopAllCoroutines() => PlayerLoop.routines.RemoveAll(r => r.owner == this);
        public void InvokeRepeating(string method, float time, float repeatRate) => StartCoroutine(Repeat(method, time, repeatRate));

        IEnumerator Repeat(string method, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true) {
                Call(method);
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }

    public class Material
    {
        Dictionary<string, Color> colors = new();
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.GetValueOrDefault(name);
        internal Material Clone() => new() { colors = new(colors) };
    }

    public class Renderer : Component
    {
        public Material material = new();
        public bool enabled = true;

        internal override Component Clone()
        {
            var copy = (Renderer)base.Clone();
            copy.material = material.Clone();
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Component
    {
        public Color backgroundColor;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        // The mass is 1, so an impulse adds the force to the velocity.
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    // A box of the given size around its object.
    public class Collider : Component
    {
        public Vector3 size = new(1, 1, 1);

        internal bool Overlaps(Collider other)
        {
            var d = transform.position - other.transform.position;
            var s = size + other.size;
            return Mathf.Abs(d.x) * 2 <= s.x && Mathf.Abs(d.y) * 2 <= s.y && Mathf.Abs(d.z) * 2 <= s.z;
        }
    }

    public class ParticleSystem : Component { }

    public static class PlayerLoop
    {
        public const float deltaTime = 0.02f;
        public static float time;
        internal static List<GameObject> objects = new();
        internal static List<(MonoBehaviour owner, IEnumerator routine, float due)> routines = new();

        // Empties the scene for a new one.
        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            Input.pressed.Clear();
            time = 0;
        }

        internal static List<T> All<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        // Runs a coroutine up to its next yield.
        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) {
                routines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }

        public static void Frame()
        {
            objects.RemoveAll(o => !o.activeInHierarchy);
            var scripts = All<MonoBehaviour>();
            foreach (var s in scripts.Where(s => !s.started)) {
                s.started = true;
                s.Call("Start");
            }
            foreach (var rb in All<Rigidbody>()) {
                rb.velocity.y -= 9.81f * deltaTime;
                rb.transform.position += rb.velocity * deltaTime;
                var own = rb.GetComponent<Collider>();
                foreach (var other in All<Collider>()) {
                    // Unity stops objects at non-trigger colliders and calls OnTriggerStay only
                    // when a trigger is involved. Here nothing stops the ball, and every overlap
                    // of boxes, touching included, calls OnTriggerStay on all scripts of the ball.
                    if (other != own && other.gameObject.activeInHierarchy && own.Overlaps(other)) {
                        rb.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(s => s.Call("OnTriggerStay", other));
                    }
                }
            }
            foreach (var s in scripts.Where(s => s.gameObject.activeInHierarchy)) {
                s.Call("Update");
            }
            foreach (var r in routines.ToArray().Where(r => r.due <= time)) {
                routines.Remove(r);
                Step(r.owner, r.routine);
            }
            Input.pressed.Clear();
            time += deltaTime;
        }
    }
}
