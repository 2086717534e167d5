using System;
using UnityEngine;

public class AudioManager:MonoBehaviour {
	public static AudioManager Instance;
	public Sound[] sounds;

	/// <summary>
	/// First instance survives scene loads; later copies destroy themselves and return before
	/// adding duplicate AudioSources.
	/// </summary>
	private void Awake() {
		if (Instance == null)
			Instance = this;
		else {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		var num = 0;
		while(num < (sounds.Length)) {
			sounds[num].source = gameObject.AddComponent<AudioSource>();
			sounds[num].source.clip = sounds[num].clip;
			sounds[num].source.pitch = sounds[num].pitch;
			sounds[num].source.volume = sounds[num].volume;
			sounds[num].source.loop = sounds[num].loop;
			num++;
		}
	}

	public void PlaySound(string name) {
		// Matches by exact name; an unknown name leaves actor null and Play throws.
		var actor = Array.Find(sounds, delegate(Sound sound) {
			return sound.name == name;
		});
		actor.source.Play();
	}
}
