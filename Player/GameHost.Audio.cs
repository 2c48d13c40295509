// The start's part for sound: the sound effects' manager and the music manager go with the game manager at boot, with the
// clips the code plays by id as blank clips (no recordings; nothing is heard), and the log of what they play.
using System;
using UnityEngine;

public static partial class GameHost
{
	// Both managers are internal to the game.
	static readonly Type SOUNDS = typeof(GameData).Assembly.GetType("AudioManager2D");
	static readonly Type MUSIC = typeof(GameData).Assembly.GetType("MusicManager");

	// The music lives on an object of its own: the sound manager takes every AudioSource on its object for effects.
	static void RegisterAudio()
	{
		GameObject manager = Resources.Load("Prefabs/GameManagement") as GameObject;
		Component sounds = manager.AddComponent(SOUNDS);
		// One category, the default (unnamed) one, which every mix keeps at full volume; no mix is named by the code.
		Array catalogue = SoundTable(SOUNDS.GetNestedType("ClipCategory"), null, "");
		SetField(catalogue.GetValue(0), "m_clips", SoundTable(SOUNDS.GetNestedType("Clip"), "m_ID", "SelectOil:1", "SelectMetal:1"));
		SetField(sounds, "m_clipCatalogue", catalogue);
		SetField(sounds, "m_mixes", SoundTable(SOUNDS.GetNestedType("Mix"), null));
		// A blank clip's length counts where the code waits for its end: a sting, before the music goes back to its track.
		string[] tracks = { "ThemeMusic:60", "AmbientBaseMusic:60", "PreBattleMusic:60", "BattleMusic:60", "WinMusic:4", "LoseMusic:4" };
		SetField(Child(manager, "Music").AddComponent(MUSIC), "m_clips", SoundTable(MUSIC.GetNestedType("Clip"), "m_id", tracks));
		new GameObject("AudioLog").AddComponent<AudioLog>();
	}

	// A serialised table's entries; with an id field, each "ID:SECONDS" holds a blank clip of that length.
	static Array SoundTable(Type entry, string idField, params string[] ids)
	{
		Array table = Array.CreateInstance(entry, ids.Length);
		for (int i = 0; i < ids.Length; i++)
		{
			object item = Activator.CreateInstance(entry);
			if (idField != null)
			{
				string[] id = ids[i].Split(':');
				SetField(item, idField, id[0]);
				SetField(item, "m_clip", AudioClip.Create(id[0], 44100 * int.Parse(id[1]), 1, 44100, false));
			}
			table.SetValue(item, i);
		}
		return table;
	}

	static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field).SetValue(target, value);
	}
}
