// A stand-in for the Unity engine, not Unity: only the members that the scripts in src/ call, and
// the engine's own part that they rely on (prefabs, the frame loop, messages, input, a simple
// physics step with sphere triggers). No renderer, no world gravity, no torque.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		internal N.Vector3 n => new N.Vector3(x, y, z);
		internal static Vector3 Of(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => n.Length();
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public void Normalize() { this = normalized; }
		public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a.n, b.n);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Of(N.Vector3.Lerp(a.n, b.n, Math.Clamp(t, 0, 1)));
		public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a.n, b.n);
		public static Vector3 Cross(Vector3 a, Vector3 b) => Of(N.Vector3.Cross(a.n, b.n));
		public static Vector3 operator +(Vector3 a, Vector3 b) => Of(a.n + b.n);
		public static Vector3 operator -(Vector3 a, Vector3 b) => Of(a.n - b.n);
		public static Vector3 operator *(Vector3 a, float d) => Of(a.n * d);
		public static Vector3 operator /(Vector3 a, float d) => Of(a.n / d);
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
	}

	public struct Quaternion {
		N.Quaternion q;
		Quaternion(N.Quaternion q) { this.q = q; }
		public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
		// Turns +z to forward and +y as near to up as it can; a zero forward gives identity.
		public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
			if (forward.magnitude == 0) return identity;
			N.Vector3 f = N.Vector3.Normalize(forward.n), r = N.Vector3.Normalize(N.Vector3.Cross(up.n, f)), u = N.Vector3.Cross(f, r);
			return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
		}
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0, 1)));
		// Degrees, applied about z, then x, then y.
		internal static Quaternion Euler(float x, float y, float z) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180));
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
		public static Vector3 operator *(Quaternion a, Vector3 v) => Vector3.Of(N.Vector3.Transform(v.n, a.q));
	}

	public struct Color {
		public float r, g, b, a;
		public static Color gray => new Color { r = .5f, g = .5f, b = .5f, a = 1 };
	}

	public class Material {
		public Color color;
	}

	public static class Mathf {
		public const float Infinity = float.PositiveInfinity;
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
	}

	public static class Random {
		static readonly System.Random random = new System.Random();
		/// <summary>
		/// NextSingle returns a value in [0, 1), while Unity's Random.value can also return 1.
		/// </summary>
		public static float value => random.NextSingle();
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { Space }

	// Stands in for the mouse and keyboard: the host sets the axes, and this frame's presses.
	public static class Input {
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
		/// <summary>
		/// Unity smooths GetAxis but not GetAxisRaw. This stub smooths neither, so both return the
		/// value the host set, or 0 for an axis that is not set.
		/// </summary>
		public static float GetAxisRaw(string axisName) => GetAxis(axisName);
		public static bool GetMouseButtonDown(int button) => mouseButtonsDown.Contains(button);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	}

	public class Object {
		// A copy in the scene, with the same name and tag, each component copied with its fields.
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			GameObject from = original.owner, copy = new GameObject(from.name) { tag = from.tag };
			copy.components.Clear();
			foreach (Component c in from.components) {
				Component clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.scene.Add(copy);
			return (T)(original is Component part ? copy.components[from.components.IndexOf(part)] : (Object)copy);
		}
		// Removed at the end of the frame.
		public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);
		// False for null and for a removed object.
		public static implicit operator bool(Object o) => o != null && !o.owner.removed;
		// The GameObject that this is, or that this component is on.
		internal GameObject owner => this as GameObject ?? ((Component)this).gameObject;
	}

	public class GameObject : Object {
		public string name, tag = "Untagged";
		internal readonly List<Component> components = new List<Component>();
		internal bool removed;
		// A prefab, outside the scene until it is instantiated.
		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
		}
		public Transform transform => GetComponent<Transform>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		public void SendMessage(string methodName, object value = null) {
			// When no script has the method, this stub does nothing, while Unity's default
			// SendMessage logs an error for a message with no receiver.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, methodName, value);
		}
		public bool CompareTag(string tag) => this.tag == tag;
		public static GameObject Find(string name) => Engine.scene.Find(g => g.name == name);
		public static GameObject FindWithTag(string tag) => Engine.scene.Find(g => g.tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.FindAll(g => g.tag == tag).ToArray();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => gameObject.rigidbody;
		public GUIText guiText => gameObject.GetComponent<GUIText>();
		public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
		public Vector3 TransformPoint(float x, float y, float z) => position + rotation * new Vector3(x, y, z);
		public void LookAt(Transform target) => LookAt(target, Vector3.up);
		public void LookAt(Transform target, Vector3 worldUp) => rotation = Quaternion.LookRotation(target.position - position, worldUp);
		public void Rotate(float xAngle, float yAngle, float zAngle) => rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1;
		internal Vector3 force;
		public Vector3 position => transform.position;
		/// <summary>
		/// The position is ignored, so no torque results, unlike Unity, which also turns an
		/// off-centre force into torque.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) => this.force += force;
	}

	// A sphere trigger about the object's position.
	public class Collider : Component {
		public float radius = 0.5f;
	}

	public class GUIText : Component {
		public string text;
		public Material material = new Material();
	}

	public class MonoBehaviour : Component {
		internal bool started;
	}

	// The engine's own part: the scene and its frames.
	public static class Engine {
		public static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<GameObject> destroyed = new List<GameObject>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			List<MonoBehaviour> scripts = scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			// No Awake or OnEnable is ever called here, unlike Unity, which calls Awake when an
			// object is instantiated.
			foreach (MonoBehaviour s in scripts.Where(s => !s.started)) {
				s.started = true;
				Call(s, "Start");
			}
			foreach (MonoBehaviour s in scripts) Call(s, "Update");
			foreach (Rigidbody b in scene.Select(g => g.rigidbody).Where(b => b != null)) {
				b.velocity += b.force / b.mass * deltaTime;
				b.transform.position += b.velocity * deltaTime;
				b.force = Vector3.zero;
			}
			List<Collider> colliders = scene.Select(g => g.GetComponent<Collider>()).Where(c => c != null).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					// Here any two overlapping colliders fire OnTriggerEnter, while Unity needs a
					// Rigidbody on one of them and one marked as a trigger.
					if (Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius && now.Add((a, b)) && !touching.Contains((a, b))) {
						a.SendMessage("OnTriggerEnter", b);
						b.SendMessage("OnTriggerEnter", a);
					}
				}
			}
			touching = now;
			foreach (GameObject g in destroyed) {
				g.removed = true;
				scene.Remove(g);
			}
			destroyed.Clear();
			Input.mouseButtonsDown.Clear();
			Input.keysDown.Clear();
		}

		// Empties the scene and the input.
		public static void Clear() {
			scene.Clear();
			destroyed.Clear();
			touching.Clear();
			Input.axes.Clear();
			Input.mouseButtonsDown.Clear();
			Input.keysDown.Clear();
		}

		// Calls a script's method by name, public or not; what it throws is logged and the frame goes on.
		internal static void Call(MonoBehaviour script, string name, object value = null) {
			MethodInfo m = script.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			try {
				m?.Invoke(script, m.GetParameters().Length == 0 ? null : new[] { value });
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine(e.InnerException);
			}
		}
	}
}
