/*
 * Calls the game's sound, save and kill code directly in the test process and moves the stub
 * engine's clock by calling Engine.Frame, each call adding 1/30 s; the save test then hands its
 * flushed prefs to StartProgram.Run for a whole game. Engine's frame count, its behaviour and
 * coroutine lists, Globals.CREATURES and PlayerPrefs are static, so what one test leaves carries
 * into the next in this process.
 */
using System;
using System.IO;
using System.Linq;
using pumpkin.display;
using UnityEngine;
using Xunit;

// SoundHub, SaveFile and the kills as the game's code calls them, in this process
public class CalledPartsTests
{
	[Fact]
	public void SoundHubPlaysARandomClipOfANameOnItsRingOfSourcesAndMusicMovesOnToItsNextTrack()
	{
		Player.AddSoundHub(new GameObject("Main Camera"));
		// Forty draws of one name; the test expects exactly the two clips klods and klods2 among
		// them.
		Assert.Equal(new[] { "klods", "klods2" }, Enumerable.Range(0, 40).Select(i => SoundHub.playSound("klods").clip.name).Distinct().OrderBy(n => n));
		var ring = Enumerable.Range(0, 8).Select(i => SoundHub.playSound("pop")).ToList();
		Assert.Equal(8, ring.Distinct().Count());
		var placed = SoundHub.playSoundAtPosition("pop", new Vector3 { x = 1, y = 2, z = 3 });
		// Eight calls gave eight different sources and the ninth, placed call gets the first
		// again, so the ring holds eight; the next plain call gets the second.
		Assert.Same(ring[0], placed);
		Assert.Equal(2f, placed.gameObject.transform.position.y);
		Assert.Same(ring[1], SoundHub.playSound("pop"));

		SoundHub.playMusic("music_peek_a_boo_intro_nature", "music_peek_a_boo_main_loop");
		// 93 frames move Time.time on by 3.1 s.
		for (int frame = 0; frame < 3.1f * 30; frame++) Engine.Frame();
		Assert.Equal("music_peek_a_boo_main_loop", SoundHub.musicSource.clip.name);
		Assert.True(SoundHub.musicSource.isPlaying);
		SoundHub.stopMusic();
		for (int frame = 0; frame < 10 * 30; frame++) Engine.Frame();
		Assert.False(SoundHub.musicSource.isPlaying);
	}

	[Fact]
	public void SaveFileGivesDefaultsWhenUnsetAndKeepsWhatIsSavedAndFlushedForTheNextRun()
	{
		string file = Path.GetTempFileName();
		// Must be set before PlayerPrefs is first touched in this process, since its file path is
		// read once by the static initializer.
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", file);
		Assert.Equal("", SaveFile.load("creatures", ""));
		Assert.Equal(0, SaveFile.load("nextcreatureid", 0));
		Assert.Equal(0.5f, SaveFile.load("volume", 0.5f));
		SaveFile.save("creatures", "0,0,0;1,1,1;2,2,2;3,3,3;4,4,4;5,5,5;6,1,6");
		SaveFile.save("nextcreatureid", 3);
		SaveFile.save("volume", 0.25f);
		Assert.Equal(0.25f, SaveFile.load("volume", 0.5f));
		SaveFile.flush();

		string prefs = File.ReadAllText(file);
		StartProgram.Run(StartProgram.WholeGame, ref prefs);
		// With nextcreatureid 3, the whole game's creature is expected in slot 3 in place of
		// 3,3,3, and the id moves on to 4.
		Assert.Matches("creatures=0,0,0;1,1,1;2,2,2;\\d,\\d,\\d;4,4,4;5,5,5;6,1,6\n", prefs);
		Assert.DoesNotContain("3,3,3", prefs);
		Assert.Contains("nextcreatureid=4", prefs);
		Assert.Contains("volume=0.25", prefs);
	}

	[Fact]
	public void KillTakesEveryPartOfACreatureAndTheSplashsConfettiOffTheirHolders()
	{
		Player.AddSoundHub(new GameObject("Main Camera"));
		Globals.CREATURES.Add(new System.Collections.Generic.List<int> { 1, 2, 3 });
		var saved = new DisplayObjectContainer();
		var creature = new GameObject("goLevels").AddComponent(typeof(Creature)) as Creature;
		creature.init(Globals.CREATURES.Count - 1, saved);
		var made = new DisplayObjectContainer();
		var createdCreature = new GameObject("goCreatedCreature").AddComponent(typeof(CreatedCreature)) as CreatedCreature;
		createdCreature.init(1, 2, 3, made);
		Assert.Equal(3, saved.numChildren);
		creature.kill();
		createdCreature.kill();
		Assert.Equal(0, saved.numChildren);
		Assert.Equal(0, made.numChildren);

		var splash = new GameObject("Main Camera").AddComponent(typeof(Splash)) as Splash;
		splash.init(null, true, 0);
		splash.createConfettiShower();
		splash.kill();
		Assert.Equal(0, (splash.mc.getChildByName("mcConfettiHolder") as DisplayObjectContainer).numChildren);
	}
}
