/*
 * Singleton holding the game's audio sources and clips. Audio plays effects, Music plays
 * background tracks, and AudioBackup plays sounds that must survive a listener pause. Callers pick
 * a source indirectly through the methods, for example by passing the ignorePause flag.
 */
using UnityEngine;
using JalraTra.Core.Common;

public class SFXController : Singleton<SFXController> {
	public AudioClip[] VictoryClips;
	public AudioClip[] FailureClips;
	public AudioClip FasterClip;
	public AudioClip TitleMusicClip;
	public AudioClip TitleHolidayMusicClip;

	/// <summary>
	/// Returns the holiday clip in month 2 before day 21, and the regular title clip otherwise.
	/// </summary>
	public AudioClip TitleMusic {
		get {
			if (System.DateTime.Now.Month == 2) {
				if (System.DateTime.Now.Day < 21) {
					return TitleHolidayMusicClip;
				}
			}
			return TitleMusicClip;
		}
	}

	public AudioSource Audio;
	public AudioSource AudioBackup;
	public AudioSource Music;
	public AudioClip ButtonPress;

	/// <summary>
	/// Setting AudioBackup to ignore listener pause keeps button sounds audible while PauseAudio
	/// has paused the global listener.
	/// </summary>
	protected override void Init() {
		base.Init();
		//tag the AudioBackUp as an ignore pause source.
		AudioBackup.ignoreListenerPause = true;
	}

	/// <summary>
	/// Plays the victory clip.
	/// </summary>
	public void PlayVictoryClip () {
		// Unity's integer Random.Range excludes the max, so the index stays within 0 to Length -
		// 1.
		var index = Random.Range(0, VictoryClips.Length);
		Audio.PlayOneShot(VictoryClips[index]);
	}
	public void PlayButtonSound () {
		AudioBackup.PlayOneShot(ButtonPress);
	}

	public void PlayFaster () {
		Audio.PlayOneShot(FasterClip);
	}

	public void PlayMusic (AudioClip clip) {
		Music.clip = clip;
		// Music always starts at half volume, overriding any earlier setting.
		Music.volume = 0.5f;
		Music.Play();
	}

	/// <summary>
	/// With ignorePause set, the clip goes through AudioBackup so it still plays while the listener
	/// is paused.
	/// </summary>
	public void PlayOneShot (AudioClip clip, float volume = 1f, bool ignorePause = false) {
		if (ignorePause) {
			AudioBackup.PlayOneShot(clip, volume);
		} else {
			Audio.PlayOneShot(clip, volume);
		}
	}

	/// <summary>
	/// Plays the failure clip.
	/// </summary>
	public void PlayFailureClip () {
		var index = Random.Range(0, FailureClips.Length);
		Audio.PlayOneShot(FailureClips[index]);
	}

	/// <summary>
	/// Stops the audio.
	/// </summary>
	public void StopAudio() {
		// AudioBackup is not stopped here.
		Audio.Stop();
		Music.Stop();
	}

	/// <summary>
	/// Setting AudioListener.pause silences every source that does not ignore listener pause, while
	/// AudioBackup keeps playing.
	/// </summary>
	public void PauseAudio(bool pause) {
		if (pause) {
			Audio.Pause();
			Music.Pause();
		} else {
			Audio.UnPause();
			Music.UnPause();
		}
		//global pausing the audio during android pause cases
		AudioListener.pause = pause;
	}

}
