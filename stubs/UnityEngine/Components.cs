// Stand-in for the Unity 3 engine (UnityEngine): renderers, materials, text, animation, audio,
// particles and rigidbodies, each holding only the state the game's scripts read and write.
// Nothing is drawn or heard and no physics is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			floats = new Dictionary<string, float>(source.floats);
		}

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public enum PlayMode { StopSameLayer, StopAll }

	/// <summary>A clip plays for its length (default_length unless the host set one), then stops.</summary>
	public class Animation : Behaviour
	{
		public static float default_length = 0.5f;
		public Dictionary<string, float> clip_lengths = new Dictionary<string, float>();
		[NonSerialized] string playing;
		[NonSerialized] double end_time = -1;

		public bool isPlaying { get { return Engine.now < end_time; } }
		public bool IsPlaying(string name) { return isPlaying && playing == name; }

		public bool Play() { return Play(""); }
		public bool Play(string animation, PlayMode mode) { return Play(animation); }

		public bool Play(string animation)
		{
			float length;
			if (!clip_lengths.TryGetValue(animation, out length)) length = default_length;
			playing = animation;
			end_time = Engine.now + length;
			return true;
		}

		public void Stop() { end_time = -1; }
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		[NonSerialized] double end_time = -1;

		public bool isPlaying { get { return Engine.now < end_time; } }
		public void Play() { end_time = clip ? Engine.now + clip.length : -1; }
		public void Stop() { end_time = -1; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float maxEnergy = 1f;
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	/// <summary>Records the last push it was given; nothing moves.</summary>
	public class Rigidbody : Component
	{
		public float explosion_force;
		public Vector3 explosion_position;

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			explosion_force = explosionForce;
			explosion_position = explosionPosition;
		}
	}
}
