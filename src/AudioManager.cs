/*
 * Keeps one audio object alive across scene loads. Awake gives each configured Sound its own
 * AudioSource with the Sound's settings, and PlaySound later finds a Sound by name and plays it.
 */
using System;
using UnityEngine;

public class AudioManager:MonoBehaviour {
	public static AudioManager Instance;
	public Sound[] sounds;

	private void Awake() {
		if (Instance == null)
			Instance = this;
		else {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		var i = 0;
		while(i < sounds.Length) {
			// With its own source, each sound can play at the same time as the others.
			sounds[i].source = gameObject.AddComponent<AudioSource>();
			sounds[i].source.clip = sounds[i].clip;
			sounds[i].source.pitch = sounds[i].pitch;
			sounds[i].source.volume = sounds[i].volume;
			sounds[i].source.loop = sounds[i].loop;
			i++;
		}
	}

	public void PlaySound(string name) {
		// Matches by exact name; an unknown name leaves match null and Play throws.
		var match = Array.Find(sounds, delegate(Sound sound) {
			return sound.name == name;
		});
		match.source.Play();
	}
}
