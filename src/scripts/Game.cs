/*
 * Builds and runs one play session from movie clips: a background, a foreground layer and a
 * sliding arena that holds the intro and then one Level per stage. A string field, state, drives
 * Update through these phases: the intro playhead, the found-guest animation, the animal popup,
 * and then either the next level or the end of the game. Level and Creature components are all
 * added to one holder GameObject, so kill can shut them down and destroy them together. Guest
 * types are shuffled once in init and indexed by curLevel-1 for each level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;
using pumpkin.tweener;
using pumpkin.swf;

[Serializable]
public class Game : MonoBehaviour
{
	
	public MovieClip mc;
	public Main main;
	
	/// <summary>
	/// Holds every Level and Creature component, so destroying it in kill removes them all at once.
	/// </summary>
	private GameObject goLevels;
	private List<Level> levels;
	
	private DisplayObjectContainer arena;
	private MovieClip mcBg;
	private MovieClip mcUl;
	private MovieClip intro;
	private MovieClip introBg;
	private MovieClip animalFoundPopup;
	private MovieClip mcSun;
	
	private List<int> guestTypes;
	private List<Creature> creatures;
	
	/// <summary>
	/// Phase name read by Update; Awake sets "idle", so Update does nothing until init reaches
	/// showIntro.
	/// </summary>
	private string state;
	/// <summary>
	/// 1-based after the first showNextLevel, which is why levels and guestTypes are read at
	/// curLevel-1.
	/// </summary>
	private int curLevel;
	
	private List<MovieClip> foundGuests;
	private float introStartTime;
	
	// debug
	private int debugFrame;
	private float debugTime;
	
	
	public void Awake()
	{
		state = "idle";
		curLevel = 0;
	}

	
	public void Start()
	{
	}
	
	
	public void init(Main _main)
	{
		main = _main;
		
		// Everything below looks up children of this clip by name, so the names in the asset must
		// match.
		mc = new MovieClip("fla/peekaboo.swf:McGame");
		mc.stop();
		mcBg = mc.getChildByName("mcBg") as MovieClip;
		mcUl = mc.getChildByName("mcUl") as MovieClip;	
		
		arena = new DisplayObjectContainer();
		mc.addChild(arena);
		
		goLevels = new GameObject("goLevelsHolder");
		levels = new List<Level>();
		
		shuffleGuests();
		
		creatures = new List<Creature>();
		
		foundGuests = new List<MovieClip>();
		
		// deactivate haze, sky should be above sun
		MovieClip mcHaze = mc.getChildByName("mcHaze") as MovieClip;
		// Stops the haze from swallowing mouse input, so the sun clip under it can still be
		// clicked.
		mcHaze.mouseEnabled = false;
		
		// sunscreen in middle has "click me anim"
		mcSun = mc.getChildByName("mcClickMe") as MovieClip;
		mcSun.gotoAndStop(1);
		mcSun.addFrameScript(1, onClickMeStartFrame);
		mcSun.addEventListener(MouseEvent.MOUSE_DOWN, e => onClickMeClick(e as MouseEvent));
		
		// all elements in foreground have "click me anim"
		for(int i=0; i<mcUl.numChildren; i++)
		{
			DisplayObject obj = mcUl.getChildAt(i);
			// Every child whose name contains "mcClickMe" gets the same wiggle behaviour, however
			// many there are.
			if(obj.name.Contains("mcClickMe"))
			{
				MovieClip mcSprite = obj as MovieClip;
				mcSprite.gotoAndStop(1);
				mcSprite.addFrameScript(1, onClickMeStartFrame);
				mcSprite.addEventListener(MouseEvent.MOUSE_DOWN, e => onClickMeClick(e as MouseEvent));
			}
		}
		
		MovieClip mcSwing = null; // load swing for creatures without one
		
		// right foreground bush
		DisplayObjectContainer mcCreatureHolder = mcUl.getChildByName("mcCreature0") as DisplayObjectContainer;
		// remove dummy creature
		if(Globals.CREATURES.Count >= 4)
		{
			mcCreatureHolder.removeChildAt(0);
			addCreature(3, mcCreatureHolder);
		}
		else
		{
			mcSwing = mcCreatureHolder.getChildByName("mcDummy") as MovieClip;
			mcSwing.gotoAndStop(5);
		}
		
		// left foreground bush
		mcCreatureHolder = mcUl.getChildByName("mcCreature1") as DisplayObjectContainer;
		if(Globals.CREATURES.Count >= 5)
		{
			mcCreatureHolder.removeChildAt(0);
			addCreature(4, mcCreatureHolder);
		}
		else
		{
			mcSwing = mcCreatureHolder.getChildByName("mcDummy") as MovieClip;
			mcSwing.gotoAndStop(6);
		}
		
		// left foreground bush
		mcCreatureHolder = mcUl.getChildByName("mcCreature2") as DisplayObjectContainer;
		if(Globals.CREATURES.Count >= 6)
		{
			mcCreatureHolder.removeChildAt(0);
			addCreature(5, mcCreatureHolder);
		}
		else
		{
			mcSwing = mcCreatureHolder.getChildByName("mcDummy") as MovieClip;
			mcSwing.gotoAndStop(7);
		}
		
		showIntro();
	}
	
	
	/// <summary>
	/// Stops the clip when its playhead reaches the frame registered with addFrameScript; with
	/// onClickMeClick calling play, each click runs the animation until it comes round to that
	/// frame again.
	/// </summary>
	public void onClickMeStartFrame(CEvent e)
	{
		MovieClip mcClickMe = e.currentTarget as MovieClip;
		mcClickMe.stop();
	}
	
	
	public void onClickMeClick(MouseEvent e)
	{
		SoundHub.playSound("touch_item_sound");
		
		MovieClip mcClickMe = e.currentTarget as MovieClip;
		mcClickMe.play();
	}
	
	
	/// <summary>
	/// Draws from the remaining indices without putting them back, so guestTypes ends up as a
	/// random ordering of 0, 1 and 2 with no repeats, for example 2, 0, 1.
	/// </summary>
	private void shuffleGuests()
	{
		// add set of 3 variations in random order to list
		List<int> indices = new List<int>(new int[] { 0, 1, 2 });
		List<int> randomIndices = new List<int>();
		while(indices.Count >= 1)
		{
			int randomIndex = UnityEngine.Random.Range(0, indices.Count);
			int value = indices[randomIndex];
			indices.RemoveAt(randomIndex);
			randomIndices.Add(value);
		}
		guestTypes = new List<int>();
		for(int i=0; i<3; i++)
			guestTypes.Add(randomIndices[i]);
	}
	
	
	private void showIntro()
	{
		intro = new MovieClip("fla/peekaboo_intro.swf:McIntro");
		introBg = new MovieClip("fla/peekaboo_intro.swf:McIntroBg");
		intro.gotoAndStop(1);
		// The state check ignores clicks once the intro has finished by itself in Update, so
		// introDone is not started from both paths.
		intro.addEventListener(MouseEvent.CLICK, e => { if(state == "intro") onIntroClicked(e as MouseEvent); });
		arena.addChild(introBg);
		arena.addChild(intro);
		
		for(int i=0; i<introBg.numChildren; i++)
		{
			DisplayObject obj = introBg.getChildAt(i);
			if(obj.name.Contains("mcClickMe"))
			{
				MovieClip mcSprite = obj as MovieClip;
				mcSprite.gotoAndStop(1);
				mcSprite.addFrameScript(1, onClickMeStartFrame);
				mcSprite.addEventListener(MouseEvent.CLICK, e => onClickMeClick(e as MouseEvent));
			}
		}
		
		state = "intro";
		SoundHub.playMusic("music_peek_a_boo_intro_nature", "music_peek_a_boo_main_loop");
		
		// debug
		debugFrame = 1;
		debugTime = 0;
		
		// Base time for Update, which derives the intro frame from real elapsed time.
		introStartTime = Time.realtimeSinceStartup;
	}
	
	
	private void onIntroClicked(MouseEvent e)
	{
		intro.gotoAndStop("done");
		state = "idle";
		introDone();
	}
	
	
	private void introDone()
	{
		showNextLevel();
	}
	
	
	/// <summary>
	/// Each level's clip sits at curLevel*SCENE_WIDTH and the arena is tweened to the negative of
	/// that, so level 2 at 2*SCENE_WIDTH ends up at screen x 0.
	/// </summary>
	private void showNextLevel()
	{
		curLevel ++;
		
		ELNERENAnalytics.LogEvent("Proceeding to level "+curLevel);
		
		Level level = goLevels.AddComponent(typeof(Level)) as Level;
		level.StartCoroutine(level.init(this, curLevel, guestTypes[curLevel-1]));
		level.mc.x = curLevel*Constants.SCENE_WIDTH;
		arena.addChild(level.mc);
		levels.Add(level);
		
		// Parallax step: the travel each layer has left (its width minus the scene, with a 200
		// margin for the foreground) is split into MAX_LEVELS+1 pans, so MAX_LEVELS calls here
		// plus one panLastLevel use up that travel.
		float bgOffsetX = (mcBg.width-Constants.SCENE_WIDTH)/(Constants.MAX_LEVELS+1);
		float ulOffsetX = (mcUl.width-Constants.SCENE_WIDTH-200)/(Constants.MAX_LEVELS+1);
		Tweener.addTween(mcSun, new Hashtable { { "time", 1 }, { "x", mcSun.x-100 }, { "transition", "easeInOutSine" } });
		Tweener.addTween(mcBg,  new Hashtable { { "time", 1 }, { "x", mcBg.x-bgOffsetX }, { "transition", "easeInOutSine" } });
		Tweener.addTween(mcUl,  new Hashtable { { "time", 1 }, { "x", mcUl.x-ulOffsetX }, { "transition", "easeInOutSine" } });
		Tweener.addTween(arena, new Hashtable { { "time", 1 }, { "x", -curLevel*Constants.SCENE_WIDTH }, { "transition", "easeInOutSine" } }).OnComplete(onLevelPanDone);
		state = "panToNextLevel";
	}
	
	
	/// <summary>
	/// The intro clip is only needed until the first pan ends; later pans find intro null and do
	/// nothing.
	/// </summary>
	private void onLevelPanDone()
	{
		if(intro != null)
		{
			arena.removeChild(intro);
			intro = null;
		}
	}
	
	
	/// <summary>
	/// Same parallax step as showNextLevel, but the arena goes one scene past the last level, to
	/// -(MAX_LEVELS+1)*SCENE_WIDTH.
	/// </summary>
	public void panLastLevel()
	{
		ELNERENAnalytics.LogEvent("Proceeding to Fenlatia assembling");
		
		float bgOffsetX = (mcBg.width-Constants.SCENE_WIDTH)/(Constants.MAX_LEVELS+1);
		float ulOffsetX = (mcUl.width-Constants.SCENE_WIDTH-200)/(Constants.MAX_LEVELS+1);
		Tweener.addTween(mcSun, new Hashtable { { "time", 1 }, { "x", mcSun.x-100 }, { "transition", "easeInOutSine" } });
		Tweener.addTween(mcBg,  new Hashtable { { "time", 1 }, { "x", mcBg.x-bgOffsetX }, { "transition", "easeInOutSine" } });
		Tweener.addTween(mcUl,  new Hashtable { { "time", 1 }, { "x", mcUl.x-ulOffsetX }, { "transition", "easeInOutSine" } });
		Tweener.addTween(arena, new Hashtable { { "time", 1 }, { "x", -(Constants.MAX_LEVELS+1)*Constants.SCENE_WIDTH }, { "transition", "easeInOutSine" } }).OnComplete(onLevelPanDone);
	}
	
	
	public void guestFound(Hidingplace _hp, float _scaleX, float _scaleY)
	{
		ELNERENAnalytics.LogEvent("Animal found");
		
		if (main.tutorialGameNeeded)
			main.tutorialGameNeeded = false;
		
		// foundMovie
		MovieClip mcFound = new MovieClip("fla/peekaboo_guests.swf:McGuest"+guestTypes[curLevel-1]);
		mcFound.x = _hp.homePos.x;
		mcFound.y = _hp.homePos.y;
		mcFound.scaleX = _scaleX;
		mcFound.scaleY = _scaleY;
		
		// play animation onto center
		mcFound.gotoAndStop("found");
		// Jumps to each label to read its frame number, then derives timings. For example, with
		// found at 10, found_move_start at 34, found_move_end at 58 and a rate of 24, the tween
		// waits 1 second and then moves for 1 second, in step with the clip.
		int frameFound = mcFound.currentFrame;
		mcFound.gotoAndStop("found_move_start");
		int frameMoveStart = mcFound.currentFrame;
		mcFound.gotoAndStop("found_move_end");
		int frameMoveEnd = mcFound.currentFrame;
		float secondsMove = (frameMoveEnd-frameMoveStart)/Constants.INTRO_FRAME_RATE;
		float delayFound = (frameMoveStart-frameFound)/Constants.INTRO_FRAME_RATE;
		mc.addChild(mcFound);
		mcFound.gotoAndPlay("found");
		foundGuests.Add(mcFound);
		
		Tweener.addTween(mcFound, new Hashtable { { "delay", delayFound }, { "time", secondsMove }, { "x", _hp.foundPos.x }, { "y", _hp.foundPos.y }, { "transition", "easeInOutSine" } });
		// onComplete => nothing, but mc starts popup anim -> fromState -> onGuestAnimDone
		
		state = "showingGuestFoundAnimation";
	}
	
	
	private IEnumerator showAnimalFoundPopup()
	{
		// Set before the first yield; StartCoroutine runs up to that point at once, so Update
		// stops starting this coroutine on the same frame.
		state = "showingAnimalFoundPopup";
		
		SoundHub.playSound("animal_found_head_closeup");		
		
		animalFoundPopup = new MovieClip("fla/peekaboo.swf:McAnimalFoundPopup");		
		MovieClip _animalMc = animalFoundPopup.getChildByName("mcAnimals") as MovieClip;
		// Popup frames are 1-based, so guest type 0 shows frame 1.
		_animalMc.gotoAndStop(guestTypes[curLevel-1]+1);		
		mc.addChild(animalFoundPopup);
		
		yield return new WaitForSeconds(2);
		
		// The list's last entry is the guest from the current level.
		foundGuests[foundGuests.Count-1].visible = false;
	}
	
	
	/// <summary>
	/// Called from Update when the popup reaches its last frame; it moves on only after the level's
	/// hiding place has been released.
	/// </summary>
	private void onGuestAnimDone()
	{
		state = "guestAnimDone";
		mc.removeChild(animalFoundPopup);
		levels[curLevel-1].releaseHidingplace();
		if(curLevel < Constants.MAX_LEVELS)
			showNextLevel();
		else
			gameOver();
	}
	
	
	private void gameOver()
	{
		main.gameEnded();
	}
	
	
	public void addCreature(int _creatureId, DisplayObjectContainer _mcCreature)
	{
		Creature creature = goLevels.AddComponent(typeof(Creature)) as Creature;
		creature.init(_creatureId, _mcCreature);
		creatures.Add(creature);
	}
	
	
	/// <summary>
	/// Creatures and levels get kill before their shared holder is destroyed.
	/// </summary>
	public void kill()
	{
		for(int i=0; i<creatures.Count; i++)
			creatures[i].kill();
		for(int j=0; j<levels.Count; j++)
			levels[j].kill();
		
		UnityEngine.Object.DestroyImmediate(goLevels);
	}
	
	
	public void Update()
	{
		
		// states
		switch(state)
		{
			case "idle":
			case "panToNextLevel":
			case "guestAnimDone":
				break;
				
			case "intro":
			
				// debugging playhead intro
				debugTime += Time.deltaTime;
				if(debugTime >= 1)
				{
					debugFrame = intro.currentFrame;
					debugTime -= 1;
				}
				
				// goto frame with skipping...
				float deltaTime = Time.realtimeSinceStartup-introStartTime;
				// The frame comes from real time rather than the clip's own playback, so dropped
				// frames are skipped instead of slowing the intro. For example, 2.5 seconds at a
				// rate of 24 gives floor(60)+1 = 61.
				int frame = (int)(Mathf.Floor(deltaTime*Constants.INTRO_FRAME_RATE)+1); // intro frames are 1-indexed
				intro.gotoAndStop(frame);
				// Renders the frame that was just set, since the clip is held stopped.
				intro.updateFrame(null);
				// when intro anim is done => show next level
				if(intro.currentLabel == "done")
				{
					state = "idle";
					introDone();
				}
				break;
				
			case "showingGuestFoundAnimation":
				
				// Polls the newest guest clip; its own timeline decides when the popup starts.
				MovieClip mcFound = foundGuests[foundGuests.Count-1];
				if(mcFound.currentLabel == "found_done")
				{
					mcFound.stop();
					StartCoroutine(showAnimalFoundPopup());
				}
				break;
				
			case "showingAnimalFoundPopup":
				
				// The popup plays by itself, and reaching totalFrames marks it finished.
				if(animalFoundPopup.currentFrame == animalFoundPopup.totalFrames)
				{
					animalFoundPopup.stop();
					onGuestAnimDone();
				}
				break;
				
		}
	}
	
}
