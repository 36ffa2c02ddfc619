// Stand-in for the Unity engine and Standard Assets' FirstPersonController; Engine runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	public static class Engine
	{
		public static List<GameObject> Objects = new();
		public static RectangleF Floor;
		internal static IEnumerable<T> All<T>() => Objects.SelectMany(g => g.c).OfType<T>();

		public static void Frame(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			foreach (var b in All<Behaviour>().Where(b => b.enabled).ToList())
			{
				if (!b.started) Object.Send(b, "Start");
				b.started = true;
				Object.Send(b, "Update");
			}
			foreach (var a in All<AI.NavMeshAgent>()) a.Move(dt);
			foreach (var m in All<MonoBehaviour>()) m.routines.RemoveAll(r => !r.MoveNext());
			var cs = All<Collider>().Where(c => c.enabled).ToList();
			foreach (var a in cs)
				foreach (var b in cs)
					if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger)
						&& Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
					{
						if (a.touching.Add(b)) a.gameObject.c.ForEach(s => Object.Send(s, "OnTriggerEnter", b));
					}
					else a.touching.Remove(b);
		}
	}

	public class Object
	{
		internal static void Send(object target, string message, params object[] args) =>
			target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);

		public static void Destroy(GameObject obj)
		{
			// Removes the object at once, unlike Unity, which destroys it at the end of the frame.
			Engine.Objects.Remove(obj);
			obj.c.ForEach(x => Send(x, "OnDestroy"));
		}
	}

	public class GameObject : Object
	{
		public string tag;
		public int layer;
		public Transform transform;
		internal List<Component> c = new();

		public GameObject()
		{
			transform = new Transform { gameObject = this };
			Engine.Objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			c.Add(component);
			Send(component, "Awake");
			return component;
		}

		public T GetComponent<T>() => c.OfType<T>().FirstOrDefault();
		public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects.Find(g => g.tag == tag);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() =>
			gameObject.c.OfType<T>().Concat(transform.children.SelectMany(t => t.GetComponentsInChildren<T>())).ToArray();
	}

	public class Transform : Component
	{
		internal List<Transform> children = new();
		public Vector3 position;
		public Quaternion rotation = N.Quaternion.Identity;
		public Vector3 forward => rotation * Vector3.forward;
		public void SetParent(Transform parent) => parent.children.Add(this);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<IEnumerator> routines = new();

		/// <summary>
		/// Like Unity, it runs to the first yield at once, but this stub ignores what is yielded:
		/// each later step resumes on the next Engine.Frame after Update, so any wait lasts one
		/// frame.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) { if (routine.MoveNext()) routines.Add(routine); }
	}

	public class Collider : Behaviour
	{
		public float radius;
		public bool isTrigger;
		internal HashSet<Collider> touching = new();
	}

	public class CharacterController : Collider { }

	public class Animator : Behaviour
	{
		Dictionary<string, float> parameters = new();
		public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
		/// <summary>
		/// Unlike Unity, which keeps bool and float parameters apart, a SetBool value reads back
		/// here as 1 or 0, and a name that was never set throws KeyNotFoundException.
		/// </summary>
		public float GetFloat(string name) => parameters[name];
		public void SetFloat(string name, float value) => parameters[name] = value;
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public static class Time { public static float deltaTime, time; }

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
	}

	public static class Random { public static int Range(int min, int max) => System.Random.Shared.Next(min, max); }

	public class WaitForEndOfFrame { }

	public enum QueryTriggerInteraction { Collide }

	public struct RaycastHit { public Transform transform; }

	public struct LayerMask
	{
		/// <summary>
		/// A fixed table, unlike Unity's project layers. Any other name gives -1, and GetMask then
		/// shifts by -1, setting bit 31 where Unity skips the name.
		/// </summary>
		public static int NameToLayer(string name) => name == "Player" ? 8 : name == "Default" ? 0 : -1;
		public static int GetMask(params string[] names) => names.Aggregate(0, (mask, name) => mask | 1 << NameToLayer(name));
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query)
		{
			hit = default;
			var d = direction.normalized;
			foreach (var c in Engine.All<Collider>())
			{
				var o = c.transform.position - origin;
				float along = N.Vector3.Dot(o, d), enter = along - MathF.Sqrt(c.radius * c.radius - N.Vector3.Dot(o, o) + along * along);
				if (c.enabled && (layerMask >> c.gameObject.layer & 1) == 1 && enter >= 0 && enter <= maxDistance)
				{
					maxDistance = enter;
					hit.transform = c.transform;
				}
			}
			return hit.transform != null;
		}
	}

	public struct Vector3(float x, float y, float z)
	{
		public float x = x, y = y, z = z;
		public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
		public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
		public static Vector3 up => new(0, 1, 0);
		public static Vector3 forward => new(0, 0, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => N.Vector3.Add(a, b);
		public static Vector3 operator -(Vector3 a, Vector3 b) => N.Vector3.Subtract(a, b);
		public static Vector3 operator *(Vector3 a, float f) => N.Vector3.Multiply(a, f);
		public Vector3 normalized => N.Vector3.Normalize(this);
		public float magnitude => ((N.Vector3)this).Length();
		public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a, b);
		public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";

		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			float la = a.magnitude, lb = b.magnitude, angle = MathF.Acos(Math.Clamp(N.Vector3.Dot(a, b) / la / lb, -1, 1)), sin = MathF.Sin(angle);
			if (!(sin > 1e-5f)) return N.Vector3.Lerp(a, b, t);
			return (a * (MathF.Sin((1 - t) * angle) / la) + b * (MathF.Sin(t * angle) / lb)) * ((la + (lb - la) * t) / sin);
		}
	}

	public struct Quaternion
	{
		N.Quaternion q;
		public static implicit operator Quaternion(N.Quaternion q) => new() { q = q };
		public static Quaternion LookRotation(Vector3 forward) => N.Quaternion.CreateFromYawPitchRoll(MathF.Atan2(forward.x, forward.z), 0, 0);
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => N.Quaternion.Slerp(a.q, b.q, t);
		public static Vector3 operator *(Quaternion rotation, Vector3 v) => N.Vector3.Transform(v, rotation.q);
	}
}

