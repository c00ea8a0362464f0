/*
 * Builds a display-only creature from three given part ids inside a supplied container, plays the
 * jump animation once, and returns to idle when the first part reaches the matching done label. It
 * has no input handling or random animations; CreatureCreator uses it to show the finished
 * creature.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CreatedCreature : MonoBehaviour
{
	virtual public void Awake()
	{
		state = "initializing";
		animLabel = string.Empty;
	}

	virtual public void Start()
	{
	}

	virtual public void init(int _partId0, int _partId1, int _partId2, pumpkin.display.DisplayObjectContainer _mcCreature)
	{
		mcCreature = _mcCreature;
		animTypes = new System.Collections.Generic.List<string>();
		animTypes.Add("jump");
		animTypes.Add("jiggle");
		animTypes.Add("4jumps");
		createCreature(_partId0, _partId1, _partId2);
		state = "idle";
		playAnim("jump");
	}

	private void createCreature(int _partId0, int _partId1, int _partId2)
	{
		parts = new System.Collections.Generic.List<pumpkin.display.MovieClip>();
		List<int> partIds = new System.Collections.Generic.List<int>(new int[]
	    {
	        _partId0,
	        _partId1,
	        _partId2
	    });
		double partOffset = 0;
		// Parts are stacked in feet, bodies, heads order, and each part's y is minus the summed
		// rounded heights of the parts below it. For example, feet 90 and body 120 put the head at
		// y -210.
		for (int i = 0; i < Constants.CREATURE_PART_TYPES.Count; i++)
		{
			int partId = partIds[i];
			pumpkin.display.MovieClip mcPart = new pumpkin.display.MovieClip("fla/peekaboo.swf:McCreature" + Constants.CREATURE_PART_TYPES[i]);
			mcPart.gotoAndStop("idle");
			parts.Add(mcPart);
			pumpkin.display.MovieClip mcHolder = mcPart.getChildByName("mcHolder") as pumpkin.display.MovieClip;
			pumpkin.display.MovieClip mcDummy = mcHolder.getChildByName("mcDummy") as pumpkin.display.MovieClip;
			mcDummy.visible = false;
			pumpkin.display.MovieClip mcPartAll = new pumpkin.display.MovieClip("fla/peekaboo.swf:McCreaturePartsAll");
			// Jumps to the type's label, then partId frames further, so partId 0 is the label's
			// own frame; the resulting zero-based frame selects the flags in Constants.
			mcPartAll.gotoAndStop(Constants.CREATURE_PART_TYPES[i]);
			mcPartAll.gotoAndStop(mcPartAll.currentFrame + partId);
			mcPartAll.y = (float)(-partOffset);
			CreaturePart part = new CreaturePart(mcPartAll, mcPartAll.currentFrame - 1);
			partOffset += part.height;
			mcHolder.addChild(mcPartAll);
			mcCreature.addChild(mcPart);
			mcPart.updateFrame(null);
		}
	}

	private void playAnim(string _label)
	{
		state = "animating";
		gotoAndPlay(_label);
	}

	private void gotoAndPlay(string _label)
	{
		animLabel = _label;
		for (int i = 0; i < parts.Count; i++)
		{
			parts[i].gotoAndPlay(animLabel);
		}
	}

	private void stopAnim()
	{
		state = "idle";
		gotoAndStop("idle");
	}

	private void gotoAndStop(string _label)
	{
		animLabel = string.Empty;
		for (int i = 0; i < parts.Count; i++)
		{
			parts[i].gotoAndStop(_label);
		}
	}

	private void animDone()
	{
		stopAnim();
	}

	virtual public void kill()
	{
		for (int i = 0; i < parts.Count; i++)
		{
			mcCreature.removeChild(parts[i]);
		}
	}

	virtual public void Update()
	{
		if (state == "initializing" || state == "idle")
		{
			return;
		}
		else if (state == "animating")
		{
			// Only the first part's label is checked, so all parts are expected to reach the done
			// label together; reaching it stops every part on idle.
			if (parts[0].currentLabel == animLabel + " done")
			{
				animDone();
			}
		}
	}

	private pumpkin.display.DisplayObjectContainer mcCreature;
	private List<pumpkin.display.MovieClip> parts;
	private string state;
	private string animLabel;
	private List<string> animTypes;
}
