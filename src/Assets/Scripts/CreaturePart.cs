/*
 * Wraps one part clip from the shared parts clip with its stacking height and fit flags, and plays
 * scale animations on it: a pop that grows, shrinks and then hides the clip, and a bounce reaction
 * that cancels a running pop.
 */
using System;
using UnityEngine;
using Hash = Boo.Lang.Hash;

[Serializable]
public class CreaturePart
{
	public CreaturePart(pumpkin.display.DisplayObjectContainer _mc, int _id)
	{
		mc = _mc;
		height = mc.height - 15;
		// Height is reduced by 15 and rounded to a multiple of 30: a clip 100 high gives 85, then
		// 2.83 rounds to 3, so 90.
		height = Mathf.Round((float)(height / 30)) * 30;
		// _id must be 0 to 19, the length of both flag tables.
		hasHole = Constants.CREATURE_PART_HASHOLE[_id];
		isNarrow = Constants.CREATURE_PART_ISNARROW[_id];
		isTweening = false;
	}

	virtual public void doPopAnim()
	{
		mc.visible = true;
		mc.scaleX = 0.7f;
		mc.scaleY = 0.7f;
		pumpkin.tweener.Tweener.addTween(mc, new Hash { { "time", 0.5f }, { "scaleX", 1.2f }, { "scaleY", 1.2f }, { "transition", "easeOutQuad" } }).OnComplete(onPopAnimKey);
		isTweening = true;
		mc.updateFrame(null);
	}

	virtual public void onPopAnimKey()
	{
		pumpkin.tweener.Tweener.addTween(mc, new Hash { { "time", 0.5f }, { "scaleX", 0.9f }, { "scaleY", 0.9f }, { "transition", "easeInQuad" } }).OnComplete(onPopAnimDone);
		mc.updateFrame(null);
	}

	virtual public void onPopAnimDone()
	{
		isTweening = false;
		mc.visible = false;
	}

	virtual public void showReaction()
	{
		if (isTweening)
		{
			pumpkin.tweener.Tweener.removeTweens(mc);
		}
		mc.visible = true;
		mc.scaleX = 0.5f;
		mc.scaleY = 0.5f;
		pumpkin.tweener.Tweener.addTween(mc, new Hash { { "time", 0.25f }, { "scaleX", 1 }, { "scaleY", 1 }, { "transition", "easeOutBounce" } });
		mc.updateFrame(null);
	}

	public pumpkin.display.DisplayObjectContainer mc;
	public double height;
	public bool hasHole;
	public bool isNarrow;
	private bool isTweening;
}
