/*
 * A horizontally scrolling strip of creature parts of one type that the user drags, flings and
 * lets settle on one part. init must run first: it builds the strip and picks a random starting
 * part. Update then acts on the state string. Dragging follows the pointer and records recent
 * positions, and release turns those positions into a fling speed. Auto scrolling slows the strip
 * with friction and then tweens it to the nearest slot, and snapping returns to idle. partId is
 * always worked out from how far mc.x sits from mcHomePos.x, and setPartsAlpha fades each part by
 * its distance from the centred slot.
 */
using UnityEngine;

[System.Serializable]
public class CreatureSection : MonoBehaviour {
	/// <summary>
	/// Part n is centred when mc.x equals mcHomePos.x minus n item widths.
	/// </summary>
	public pumpkin.display.DisplayObjectContainer mc;
	private CreatureCreator creator;
	private string type;
	private string state;
	private System.Collections.Generic.List<CreaturePart> creatureParts;
	public int partId;
	private Vector2 mcHomePos;
	private float sectionWidth;
	private Vector2 mcStartPos;
	private Vector2 dragStartPos;
	private float mcOldPos;
	private float speed;
	private float acc;
	/// <summary>
	/// The fraction of speed kept after one second of auto scrolling.
	/// </summary>
	private float FRICTION;
	public pumpkin.display.MovieClip mcSelectedFlare;
	private pumpkin.display.MovieClip fakeMcMinus;
	private pumpkin.display.MovieClip fakeMcPlus;
	/// <summary>
	/// Up to five recent x positions and their times, used to work out the fling speed on release.
	/// </summary>
	private System.Collections.Generic.List<float> oldPos;
	private System.Collections.Generic.List<float> oldPosTime;
	
	public virtual void Awake() {
		FRICTION = 0.2f;
		state = "idle";
	}
	
	public virtual void Start() {
	}
	
	public virtual void init(CreatureCreator _creator, string _type, Vector2 _pos) {
		creator = _creator;
		type = _type;
		mcHomePos = _pos;
		mc = new pumpkin.display.DisplayObjectContainer();
		mc.x = mcHomePos.x;
		mc.y = mcHomePos.y;
		createCreatureParts(_type);
		// The random part is placed straight away without a tween, and then the whole strip fades
		// in.
		partId = UnityEngine.Random.Range(0, creatureParts.Count);
		hardSnapMcPos(0);
		setPartsAlpha();
		mc.alpha = 0;
		pumpkin.tweener.Tweener.addTween(mc, new Boo.Lang.Hash {{"time", 0.5f}, {"alpha", 1}, {"transition", "linear"}});
	}
	
	public virtual void createFlare() {
		mcSelectedFlare = new pumpkin.display.MovieClip("fla/peekaboo.swf:McFlareAnim");
		// The flare is a child of mc, so subtracting mc.x keeps it at a fixed offset from the home
		// position however far the strip has scrolled.
		mcSelectedFlare.x = -mc.x + mcHomePos.x + -272;
		mcSelectedFlare.y = (float)(-getHeight() / 2 + -152);
		mcSelectedFlare.scaleX = 0.4f;
		mcSelectedFlare.scaleY = 0.4f;
		mcSelectedFlare.alpha = 0.7f;
		mc.addChildAt(mcSelectedFlare, 0);
		pumpkin.tweener.Tweener.addTween(mcSelectedFlare, new Boo.Lang.Hash {{"time", 1}, {"alpha", 0}, {"transition", "linear"}}).OnComplete(onFlareAnimDone);
	}
	
	private void onFlareAnimDone() {
		mc.removeChild(mcSelectedFlare);
		mcSelectedFlare = null;
	}
	
	private void createCreatureParts(string _type) {
		creatureParts = new System.Collections.Generic.List<CreaturePart>();
		var allPartsLooped = false;
		// Takes one clip per frame, starting at the frame labelled _type. It stops at the last
		// frame or before a frame with another non-empty label, so labels at frames 10 and 14 give
		// four parts.
		while (!allPartsLooped) {
			var id = creatureParts.Count;
			var movie = new pumpkin.display.MovieClip("fla/peekaboo.swf:McCreaturePartsAll");
			movie.gotoAndStop(_type);
			movie.gotoAndStop(movie.currentFrame + id);
			movie.x = (float)(id * Constants.CC_CREATURE_ITEM_WIDTH);
			var movieId = movie.currentFrame - 1;
			var part = new CreaturePart(movie, movieId);
			creatureParts.Add(part);
			mc.addChild(movie);
			if (movie.currentFrame == movie.totalFrames) {
				allPartsLooped = true;
			} else {
				// Looks at the next frame's label, then steps back so the clip keeps showing its
				// own part.
				movie.gotoAndStop(movie.currentFrame + 1);
				if (movie.currentLabel != string.Empty && movie.currentLabel != _type) allPartsLooped = true;
				movie.gotoAndStop(movie.currentFrame - 1);
			}
		}
		// Extra copies of the last part at slot -1 and the first part at slot Count make the
		// wrap-around edges show the right neighbours.
		fakeMcMinus = createFakePart(_type, creatureParts.Count - 1, -1);
		fakeMcPlus = createFakePart(_type, 0, creatureParts.Count);
		sectionWidth = (float)(creatureParts.Count * Constants.CC_CREATURE_ITEM_WIDTH);
	}
	
