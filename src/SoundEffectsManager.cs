/*
 * Plays three effects from the AudioSources on this object, picked by component order: the first
 * is boost, the second is boom and the third is menu. Each one plays only while the soundEnabled
 * preference is 1, which is also its default.
 */
using UnityEngine;

public class SoundEffectsManager : MonoBehaviour {

	private AudioSource boostSound, boomSound, menuSound;

	void Start () {
		AudioSource[] audioSources = GetComponents<AudioSource>();
		boostSound = audioSources[0];
		boomSound = audioSources[1];
		menuSound = audioSources[2];
	}

	public void PlayBoostSound () {
		if (PlayerPrefs.GetInt("soundEnabled", 1) == 1) {
			boostSound.Play();
		}
	}
	public void PlayBoomSound () {
		if (PlayerPrefs.GetInt("soundEnabled", 1) == 1) {
			boomSound.Play();
		}
	}
	public void PlayMenuSound () {
		if (PlayerPrefs.GetInt("soundEnabled", 1) == 1) {
			menuSound.Play();
		}
	}
}
