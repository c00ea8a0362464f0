/*
 * Plays sound effects and music through state shared across the process in static fields. Awake
 * builds a pool of audio sources. On the first run only, it also loads every clip under each
 * configured category folder, filling a category-to-names table and a name-to-clip table.
 * playSound and playSoundAtPosition pick a random clip for a category and hand it to the next
 * pooled source in round-robin order. Music runs on its own source: playMusic starts a track once
 * without looping and records a follow-up name, which Update plays whenever the music falls
 * silent, until stopMusic clears it.
 */
using System;
using System.Collections;
using UnityScript.Lang;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class SoundHub : MonoBehaviour
{
	public string[] soundCategories;

	[NonSerialized]
	public static Hashtable table = new Hashtable();

	[NonSerialized]
	public static Hashtable sounds = new Hashtable();

	[NonSerialized]
	public static UnityScript.Lang.Array audioSources = new UnityScript.Lang.Array();

	[NonSerialized]
	public static GameObject goMusicSource;

	[NonSerialized]
	public static AudioSource musicSource;

	[NonSerialized]
	public static string curMusicName;

	[NonSerialized]
	public static string nextMusicName;

	public int numOfAudioSources;

	[NonSerialized]
	public static int cur;

	[NonSerialized]
	public static bool initComplete;

	/// <summary>
	/// Picks a random clip name from the category's list. Integer Random.Range excludes its upper
	/// bound, so with 3 names it yields index 0, 1 or 2.
	/// </summary>
	public static string GetSoundName(string nam)
	{
		string result;
		if (SoundHub.table == null)
		{
			result = "skid";
		}
		else
		{
			UnityScript.Lang.Array names = SoundHub.table[nam] as UnityScript.Lang.Array;
			result = names[UnityEngine.Random.Range(0, names.length)] as string;
		}
		return result;
	}

	public virtual void Awake()
	{
		// Clearing first keeps the static pool from holding sources added by an earlier Awake;
		// only the sources created here remain.
		SoundHub.audioSources.Clear();
		for (int i = 0; i < this.numOfAudioSources; i++)
		{
			GameObject gameObject = new GameObject("AudioSource" + i);
			AudioSource audioSource = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
			SoundHub.audioSources.Add(audioSource);
		}
		// The clip tables are static, so they are loaded once per process and a later Awake reuses
		// them.
		if (!SoundHub.initComplete)
		{
			string[] categories = this.soundCategories;
			for (int j = 0; j < categories.Length; j++)
			{
				SoundHub.table[categories[j]] = new UnityScript.Lang.Array();
				UnityScript.Lang.Array names = SoundHub.table[categories[j]] as UnityScript.Lang.Array;
				UnityEngine.Object[] clips = Resources.LoadAll("sounds/" + categories[j], typeof(AudioClip));
				for (int k = 0; k < clips.Length; k++)
				{
					names.Add(((AudioClip)clips[k]).name);
					// Clip names must be unique across all categories, because Hashtable.Add
					// throws on a repeated key.
					SoundHub.sounds.Add(((AudioClip)clips[k]).name, (AudioClip)clips[k]);
				}
			}
			SoundHub.initComplete = true;
		}
		SoundHub.nextMusicName = string.Empty;
		SoundHub.goMusicSource = new GameObject("goMusicSource");
		SoundHub.musicSource = (AudioSource)SoundHub.goMusicSource.AddComponent(typeof(AudioSource));
	}

	public virtual void Update()
	{
		// Looping is done here by hand. Once the current track ends, the queued name is played
		// again with itself as the next track, so it repeats until stopMusic empties it.
		if (!(SoundHub.nextMusicName == string.Empty))
		{
			if (!SoundHub.musicSource.isPlaying)
			{
				SoundHub.playMusic(SoundHub.nextMusicName, SoundHub.nextMusicName);
			}
		}
	}

	public static void playMusic(string soundName, string nextSound)
	{
		// A request for the track already playing is ignored, so calling this every frame does not
		// restart it.
		if (SoundHub.musicSource.isPlaying)
		{
			if (soundName == SoundHub.curMusicName)
			{
				return;
			}
		}
		SoundHub.musicSource.clip = Resources.Load("sounds/music/" + soundName) as AudioClip;
		SoundHub.musicSource.loop = false;
		SoundHub.musicSource.Play();
		SoundHub.curMusicName = soundName;
		SoundHub.nextMusicName = nextSound;
	}

	public static void stopMusic()
	{
		SoundHub.musicSource.Stop();
		SoundHub.nextMusicName = string.Empty;
	}

	public static AudioSource playSoundAtPosition(string soundName, Vector3 position)
	{
		string clipName = SoundHub.GetSoundName(soundName);
		AudioSource audioSource = SoundHub.audioSources[SoundHub.cur] as AudioSource;
		GameObject gameObject = audioSource.gameObject;
		gameObject.transform.position = position;
		audioSource.clip = SoundHub.sounds[clipName] as AudioClip;
		audioSource.Play();
		// Advances cur with wrap-around. With 4 sources it visits 0, 1, 2, 3, 0, so the fifth
		// sound takes over the first source even if that source is still playing.
		if (SoundHub.cur < SoundHub.audioSources.length - 1)
		{
			SoundHub.cur++;
		}
		else
		{
			SoundHub.cur = 0;
		}
		return audioSource;
	}

	public static AudioSource playSound(string soundName)
	{
		string clipName = SoundHub.GetSoundName(soundName);
		AudioSource audioSource = SoundHub.audioSources[SoundHub.cur] as AudioSource;
		audioSource.clip = SoundHub.sounds[clipName] as AudioClip;
		audioSource.Play();
		if (SoundHub.cur < SoundHub.audioSources.length - 1)
		{
			SoundHub.cur++;
		}
		else
		{
			SoundHub.cur = 0;
		}
		return audioSource;
	}

	public virtual void Main()
	{
	}
}