	private pumpkin.display.MovieClip createFakePart(string _type, int _id, int _posIndex) {
		var movie = new pumpkin.display.MovieClip("fla/peekaboo.swf:McCreaturePartsAll");
		movie.gotoAndStop(_type);
		movie.gotoAndStop(movie.currentFrame + _id);
		movie.x = (float)(_posIndex * Constants.CC_CREATURE_ITEM_WIDTH);
		mc.addChild(movie);
		return movie;
	}
	
	private void setPartId() {
		// With a width of 100, an offset of -230 gives 2. An offset of +60 rounds to -1 and wraps
		// to Count-1.
		partId = (int)-Mathf.Round((float)((mc.x - mcHomePos.x) / Constants.CC_CREATURE_ITEM_WIDTH));
		if (partId < 0) partId += creatureParts.Count;
		else if (partId >= creatureParts.Count) partId -= creatureParts.Count;
	}
	
	/// <summary>
	/// Tries each part from the current one onward, wrapping around, until the creator reports a
	/// valid creature. If none is valid, partId is left at the last part tried.
	/// </summary>
	private void setNextValidPartId() {
		setPartId();
		int tempPartId = partId;
		for (var i = 0; i < creatureParts.Count; i++) {
			partId = tempPartId + i;
			if (partId >= creatureParts.Count) partId -= creatureParts.Count;
			creator.validateCreature();
			if (creator.valid) return;
		}
	}
	
	public virtual double getHeight() {
		// Refreshes partId from the current scroll position before reading the height.
		setPartId();
		return creatureParts[partId].height;
	}
	public virtual bool getHasHole() { return creatureParts[partId].hasHole; }
	public virtual bool getIsNarrow() { return creatureParts[partId].isNarrow; }
	
	public virtual void onPressed() {
		if (state != "snapping") {
			if (state != "auto_scrolling") SoundHub.playSound("klods");
		}
		// Restarts the speed samples from the current position.
		oldPos = new System.Collections.Generic.List<float>(new float[]{mc.x});
		oldPosTime = new System.Collections.Generic.List<float>(new float[]{Time.realtimeSinceStartup});
		mcStartPos = new Vector2(mc.x, mc.y);
		dragStartPos = new Vector2(mc.parent.mouseX, mc.parent.mouseY);
		mcOldPos = mc.x;
		state = "dragging";
	}
	
	public virtual void onReleased() {
		float newMean = 0;
		float newTimeMean = 0;
		int i;
		// Speed is the current x minus the mean sampled x, divided by the time since the mean
		// sample time. A mean of 100 at 1.0s with x=160 at 1.1s gives 600.
		for (i = 0; i < oldPos.Count; i++) {
			newMean += oldPos[i];
			newTimeMean += oldPosTime[i];
		}
		newMean /= oldPos.Count;
		newTimeMean /= oldPosTime.Count;
		float time = Time.realtimeSinceStartup - newTimeMean;
		speed = (mc.x - newMean) / time;
		setPartId();
		startAutoScrolling();
	}
	
	public virtual void stopShuffling() {
		state = "auto_scrolling";
		// Only the first part type is checked against creature validation.
		if (type == Constants.CREATURE_PART_TYPES[0]) setNextValidPartId();
		else setPartId();
		snapMcPos();
		mc.updateFrame(null);
	}
	
	private void startAutoScrolling() {
		state = "auto_scrolling";
	}
	
	private void snapMcPos() {
		double destX = mcHomePos.x - partId * Constants.CC_CREATURE_ITEM_WIDTH;
		// The tween ends in onSnapPosDone, which sets the state back to idle.
		pumpkin.tweener.Tweener.addTween(mc, new Boo.Lang.Hash {{"time", 0.25f}, {"x", destX}, {"transition", "easeOutSine"}}).OnComplete(onSnapPosDone);
		state = "snapping";
	}
	
	private void hardSnapMcPos(float _offset) {
		var destX = mcHomePos.x - partId * Constants.CC_CREATURE_ITEM_WIDTH + _offset;
		mc.x = (float)destX;
	}
	
	private void onSnapPosDone() {
		SoundHub.playSound("klods");
		setPartsAlpha();
		state = "idle";
	}
	
