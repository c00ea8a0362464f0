/*
 * Builds an interactive creature from the part ids stored for creatureId in Globals.CREATURES,
 * using the same stacking as CreatedCreature. While idle it plays one of three animations at
 * random, either on a mouse press on its container or by chance each frame. It returns to idle
 * when the first part reaches that animation's done label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class Creature : MonoBehaviour
{
	virtual public void Awake()
	{
		state = "initializing";
		animLabel = string.Empty;
	}

	virtual public void Start()
	{
	}

	virtual public void init(int _creatureId, pumpkin.display.DisplayObjectContainer _mcCreature)
	{
		creatureId = _creatureId;
		mcCreature = _mcCreature;
		animTypes = new System.Collections.Generic.List<string>();
		animTypes.Add("jump");
		animTypes.Add("jiggle");
		animTypes.Add("4jumps");
		createCreature();
		state = "idle";
	}

	private void createCreature()
	{
		// Out-of-range ids build nothing and register no click listener.
		if (Globals.CREATURES.Count > creatureId)
		{
			parts = new System.Collections.Generic.List<pumpkin.display.MovieClip>();
			double partOffset = 0;
			for (int i = 0; i < Constants.CREATURE_PART_TYPES.Count; i++)
			{
				int partId = Globals.CREATURES[creatureId][i];
				pumpkin.display.MovieClip mcPart = new pumpkin.display.MovieClip("fla/peekaboo.swf:McCreature" + Constants.CREATURE_PART_TYPES[i]);
				mcPart.gotoAndStop("idle");
				parts.Add(mcPart);
				pumpkin.display.MovieClip mcHolder = mcPart.getChildByName("mcHolder") as pumpkin.display.MovieClip;
				pumpkin.display.MovieClip mcDummy = mcHolder.getChildByName("mcDummy") as pumpkin.display.MovieClip;
				mcDummy.visible = false;
				pumpkin.display.MovieClip mcPartAll = new pumpkin.display.MovieClip("fla/peekaboo.swf:McCreaturePartsAll");
				mcPartAll.gotoAndStop(Constants.CREATURE_PART_TYPES[i]);
				// partId counts frames from the part type's label, so its zero-based frame indexes
				// the Constants flag tables inside CreaturePart.
				mcPartAll.gotoAndStop(mcPartAll.currentFrame + partId);
				mcPartAll.y = (float)(-partOffset);
				CreaturePart part = new CreaturePart(mcPartAll, mcPartAll.currentFrame - 1);
				partOffset += part.height;
				mcHolder.addChild(mcPartAll);
				mcCreature.addChild(mcPart);
				mcPart.y = 1;
				mcPart.updateFrame(null);
			}
			// Presses are ignored unless the creature is idle, so an animation is never restarted
			// midway.
			mcCreature.addEventListener(pumpkin.events.MouseEvent.MOUSE_DOWN, e => onClick((pumpkin.events.MouseEvent)e));
		}
	}

	private void onClick(pumpkin.events.MouseEvent e)
	{
		if (state == "idle")
		{
			playRandomAnim();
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

	private void playRandomAnim()
	{
		// The int overload excludes the maximum, giving 0, 1 or 2 with equal odds.
		int rdmIntVal = Random.Range(0, animTypes.Count);
		playAnim(animTypes[rdmIntVal]);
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
		float sec = Time.deltaTime;
		if (state == "initializing")
		{
			return;
		}
		else if (state == "idle")
		{
			// The chance per frame scales with frame time, giving about one idle animation every
			// four seconds on average; at 60 frames per second each frame has about a 0.42 percent
			// chance.
			if (Random.value < (0.25f * sec))
			{
				playRandomAnim();
			}
		}
		else if (state == "animating")
		{
			if (parts[0].currentLabel == animLabel + " done")
			{
				animDone();
			}
		}
	}

	private pumpkin.display.DisplayObjectContainer mcCreature;
	private int creatureId;
	private List<pumpkin.display.MovieClip> parts;
	private string state;
	private string animLabel;
	private List<string> animTypes;
}