namespace UnityEngine.AI
{
	public class NavMeshPath { }

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, stoppingDistance;
		public Vector3 velocity;
		Vector3? target;
		bool stopped;

		public Vector3 destination { get => target ?? transform.position; set => target = value; }
		public float remainingDistance => Ahead().magnitude;
		/// <summary>
		/// Only checks that x and z fall inside Engine.Floor and leaves path empty, unlike Unity,
		/// which searches the nav mesh.
		/// </summary>
		public bool CalculatePath(Vector3 point, NavMeshPath path) => Engine.Floor.Contains(point.x, point.z);
		public void Stop() => stopped = true;
		public void Resume() => stopped = false;

		Vector3 Ahead()
		{
			var ahead = destination - transform.position;
			ahead.y = 0;
			return ahead;
		}

		/// <summary>
		/// Moves straight at full speed and turns instantly; unlike Unity, it has no acceleration
		/// and ignores stoppingDistance.
		/// </summary>
		internal void Move(float dt)
		{
			var ahead = Ahead();
			float left = ahead.magnitude, step = Math.Min(speed * dt, left);
			velocity = stopped || left == 0 ? default : ahead * (step / left / dt);
			if (velocity.magnitude == 0) return;
			var p = transform.position;
			transform.rotation = Quaternion.LookRotation(velocity);
			transform.position = step < left ? p + velocity * dt : new Vector3(destination.x, p.y, destination.z);
		}
	}
}

namespace UnityEngine.EventSystems { class EventSystem { } }

namespace UnityEngine.UI { class Text { } }

namespace UnityStandardAssets.Characters.FirstPerson
{
	public class FirstPersonController : UnityEngine.MonoBehaviour { }
}
