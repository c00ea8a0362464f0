/*
 * Builds one playable level from a movie-clip symbol chosen by level number and runs its
 * hide-and-seek round. `init`, run as a coroutine, does four things in order: it fills the
 * creature slots, creates a `Hidingplace` component for each child named `mcHidingplace<id>`,
 * hides the guest behind one hiding place picked at random, and enables dragging after a second.
 * `Update` does nothing until `init` sets the guest state to idle; then it loops the guest's idle
 * and peek animations and shows a tutorial hint once `tutorialShowTime` passes. The hiding places
 * report drags and the found guest back through the public callbacks, which postpone or restart
 * that hint timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;

[System.Serializable]
public class Level : MonoBehaviour
{
	
	public MovieClip mc;
	public Game game;
	string state;
	GameObject goHidingplaces;
	List<Hidingplace> hidingplaces;
	public MovieClip guest;
	int guestType;
	string guestState;
	Hidingplace hidingplaceWithGuest;
	/// <summary>
	/// Absolute `Time.realtimeSinceStartup` value after which `Update` shows the tutorial;
	/// callbacks push it 9999 seconds ahead to suppress the hint.
	/// </summary>
	float tutorialShowTime;
	public MovieClip mcTutorial;
	float tutorialShowTimeLeftAtDragStart;
	/// <summary>
	/// Screen y at which the guest is drawn at scale 1; each 100 pixels below it adds
	/// `DEPTH_SCALE_PER_100_PIXELS` to the scale.
	/// </summary>
	float DEPTH_Y_HOME = 630f;
	float DEPTH_SCALE_PER_100_PIXELS = 0.1f;
	
	public virtual void Awake() 
	{
		// Keeps the hint away until `init` sets the real delay.
		tutorialShowTime = Time.realtimeSinceStartup + 9999f;
		state = "idle";
		guestState = "initializing";
	}
	
	public virtual void Start()
	{
	}
	
	public virtual void Update()
	{
		switch (guestState) {
		case "initializing":
			break;
		case "found":
			break;
		case "idle":
			// Idle and peek both end on the "idle done" label, where a 30% roll picks the next
			// animation.
			if ((guest.currentLabel == "idle done")) {
				if ((Random.Range(0f, 1f) < 0.3f)) {
					guest.gotoAndPlay("peek");
				}
				else {
					guest.gotoAndPlay("idle");
				}
			}
			else if ((guest.currentFrame == guest.totalFrames)) {
				guest.gotoAndPlay("idle");
			}
			if (mcTutorial != null) {
				if ((mcTutorial.currentFrame == mcTutorial.totalFrames)) {
					killTutorial();
				}
			}
			else if ((Time.realtimeSinceStartup > tutorialShowTime)) {
				showTutorial();
			}
			break;
		}
	}
	
	/// <summary>
	/// Must run via `StartCoroutine`; drag stays disabled until the one-second wait ends.
	/// </summary>
	public virtual IEnumerator init(Game _game, int _levelId, int _guestType)
	{
		game = _game;
		guestType = _guestType;
		if (game.main.tutorialGameNeeded) {
			// When a tutorial game is needed, the first hint comes after half the usual delay.
			tutorialShowTime = Time.realtimeSinceStartup + (Constants.TUTORIAL_DELAY / 2f);
		}
		else {
			tutorialShowTime = Time.realtimeSinceStartup + Constants.TUTORIAL_DELAY;
		}
		mc = new MovieClip("fla/peekaboo.swf:McLevel" + _levelId);
		MovieClip _dummy = null;
		DisplayObjectContainer _creature = (mc.getChildByName("mcCreature0") as DisplayObjectContainer);
		// A saved creature exists for slot `_levelId - 1` only when the list holds at least
		// `_levelId` entries; otherwise the placeholder dummy is shown on frame `_levelId + 1`.
		if ((Globals.CREATURES.Count >= _levelId)) {
			_creature.removeChildAt(0);
			game.addCreature((_levelId - 1), _creature);
		}
		else {
			_dummy = (_creature.getChildByName("mcDummy") as MovieClip);
			_dummy.gotoAndStop((_levelId + 1));
		}
		// Level 1 has a second slot that shows creature index 6 only once the creature list is
		// full.
		if ((_levelId == 1)) {
			_creature = (mc.getChildByName("mcCreature1") as DisplayObjectContainer);
			if ((Globals.CREATURES.Count == Constants.NB_CREATURES)) {
				_creature.removeChildAt(0);
				game.addCreature(6, _creature);
			}
			else {
				_dummy = (_creature.getChildByName("mcDummy") as MovieClip);
				_dummy.gotoAndStop(8);
			}
		}
		goHidingplaces = new GameObject("goHidingplacesHolder");
		hidingplaces = new List<Hidingplace>();
		DisplayObject _do;
		Hidingplace _hp;
		string _id;
		MovieClip _mcShadow;
		MovieClip _foundPosMarker;
		Vector2 _foundPos;
		for (int _i = 0; (_i < mc.numChildren); _i++) {
			_do = mc.getChildAt(_i);
			if (_do.name.Contains("mcHidingplace")) {
				_hp = (goHidingplaces.AddComponent(typeof(Hidingplace)) as Hidingplace);
				// Strips the 13-character prefix "mcHidingplace", so "mcHidingplace3" pairs with
				// "mcShadow3" and "mcHomePos3".
				_id = _do.name.Substring(13);
				_mcShadow = (mc.getChildByName(("mcShadow" + _id)) as MovieClip);
				_foundPosMarker = (mc.getChildByName(("mcHomePos" + _id)) as MovieClip);
				_foundPosMarker.visible = false;
				_foundPos = new Vector2(_foundPosMarker.x, _foundPosMarker.y);
				_hp.init(this, (_do as MovieClip), _mcShadow, _foundPos);
				hidingplaces.Add(_hp);
			}
			else if (_do.name.Contains("mcClickMe")) {
				MovieClip _mc= (_do as MovieClip);
				_mc.gotoAndStop(1);
				_mc.addFrameScript(1, game.onClickMeStartFrame);
				_mc.addEventListener(MouseEvent.MOUSE_DOWN, ((e) => game.onClickMeClick(e as MouseEvent)));
			}
		}
		// Every level needs at least one hiding place; with none, the index below fails.
		int _hidingplaceId = Random.Range(0, hidingplaces.Count);
		hidingplaceWithGuest = hidingplaces[_hidingplaceId];
		hidingplaceWithGuest.addGuest(guestType);
		guest = new MovieClip("fla/peekaboo_guests.swf:McGuest" + guestType);
		guest.x = hidingplaces[_hidingplaceId].mc.x;
		guest.y = hidingplaces[_hidingplaceId].mc.y;
		// Example: a hiding place at y 730 gives a distance of 100 and a scale of 1.1, while y 530
		// gives 0.9.
		float _zDistance = (guest.y - DEPTH_Y_HOME);
		float _scale = (1 + (_zDistance * DEPTH_SCALE_PER_100_PIXELS / 100));
		guest.scaleX = _scale;
		guest.scaleY = _scale;
		// Guests on the left of x 512 are mirrored horizontally.
		if ((guest.x < 512)) {
			guest.scaleX = (guest.scaleX * -1);
		}
		DisplayObjectContainer _guestHolder = (mc.getChildByName("mcGuestHolder") as DisplayObjectContainer);
		_guestHolder.addChild(guest);
		int _guestDepth = mc.getChildIndex(_guestHolder);
		int _hidingDepth = mc.getChildIndex(hidingplaces[_hidingplaceId].mc);
		// When the holder moves up from below, the hiding place's index drops by one, hence the
		// -1; either branch leaves the guest holder directly beneath the chosen hiding place so it
		// covers the guest.
		if ((_guestDepth < _hidingDepth)) {
			mc.setChildIndex(_guestHolder, (mc.getChildIndex(hidingplaces[_hidingplaceId].mc) - 1));
		}
		else {
			mc.setChildIndex(_guestHolder, mc.getChildIndex(hidingplaces[_hidingplaceId].mc));
		}
		// Home depths are recorded only after the guest holder is reordered, because that move
		// shifts the indices.
		for (int _i = 0; (_i < hidingplaces.Count); _i++) {
			hidingplaces[_i].setHomeDepth(mc.getChildIndex(hidingplaces[_i].mc));
		}
		guestState = "idle";
		yield return new WaitForSeconds(1);
		setHidingplacesDragAllowed(true);
	}
	
	public virtual void guestFound(Hidingplace _hp)
	{
		if (mcTutorial != null) {
			killTutorial();
		}
		// Runs after `killTutorial`, which resets the timer, so the hint stays suppressed for the
		// rest of the level.
		tutorialShowTime += 9999;
		guest.visible = false;
		guestState = "found";
		game.guestFound(_hp, guest.scaleX, guest.scaleY);
	}
	
	public virtual void setHidingplacesDragAllowed(bool _allowed)
	{
		for (int _i = 0; (_i < hidingplaces.Count); _i++) {
			hidingplaces[_i].dragAllowed = _allowed;
		}
	}
	
	public virtual void releaseHidingplace()
	{
		for (int _i = 0; (_i < hidingplaces.Count); _i++) {
			hidingplaces[_i].autoRelease(false);
		}
		setHidingplacesDragAllowed(false);
	}
	
	/// <summary>
	/// Saves how long was left on the hint timer so a click that turns out not to be a drag can
	/// restore it.
	/// </summary>
	public virtual void onHidingplaceDragStart()
	{
		tutorialShowTimeLeftAtDragStart = (tutorialShowTime - Time.realtimeSinceStartup);
		tutorialShowTime += 9999;
		if (mcTutorial != null) {
			killTutorial();
		}
	}
	
	public virtual void onHidingplaceDragEnd(bool _wasClickInstead)
	{
		// A mere click resumes the previous countdown, while a real drag restarts the full delay.
		if (_wasClickInstead) {
			tutorialShowTime = Time.realtimeSinceStartup + tutorialShowTimeLeftAtDragStart;
		}
		else {
			tutorialShowTime = Time.realtimeSinceStartup + Constants.TUTORIAL_DELAY;
		}
		if (mcTutorial != null) {
			killTutorial();
		}
	}
	
	void showTutorial()
	{
		tutorialShowTime = Time.realtimeSinceStartup + Constants.TUTORIAL_DELAY;
		mcTutorial = new MovieClip("fla/peekaboo.swf:McTutorial");
		mcTutorial.x = hidingplaceWithGuest.homePos.x;
		mcTutorial.y = hidingplaceWithGuest.homePos.y;
		mcTutorial.scaleX = 0.5f;
		mcTutorial.scaleY = 0.5f;
		mcTutorial.mouseEnabled = false;
		mc.addChild(mcTutorial);
	}
	
	/// <summary>
	/// Removing the hint also restarts the delay, so a finished hint reappears after
	/// `TUTORIAL_DELAY`.
	/// </summary>
	void killTutorial()
	{
		tutorialShowTime = Time.realtimeSinceStartup + Constants.TUTORIAL_DELAY;
		mc.removeChild(mcTutorial);
		mcTutorial = null;
	}
	
	public virtual void kill()
	{
		// Destroying the holder object also destroys every `Hidingplace` component added to it.
		DestroyImmediate(goHidingplaces);
	}
	
	public virtual void Main()
	{
	}
}
