// Stand-in for the Unity 3 engine (UnityEngine): objects, game objects, components and
// Instantiate/Destroy, with only the members the game's scripts call. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string own_name = "";
		[NonSerialized] internal bool destroyed;

		public virtual string name { get { return own_name; } set { own_name = value; } }

		internal static bool alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (!alive(a) || !alive(b)) return !alive(a) && !alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : (o == null && !alive(this)); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static Object Instantiate(Object original)
		{
			return clone(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// The rotation argument is ignored, and the copy keeps the source's eulerAngles; Unity
			// applies the given rotation to the copy.
			return clone(original, position);
		}

		/// <summary>Marks the object gone at the end of the frame (a game object with its children).</summary>
		public static void Destroy(Object obj)
		{
			if (alive(obj)) Engine.to_destroy.Add(obj);
		}

		/// <summary>
		/// Copies a game object (or a component's game object) with its children and components, their
		/// field values, and points references that lead inside the copied hierarchy at the copies.
		/// </summary>
		static Object clone(Object original, Vector3? position)
		{
			GameObject source = original is Component c ? c.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = copy_structure(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform)) copy_fields(from, (Component)pair.Value, map);
			copy.transform.position = position ?? source.transform.position;
			// Awake runs at once on every copied behaviour, inactive copies included; Unity holds
			// Awake back on an inactive object until it is activated.
			foreach (var o in map.Values)
				if (o is MonoBehaviour m) Engine.awake(m);
			return map[original];
		}

		static GameObject copy_structure(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.parent_raw = parent;
			if (parent != null) parent.children.Add(copy.transform);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.eulerAngles = source.transform.eulerAngles;
			foreach (var comp in source.components)
				if (!(comp is Transform)) map[comp] = copy.attach(comp.GetType(), false);
			foreach (var child in source.transform.children)
				copy_structure(child.gameObject, copy.transform, map);
			return copy;
		}

		static void copy_fields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool engine_type = t.Assembly == typeof(Object).Assembly;
					// A private field of a game script is never copied, even with SerializeField,
					// which Unity does copy.
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || engine_type)) continue;
					f.SetValue(to, copy_value(f.GetValue(from), map));
				}
			}
		}

		static object copy_value(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (value is Material m) return new Material(m);
			if (value is Array a && a.Rank == 1)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(copy_value(a.GetValue(i), map), i);
				return copy;
			}
			// A List or Dictionary comes back as the same object, so the original and the copy
			// share it; Unity gives each copy its own serialized lists.
			return value;
		}
	}

	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool prefab;
		public string tag = "Untagged";
		public bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			attach(typeof(Transform), false);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public void SetActiveRecursively(bool state)
		{
			// Only the flags change; Unity also sends OnEnable or OnDisable to the behaviours
			// whose state changes.
			active = state;
			foreach (var child in transform.children) child.gameObject.SetActiveRecursively(state);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component AddComponent(Type type) { return attach(type, true); }

		internal Component attach(Type type, bool wake)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			// Awake waits for the next frame here; Unity's AddComponent runs Awake before
			// returning when the game object is active.
			if (wake && c is MonoBehaviour m) Engine.pending_awake.Add(m);
			return c;
		}

		/// <summary>Calls the named method on each component that has it.</summary>
		public void SendMessage(string methodName)
		{
			// Nothing is reported when no component has the method; Unity's SendMessage by default
			// logs an error when no receiver is found.
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour m) Engine.call(m, methodName);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Animation animation { get { return owner.animation; } }
		public AudioSource audio { get { return owner.audio; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public ParticleEmitter particleEmitter { get { return owner.particleEmitter; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
	}

	/// <summary>
	/// Position is world space: a child's position is its parent's position plus its localPosition
	/// (no rotation or scale is applied to children).
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parent_raw;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		public Vector3 position
		{
			get { return parent_raw != null ? parent_raw.position + localPosition : localPosition; }
			set { localPosition = parent_raw != null ? value - parent_raw.position : value; }
		}

		public Transform parent
		{
			get { return parent_raw; }
			set
			{
				Vector3 world = position;
				if (parent_raw != null) parent_raw.children.Remove(this);
				parent_raw = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		/// <summary>Runs the routine at once up to its first yield, then on later frames.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.start_coroutine(this, routine);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal double wake_time;
		internal int resume_frame;
		internal Coroutine wait_for;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
