// Stand-in for the Unity engine: AudioSource and AudioClip (playback state only; there is no sound device).
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; } = 44100;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		AudioClip()
		{
		}

		/// <summary>
		/// channels and stream are ignored, so the clip keeps only its sample count and frequency,
		/// unlike Unity's AudioClip, which also reports channels.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.samples = lengthSamples;
			c.frequency = frequency;
			return c;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		[NonSerialized] bool m_Playing;
		[NonSerialized] float m_Time;

		public bool isPlaying { get { return m_Playing; } }

		public void Play()
		{
			m_Playing = clip != null;
			m_Time = 0f;
		}

		public void Stop() { m_Playing = false; m_Time = 0f; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip == null)
				return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
			Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}

		internal static void UpdateAll(float unscaledDt)
		{
			foreach (AudioSource s in Engine.All<AudioSource>())
			{
				if (!s.m_Playing || s.clip == null)
					continue;
				s.m_Time += unscaledDt;
				float length = s.clip.length;
				if (s.m_Time >= length)
				{
					if (s.loop && length > 0f)
						s.m_Time %= length;
					else
						s.Stop();
				}
			}
		}
	}
}