	public virtual void showNextPart(bool _validate) {
		partId++;
		// Wraps back to the first part. With _validate, it then moves on to the first part that
		// gives a valid creature, or to the last part tried.
		if (partId >= creatureParts.Count) partId = 0;
		if (_validate) {
			var tempPartId = partId;
			for (var i = 0; i < creatureParts.Count; i++) {
				partId = tempPartId + i;
				if (partId >= creatureParts.Count) partId -= creatureParts.Count;
				if (creator.getCreatureValidation()) {
					break;
				}
			}
		}
		hardSnapMcPos(0);
		setPartsAlpha();
		creatureParts[partId].doPopAnim();
	}
	
	public virtual void showReaction() {
		creatureParts[partId].showReaction();
	}
	
	private void checkMcCyclePos() {
		// Keeps the offset within (-sectionWidth + w/2, w/2]. With four parts of width 100, an
		// offset of -360 becomes 40.
		if (mc.x - mcHomePos.x < -sectionWidth + Constants.CC_CREATURE_ITEM_WIDTH / 2) mc.x += sectionWidth;
		else if (mc.x - mcHomePos.x > Constants.CC_CREATURE_ITEM_WIDTH / 2) mc.x -= sectionWidth;
	}
	
	private void setPartsAlpha() {
		// The fractional slot now centred. Parts within 0.25 of a slot are opaque, then fade as
		// 1.5 - 2d, reaching 0 at 0.75, so a distance of 0.5 gives 0.5.
		float floatDestX = (float)(-(mc.x - mcHomePos.x) / Constants.CC_CREATURE_ITEM_WIDTH);
		for (var i = -1; i < creatureParts.Count + 1; i++) {
			float alpha = 1;
			var dist = Mathf.Abs(floatDestX - i);
			if (dist > 0.25f) alpha = Mathf.Max(0, 1.5f - dist * 2);
			if (i == -1) fakeMcMinus.alpha = alpha;
			else if (i < creatureParts.Count) creatureParts[i].mc.alpha = alpha;
			else fakeMcPlus.alpha = alpha;
		}
	}

	public virtual void kill() {
	}
	
	public virtual void Update() {
		var dt = Time.deltaTime;
		switch(state) {
			case "idle":
				creatureParts[partId].mc.updateFrame(null);
				break;
			case "dragging":				
				var menuSize = creator.main.scaledContentOffset;
				// The strip follows the pointer only inside the band between the menu offsets and
				// between y 0 and 768. Leaving that band counts as a release.
				if (mc.parent.mouseX > menuSize && mc.parent.mouseX < Constants.SCENE_WIDTH - menuSize && mc.parent.mouseY > 0 && mc.parent.mouseY < 768) {
					oldPos.Add(mc.x);
					oldPosTime.Add(Time.realtimeSinceStartup);
					if (oldPos.Count > 5) {
						oldPos.RemoveAt(0);
						oldPosTime.RemoveAt(0);
					}
					mcOldPos = mc.x;
					Vector2 dPos = new Vector2(mc.parent.mouseX - dragStartPos.x, mc.parent.mouseY - dragStartPos.y);
					mc.x = mcStartPos.x + dPos.x;
					mc.updateFrame(null);
					checkMcCyclePos();
					setPartsAlpha();
				}
				else onReleased();
				break;
			case "snapping":
				setPartsAlpha();
				break;
			case "auto_scrolling":
				// Multiplying by FRICTION^dt makes the slowdown independent of frame rate. With
				// 0.2, one second leaves 20% of the speed.
				speed *= Mathf.Pow(FRICTION, dt);
				mc.x += speed * dt;
				mc.updateFrame(null);
				checkMcCyclePos();
				// Below 200 the strip snaps to the nearest slot, which moves the state on to
				// snapping.
				if (Mathf.Abs(speed) < 200) {
					if (speed >= -200 && speed <= 200) {
						setPartId();
						snapMcPos();
					}
				}
				setPartsAlpha();
				break;
			case "shuffling":
				// Acceleration drifts at random, and speed is clamped to between MAX minus
				// VARIATION and MAX. Acceleration is reset to zero whenever a limit is hit.
				acc += UnityEngine.Random.Range(-50, 50) * dt;
				speed += acc;
				if (speed > Constants.CREATURE_SECTION_SPEED_MAX) {
					speed = Constants.CREATURE_SECTION_SPEED_MAX;
					acc = 0;
				} else if (speed < Constants.CREATURE_SECTION_SPEED_MAX - Constants.CREATURE_SECTION_SPEED_VARIATION) {
					speed = Constants.CREATURE_SECTION_SPEED_MAX - Constants.CREATURE_SECTION_SPEED_VARIATION;
					acc = 0;
				}
				mc.x += speed * dt;
				mc.updateFrame(null);
				checkMcCyclePos();
				setPartsAlpha();
				break;
		}
	}

	public virtual void Main() {}
}
