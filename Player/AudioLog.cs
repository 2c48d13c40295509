// The start's log of what would be heard: the music's track and its fades as the music manager switches them, and each
// sound effect the sound manager gives one of its sources, with its volume.
using System;
using UnityEngine;

public class AudioLog : MonoBehaviour
{
	// Both managers are internal to the game.
	private static readonly Type MUSIC = typeof(GameData).Assembly.GetType("MusicManager");
	private static readonly Type SOUNDS = typeof(GameData).Assembly.GetType("AudioManager2D");

	private string m_music;
	private float m_volume;
	private AudioClip[] m_effects = new AudioClip[0];

	private void LateUpdate()
	{
		Component music = FindObjectOfType(MUSIC) as Component;
		AudioSource track = music != null ? music.GetComponent<AudioSource>() : null;
		if (track != null)
		{
			// A step of over half the range in one frame is a volume set at once, not a fade.
			string name = track.clip != null && track.isPlaying ? track.clip.name : "nothing";
			float step = track.volume - m_volume;
			string line = name + (step < 0f && step > -0.5f ? " fading out" : step > 0f && step < 0.5f ? " fading in" : " at volume " + track.volume.ToString("0.##"));
			if (line != m_music)
			{
				GameStateController game = GameStateController.Instance();
				Debug.Log("Music: " + line + (game != null ? " (game state " + game.GetTargetState() + ")" : string.Empty));
				m_music = line;
			}
			m_volume = track.volume;
		}
		Component sounds = FindObjectOfType(SOUNDS) as Component;
		AudioSource[] sources = sounds != null ? sounds.GetComponents<AudioSource>() : new AudioSource[0];
		if (m_effects.Length != sources.Length)
		{
			m_effects = new AudioClip[sources.Length];
		}
		for (int i = 0; i < sources.Length; i++)
		{
			AudioClip playing = sources[i].isPlaying ? sources[i].clip : null;
			if (playing != null && playing != m_effects[i])
			{
				Debug.Log("Sound: " + playing.name + " on source " + i + " at volume " + sources[i].volume.ToString("0.##"));
			}
			m_effects[i] = playing;
		}
	}
}
