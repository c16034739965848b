// Stand-in for the Unity 3 engine (UnityEngine): the frame loop, time, input, the camera and
// raycasts, as shared/DESIGN.md describes them. Engine is the stand-in's own host interface.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs frames: Awake on creation, Start on the first frame an object is active, then FixedUpdate,
	/// Update, coroutines, mouse messages and destroys; game time advances by Time.deltaTime.
	/// </summary>
	public static class Engine
	{
		public static List<GameObject> objects = new List<GameObject>();
		public static List<string> errors = new List<string>();
		internal static List<MonoBehaviour> pending_awake = new List<MonoBehaviour>();
		internal static List<Object> to_destroy = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static double now;
		internal static int frame_count;
		static GameObject mouse_over;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Empties the scene and sets time back to 0.</summary>
		public static void reset()
		{
			objects.Clear();
			errors.Clear();
			pending_awake.Clear();
			to_destroy.Clear();
			coroutines.Clear();
			now = 0;
			frame_count = 0;
			mouse_over = null;
			Input.clear();
			Application.quit_requested = false;
		}

		/// <summary>Takes a template out of the scene: it gets no Start or Update and no raycast hit.</summary>
		public static void make_prefab(GameObject go)
		{
			go.prefab = true;
			objects.Remove(go);
			pending_awake.RemoveAll(m => m.gameObject == go);
			foreach (Transform child in go.transform) make_prefab(child.gameObject);
		}

		public static GameObject find(string name)
		{
			foreach (var go in objects)
				if (go.active && !go.destroyed && go.name == name) return go;
			return null;
		}

		public static void run(int frames)
		{
			for (int i = 0; i < frames; i++) frame();
		}

		public static void run_seconds(float seconds)
		{
			run((int)Math.Ceiling(seconds / Time.deltaTime));
		}

		public static void frame()
		{
			foreach (var m in pending_awake.ToArray()) awake(m);
			pending_awake.Clear();
			foreach (var m in behaviours())
			{
				if (m.started) continue;
				m.started = true;
				call(m, "Start");
			}
			// FixedUpdate runs exactly once per frame in this stub, in step with Update; Unity
			// runs it on its own fixed timestep, so a frame there can have none or several calls.
			foreach (var m in behaviours()) if (m.started && m.gameObject.active) call(m, "FixedUpdate");
			foreach (var m in behaviours()) if (m.started && m.gameObject.active) call(m, "Update");
			foreach (var co in coroutines.ToArray()) resume(co);
			coroutines.RemoveAll(co => co.done);
			mouse_messages();
			destroy_pending();
			Input.end_frame();
			frame_count++;
			now += Time.deltaTime;
		}

		static List<MonoBehaviour> behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in objects.ToArray())
			{
				if (!go.active || go.destroyed) continue;
				foreach (var c in go.components.ToArray())
					if (c is MonoBehaviour m && m.enabled && !m.destroyed) list.Add(m);
			}
			return list;
		}

		internal static void awake(MonoBehaviour m)
		{
			if (m.awoken) return;
			m.awoken = true;
			call(m, "Awake");
		}

		/// <summary>Calls a method by name (any visibility); a returned IEnumerator runs as a coroutine.</summary>
		internal static void call(MonoBehaviour m, string method)
		{
			MethodInfo info;
			if (!methods.TryGetValue((m.GetType(), method), out info))
			{
				for (Type t = m.GetType(); t != null && info == null; t = t.BaseType)
					info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[(m.GetType(), method)] = info;
			}
			if (info == null) return;
			try
			{
				object result = info.Invoke(m, null);
				if (result is IEnumerator routine) start_coroutine(m, routine);
			}
			catch (TargetInvocationException e)
			{
				report(e.InnerException);
			}
		}

		static void report(Exception e)
		{
			errors.Add(e.ToString());
			Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static Coroutine start_coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			step(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void step(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				report(e);
				more = false;
			}
			if (!more)
			{
				co.done = true;
				return;
			}
			object yielded = co.routine.Current;
			co.resume_frame = frame_count + 1;
			co.wait_for = yielded as Coroutine;
			co.wake_time = yielded is WaitForSeconds w ? now + w.seconds - 1e-6 : 0;
		}

		static void resume(Coroutine co)
		{
			if (co.done) return;
			if (!co.owner || !co.owner.gameObject.active)
			{
				co.done = true;
				return;
			}
			if (frame_count < co.resume_frame || now < co.wake_time) return;
			if (co.wait_for != null && !co.wait_for.done) return;
			step(co);
		}

		static void mouse_messages()
		{
			RaycastHit hit;
			GameObject over = Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100) ? hit.transform.gameObject : null;
			if (over != mouse_over)
			{
				if (mouse_over) mouse_over.SendMessage("OnMouseExit");
				if (over) over.SendMessage("OnMouseEnter");
				mouse_over = over;
			}
			// OnMouseUp goes to whatever is under the cursor at release; Unity sends it to the
			// collider the button was pressed on, wherever it is released.
			if (over && Input.GetMouseButtonUp(0)) over.SendMessage("OnMouseUp");
		}

		static void destroy_pending()
		{
			foreach (var o in to_destroy.ToArray())
			{
				if (o is GameObject go) destroy_object(go);
				else if (o is Component c && !(c is Transform))
				{
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
			to_destroy.Clear();
		}

		static void destroy_object(GameObject go)
		{
			if (go.destroyed) return;
			go.destroyed = true;
			foreach (var c in go.components) c.destroyed = true;
			foreach (var child in go.transform.children.ToArray()) destroy_object(child.gameObject);
			var parent = go.transform.parent_raw;
			if (parent != null && !parent.destroyed) parent.children.Remove(go.transform);
			objects.Remove(go);
		}
	}

	public static class Time
	{
		/// <summary>
		/// A writable field that stays at 0.02 unless the host changes it; Unity's Time.deltaTime
		/// is read-only and measures each frame.
		/// </summary>
		public static float deltaTime = 0.02f;
		public static float time { get { return (float)Engine.now; } }
	}

	/// <summary>The host sets the mouse position (world x, y) and presses and releases buttons.</summary>
	public static class Input
	{
		/// <summary>
		/// A plain field here; Unity's Input.mousePosition is read-only and given in screen pixels.
		/// </summary>
		public static Vector3 mousePosition;
		static HashSet<int> mouse_down = new HashSet<int>();
		static HashSet<int> mouse_up = new HashSet<int>();
		static HashSet<string> buttons_down = new HashSet<string>();

		public static bool GetMouseButtonDown(int button) { return mouse_down.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return mouse_up.Contains(button); }
		public static bool GetButtonDown(string buttonName) { return buttons_down.Contains(buttonName); }

		public static void set_mouse(float x, float y) { mousePosition = new Vector3(x, y, 0); }
		public static void press_mouse(int button) { mouse_down.Add(button); }
		public static void release_mouse(int button) { mouse_up.Add(button); }
		public static void press_button(string buttonName) { buttons_down.Add(buttonName); }

		internal static void end_frame()
		{
			mouse_down.Clear();
			mouse_up.Clear();
			buttons_down.Clear();
		}

		internal static void clear()
		{
			end_frame();
			mousePosition = Vector3.zero;
		}
	}

	/// <summary>An orthographic camera looking along +z: a screen point is a world x, y.</summary>
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				// Takes the first active object with a Camera and checks no tag or enabled flag;
				// Unity's Camera.main is the first enabled camera tagged MainCamera.
				foreach (var go in Engine.objects)
				{
					var cam = go.active && !go.destroyed ? go.GetComponent<Camera>() : null;
					if (cam) return cam;
				}
				return null;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1));
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Transform transform;
		public float distance;
	}

	public class Collider : Component
	{
	}

	/// <summary>A box around the object's position, a unit box unless sized.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		/// <summary>Hits the nearest active object with a collider under a ray along +z.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (var go in Engine.objects)
			{
				if (!go.active || go.destroyed) continue;
				var col = go.GetComponent<Collider>();
				if (!col) continue;
				// Only the x and y extents are tested, using the first Collider's own size with no
				// localScale or rotation; Unity tests the collider's real shape in world space.
				Vector3 size = col is BoxCollider box ? box.size : Vector3.one;
				Vector3 p = go.transform.position;
				float d = p.z - ray.origin.z;
				if (Math.Abs(ray.origin.x - p.x) > size.x / 2 || Math.Abs(ray.origin.y - p.y) > size.y / 2) continue;
				if (d < 0 || d > distance || (found && d >= hitInfo.distance)) continue;
				hitInfo.transform = go.transform;
				hitInfo.distance = d;
				found = true;
			}
			return found;
		}
	}
}
