// Stand-in for the Unity engine: AudioSource and AudioClip (playback state only; there is no sound device).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		AudioClip()
		{
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.samples = lengthSamples;
			c.channels = channels;
			c.frequency = frequency;
			return c;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		[NonSerialized] bool m_Playing, m_Paused;
		[NonSerialized] float m_Time, m_OneShot;

		public float time { get { return m_Time; } set { m_Time = value; } }
		public bool isPlaying { get { return (m_Playing && !m_Paused) || m_OneShot > 0f; } }

		public void Play()
		{
			m_Playing = clip != null;
			m_Paused = false;
			m_Time = 0f;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null)
				m_OneShot = Math.Max(m_OneShot, clip.length);
		}

		public void Stop() { m_Playing = m_Paused = false; m_Time = 0f; m_OneShot = 0f; }
		public void Pause() { m_Paused = m_Playing; }
		public void UnPause() { m_Paused = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null)
				return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}

		internal static void UpdateAll(float unscaledDt)
		{
			foreach (AudioSource s in Engine.All<AudioSource>())
			{
				float step = unscaledDt * Math.Abs(s.pitch);
				if (s.m_OneShot > 0f)
					s.m_OneShot -= step;
				if (!s.m_Playing || s.m_Paused || s.clip == null)
					continue;
				s.m_Time += step;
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
