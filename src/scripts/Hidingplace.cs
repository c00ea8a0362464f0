/*
 * Makes one hiding-place clip draggable so that the guest placed in it can be uncovered. Pressing
 * starts a drag when dragAllowed is set. Update then moves the clip after the pointer with a
 * damped offset, fades its shadow, and calls the Level's guestFound once the clip is 150 units
 * from home. Releasing, or leaving the play area, tweens the clip back home with an elastic ease.
 * A clip with more than one frame is treated as a window with "open" and "close" labels.
 */
using UnityEngine;
using System;
using System.Collections;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;
using pumpkin.tweener;

[Serializable]
public class Hidingplace : MonoBehaviour
{
	
	private Level level;
	public MovieClip mc;
	public MovieClip mcShadow;
	
	private bool hasWindow;
	
	private string state;
	public Vector2 homePos;
	private Vector2 dragStartPos;
	/// <summary>
	/// Child index restored after returning, because a drag moves the clip to the top.
	/// </summary>
	private int homeDepth;
	public Vector2 foundPos;
	private float pressStartTime;
	
	/// <summary>
	/// -1 means no guest; addGuest sets 0 or above.
	/// </summary>
	private int guestType;
	private bool guestIsFound;
	public bool dragAllowed;
	
	
	public void Awake()
	{
		guestType = -1;
		guestIsFound = false;
		dragAllowed = false;
		state = "idle";
	}
	
	
	public void Start()
	{
	}
	
	
	public void init(Level _level, MovieClip _mc, MovieClip _mcShadow, Vector2 _foundPos)
	{
		level = _level;
		mc = _mc;
		mcShadow = _mcShadow;
		foundPos = _foundPos;
		hasWindow = mc.totalFrames > 1;
		homePos = new Vector2(mc.x, mc.y);
		if(hasWindow)
			initWindow();
		mc.addEventListener(MouseEvent.MOUSE_DOWN, e => onPressed(e as MouseEvent));
	}
	
	
	private void initWindow()
	{
		mc.gotoAndStop("open");
	}
	
	
	public void setHomeDepth(int _homeDepth)
	{
		homeDepth = _homeDepth;
	}
	
	
	public void addGuest(int _type)
	{
		guestType = _type;
	}
	
	
	private void guestFound()
	{
		guestIsFound = true;
		level.guestFound(this);
	}
	
	
	/// <summary>
	/// Acts only during a drag; it plays the release sound here and passes null, so onReleased does
	/// not play a second one.
	/// </summary>
	public void autoRelease(bool _playSound)
	{
		if(state == "dragging")
		{
			if(_playSound)
				if(guestType >= 0 && guestIsFound)
					SoundHub.playSound("dragreleased_found_hidingplace");
				else
					SoundHub.playSound("dragreleased_not_hidingplace");
			onReleased(null);
		}
	}
	
	
	private void onPressed(MouseEvent e)
	{		
		if(dragAllowed)
		{
			// A new press during the return tween cancels it, so the drag takes over from where
			// the clip is now.
			if (state == "returning")
				Tweener.removeTweens(mc);
			SoundHub.playSound("pop");
			pressStartTime = Time.realtimeSinceStartup;
			level.onHidingplaceDragStart();
			dragStartPos = new Vector2(mc.parent.mouseX, mc.parent.mouseY);
			state = "dragging";
			mc.parent.setChildIndex(mc, mc.parent.numChildren-1);
			// The release listener goes on the whole game clip, so letting go anywhere ends the
			// drag, not only over the hiding place.
			level.game.mc.addEventListener(MouseEvent.MOUSE_UP, onReleasedEvent);
			if(hasWindow)
				mc.gotoAndPlay("open");
		}
	}
	
	
	private void onReleasedEvent(CEvent e)
	{
		onReleased(e as MouseEvent);
	}
	
	
	private void onReleased(MouseEvent e)
	{		
		// closed hidingplace clicked once
		if(e != null)
			if(guestType >= 0 && guestIsFound)
				SoundHub.playSound("dragreleased_found_hidingplace");
			else
				SoundHub.playSound("dragreleased_not_hidingplace");
		Vector2 distanceDragged = new Vector2(mc.x-homePos.x, mc.y-homePos.y);
		float distanceDraggedMagnitude = distanceDragged.magnitude;
		
		// A tap is under 0.5 seconds with the clip less than 20 units from home; it then gets a
		// 20-unit jolt in a random direction before springing back.
		bool isTap = (Time.realtimeSinceStartup-pressStartTime)<0.5f && distanceDraggedMagnitude < 20;
		level.onHidingplaceDragEnd(isTap);
		level.game.mc.removeEventListener(MouseEvent.MOUSE_UP, onReleasedEvent);
		
		// move randomly to simulate struggle
		if(isTap)
		{
			Vector2 randomAngle = UnityEngine.Random.insideUnitCircle;
			randomAngle.Normalize();
			randomAngle *= 20f;
			mc.x += randomAngle.x;
			mc.y += randomAngle.y;
		}
		
		Tweener.addTween(mcShadow, new Hashtable { { "time", 0.8f }, { "alpha", 1 }, { "transition", "easeOutElastic" } });
		Tweener.addTween(mc, new Hashtable { { "time", 0.8f },
				               { "x", homePos.x },
				               { "y", homePos.y },
				               { "transition", "easeOutElastic" } }).OnComplete(onReturningDone);
		if(hasWindow)
			mc.gotoAndPlay("close");
		state = "returning";
	}
	
	
	private void onReturningDone()
	{
		mc.parent.setChildIndex(mc, homeDepth);
		state = "idle";
	}
	
	
	public void kill()
	{
	}
	
	
	public void Update()
	{
		switch(state)
		{
			case "idle":
				if(hasWindow && mc.currentLabel == "open")
					mc.stop();
				break;
			case "returning":
				mc.updateFrame(null);
				if(hasWindow && mc.currentLabel == "open")
					mc.stop();
				break;
			case "dragging":
				// Dragging the pointer outside the horizontal content band or below 0 or at 768
				// and above ends the drag as if released.
				int mcOffset = level.game.main.scaledContentOffset;
				if(mc.parent.mouseX <= mcOffset || mc.parent.mouseX >= Constants.SCENE_WIDTH-mcOffset ||
				   mc.parent.mouseY <= 0 || !(mc.parent.mouseY < 768))
				{
					autoRelease(true);
					break;
				}
				
				// drag window outside while button down
				Vector2 curPos = new Vector2(mc.parent.mouseX-dragStartPos.x, mc.parent.mouseY-dragStartPos.y);
				float maxMagnitude = 500;
				float dragWindowMove = Mathf.Min(maxMagnitude, curPos.magnitude);
				float dragRatio = Mathf.Min(curPos.magnitude, maxMagnitude)/maxMagnitude;
				float dragBias = dragWindowMove-dragRatio*dragRatio*300;
				curPos.Normalize();
				curPos.Scale(new Vector2(dragBias, dragBias));
				mc.x = homePos.x+curPos.x;
				mc.y = homePos.y+curPos.y;
				float dragDistance = curPos.magnitude;
				// The shadow fades out in a straight line, from full at home to nothing at 150
				// units.
				mcShadow.alpha = Mathf.Max(Mathf.Min(1-dragDistance/150, 1), 0);
				
				// animal hidden?
				if(guestType >= 0 && !guestIsFound)
					if(dragDistance >= 150)
						guestFound();
				
				if(hasWindow && mc.currentLabel == "close")
					mc.stop();
				break;
		}
	}
	
}
