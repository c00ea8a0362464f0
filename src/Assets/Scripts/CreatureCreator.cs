/*
 * Runs the creature-building screen. init stacks three CreatureSection components from homePos,
 * then after half a second listens for presses and starts popping, where Update cycles each
 * unlocked section through parts on a timer and eases their positions. Each press locks the
 * highest unlocked section, heads first. The last press starts onCreationDone, which closes the
 * gaps, shows a CreatedCreature built from the chosen part ids and after three seconds passes
 * those ids to main.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Hash = Boo.Lang.Hash;

[Serializable]
public class CreatureCreator : MonoBehaviour
{
	virtual public void Awake()
	{
		initialized = false;
		state = "idle";
	}

	virtual public void Start()
	{
	}

	/// <summary>
	/// A coroutine, so none of its body runs unless it is started with StartCoroutine.
	/// </summary>
	virtual public IEnumerator init(Main _main)
	{
		main = _main;
		mc = new pumpkin.display.MovieClip("fla/peekaboo.swf:McCreatureCreator");
		mcSectionSeperator = mc.getChildByName("mcSectionSeperator") as pumpkin.display.DisplayObjectContainer;
		mcSectionSeperator.x = 0;
		mcSectionSeperator.alpha = 0;
		mcSectionSeperator.scaleX = Constants.SCENE_WIDTH / mcSectionSeperator.width;
		mcFlare = new pumpkin.display.MovieClip("fla/peekaboo.swf:McFlareAnim");
		mcFlare.visible = false;
		mcFlare.stop();
		mc.addChild(mcFlare);
		goSections = new GameObject("goSectionsHolder");
		sections = new System.Collections.Generic.List<CreatureSection>();
		homePos = new Vector2(682, 700);
		for (int i = 0; i < Constants.CREATURE_PART_TYPES.Count; i++)
		{
			addSection(Constants.CREATURE_PART_TYPES[i], new Vector2(homePos.x, homePos.y - Constants.CREATURE_PART_OFFSETS[i]));
		}
		mcCreatedCreature = mc.getChildByName("mcCreatedCreature") as pumpkin.display.DisplayObjectContainer;
		mcCreatedCreature.removeChildAt(0);
		mcCreatedCreature.visible = false;
		mcCreatedCreature.x = homePos.x;
		mcCreatedCreature.y = homePos.y;
		mc.setChildIndex(mcCreatedCreature, mc.numChildren - 1);
		// Presses lock sections from the top index down, starting with heads at 2.
		nextSectionId = Constants.CREATURE_PART_TYPES.Count - 1;
		initialized = true;
		seperateSections = true;
		// Listening starts only after this delay, so presses during the first half second are not
		// counted.
		yield return new WaitForSeconds(0.5f);
		main.contentHolder.addEventListener(pumpkin.events.MouseEvent.MOUSE_DOWN, onPressedEvent);
		startPopping();
	}

	private void addSection(string _type, Vector2 _pos)
	{
		CreatureSection script = ((CreatureSection)(goSections.AddComponent(typeof(CreatureSection))));
		script.init(this, _type, _pos);
		mc.addChild(script.mc);
		sections.Add(script);
	}

	private void startPopping()
	{
		state = "popping";
		curPopSectionId = 0;
		placeSectionsY(false);
		nextPopTime = Time.realtimeSinceStartup + Constants.CREATURE_SECTION_POP_DELAY;
		curPopTimeStart = nextPopTime;
	}

	private void showNextPart()
	{
		// Cycles downward through the unlocked sections and wraps from 0 back to nextSectionId, so
		// the 0 set by startPopping makes the first pop hit the highest one.
		curPopSectionId--;
		if (curPopSectionId == -1)
		{
			curPopSectionId = nextSectionId;
		}
		// The flag is true once only section 0 is left unlocked.
		sections[curPopSectionId].showNextPart(nextSectionId == 0);
		bool isNextTime = true;
		// Runs at least once and repeats while the new time is already past, so a long frame skips
		// missed slots instead of popping a burst. For a round starting at T: heads at T, bodies
		// at T+0.1, feet at T+0.2, next round at T+1.
		while (isNextTime || nextPopTime < Time.realtimeSinceStartup)
		{
			isNextTime = false;
			if (curPopSectionId == 0)
			{
				nextPopTime = curPopTimeStart + Constants.CREATURE_SECTION_POP_DELAY;
				curPopTimeStart = nextPopTime;
			}
			else
			{
				nextPopTime += Constants.CREATURE_SECTION_POP_OFFSET_TIME;
			}
		}
		print("Nextpoptime: " + nextPopTime);
	}

	/// <summary>
	/// Keeps section 0 fixed and moves sections 1 and 2 toward stacked targets above it, shifted by
	/// -40 and -80 while separated. Without animation the factor is 1, a direct jump; with it each
	/// frame covers 20 or 30 percent of the gap. Example: y0 700, height 120, section 1 at 600:
	/// target 580, padded 540, one step gives 588.
	/// </summary>
	virtual public void placeSectionsY(bool _animateIt)
	{
		double interPolVal = 1;
		float seperatePadding = 0;
		if (seperateSections)
		{
			seperatePadding = -40f;
		}
		double yTarget1 = sections[0].mc.y - sections[0].getHeight();
		if (sections[1].mc.y != yTarget1)
		{
			if (_animateIt)
			{
				if (yTarget1 > sections[1].mc.y)
				{
					interPolVal = 0.3f;
				}
				else
				{
					interPolVal = 0.2f;
				}
			}
			sections[1].mc.y = (float)(sections[1].mc.y + (((yTarget1 - sections[1].mc.y) + seperatePadding) * interPolVal));
		}
		if (seperateSections)
		{
			seperatePadding = -80f;
		}
		double yTarget2 = (sections[0].mc.y - sections[0].getHeight()) - sections[1].getHeight();
		if (sections[2].mc.y != yTarget2)
		{
			if (_animateIt)
			{
				if (yTarget2 > sections[2].mc.y)
				{
					interPolVal = 0.2f;
				}
				else
				{
					interPolVal = 0.3f;
				}
			}
			sections[2].mc.y = (float)(sections[2].mc.y + (((yTarget2 - sections[2].mc.y) + seperatePadding) * interPolVal));
		}
		// The separator starts at section 1 and is scaled to span the gap up to section 2.
		mcSectionSeperator.y = sections[1].mc.y;
		double seperatorHeight = sections[1].mc.y - sections[2].mc.y;
		mcSectionSeperator.scaleY = (float)(seperatorHeight / mcSectionSeperator.srcHeight);
		mcCreatedCreature.y = sections[0].mc.y;
	}

	private IEnumerator onCreationDone()
	{
		// Removing the listener first keeps further presses from driving nextSectionId below -1
		// and indexing sections with a negative id.
		main.contentHolder.removeEventListener(pumpkin.events.MouseEvent.MOUSE_DOWN, onPressedEvent);
		state = "done";
		yield return new WaitForSeconds(0.5f);
		// From here placeSectionsY, still run by Update in the done state, eases the sections
		// together without padding.
		seperateSections = false;
		yield return new WaitForSeconds(0.35f);
		SoundHub.playSound("all_3_found");
		mcSectionSeperator.visible = false;
		mcFlare.play();
		mcFlare.alpha = 0.7f;
		mcFlare.visible = true;
		for (int i = 0; i < sections.Count; i++)
		{
			sections[i].mc.visible = false;
		}
		displayNewCreature();
		yield return new WaitForSeconds(3);
		List<int> _partsIds = new System.Collections.Generic.List<int>(new int[]
	    {
	        sections[0].partId,
	        sections[1].partId,
	        sections[2].partId
	    });
		main.creatureCreationDone(_partsIds);
	}

	private void displayNewCreature()
	{
		goCreatedCreature = new GameObject("goCreatedCreature");
		CreatedCreature script = ((CreatedCreature)(goCreatedCreature.AddComponent(typeof(CreatedCreature))));
		script.init(sections[0].partId, sections[1].partId, sections[2].partId, mcCreatedCreature);
		// Scales up to 1.2 over 0.3 seconds, then the completion handler scales back to 1, a 0.6
		// second pop.
		pumpkin.tweener.Tweener.addTween(mcCreatedCreature, new Hash { { "time", 0.3f }, { "scaleX", 1.2f }, { "scaleY", 1.2f }, { "transition", "easeOutSine" } }).OnComplete(onCreatedCreatureScaleDone);
		mcCreatedCreature.visible = true;
	}

	private void onCreatedCreatureScaleDone()
	{
		pumpkin.tweener.Tweener.addTween(mcCreatedCreature, new Hash { { "time", 0.3f }, { "scaleX", 1 }, { "scaleY", 1 }, { "transition", "easeInSine" } });
	}

	private void onPressedEvent(pumpkin.events.CEvent e)
	{
		onPressed(e as pumpkin.events.MouseEvent);
	}

	private void onPressed(pumpkin.events.MouseEvent e)
	{
		SoundHub.playSound("klods");
		// The sound suffix counts presses: 1 for heads, up to 3 for feet.
		SoundHub.playSound("cc_part_selected_" + (3 - nextSectionId));
		sections[nextSectionId].showReaction();
		sections[nextSectionId].createFlare();
		nextSectionId--;
		if (nextSectionId == -1)
		{
			StartCoroutine(onCreationDone());
		}
	}

	virtual public bool getCreatureValidation()
	{
		// Invalid before init. Otherwise a creature fails only when one of the feet and body
		// sections has a hole and the other has a narrow part.
		bool isValid = false;
		if (initialized)
		{
			CreatureSection section0 = sections[0];
			CreatureSection section1 = sections[1];
			if (section0.getHasHole() && section1.getIsNarrow())
			{
				isValid = false;
			}
			else if (section0.getIsNarrow() && section1.getHasHole())
			{
				isValid = false;
			}
			else
			{
				isValid = true;
			}
		}
		return isValid;
	}

	virtual public void validateCreature()
	{
		valid = getCreatureValidation();
	}

	virtual public void kill()
	{
		main.contentHolder.removeEventListener(pumpkin.events.MouseEvent.MOUSE_DOWN, onPressedEvent);
		GameObject.DestroyImmediate(goSections);
		GameObject.DestroyImmediate(goCreatedCreature);
	}

	virtual public void Update()
	{
		if (state == "popping")
		{
			if (Time.realtimeSinceStartup >= nextPopTime)
			{
				showNextPart();
			}
			placeSectionsY(true);
		}
		else if (state == "done")
		{
			placeSectionsY(true);
		}
		validateCreature();
	}

	private pumpkin.display.MovieClip mcFlare;
	private pumpkin.display.DisplayObjectContainer mcCreatedCreature;
	public pumpkin.display.MovieClip mc;
	public pumpkin.display.DisplayObjectContainer mcSectionSeperator;
	private string state;
	private GameObject goSections;
	private GameObject goCreatedCreature;
	private List<CreatureSection> sections;
	private CreatureSection dragSection;
	private Vector2 homePos;
	public Main main;
	private bool initialized;
	public bool valid;
	private float curPopTimeStart;
	private float nextPopTime;
	private int curPopSectionId;
	private bool seperateSections;
	private int nextSectionId;
}
