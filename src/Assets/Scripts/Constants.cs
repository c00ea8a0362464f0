/*
 * Holds static tuning values and lookup tables shared by the creature and confetti scripts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Constants : MonoBehaviour
{
	/// <summary>
	/// Order is feet, bodies, heads. Each index is a section index in CreatureCreator and a part
	/// slot in the creature builders, and the names form part of the clip names and frame labels
	/// they use.
	/// </summary>
	[System.NonSerialized]
	public static List<string> CREATURE_PART_TYPES = new System.Collections.Generic.List<string>(new string[]
	        {
	            "feet",
	            "bodies",
	            "heads"
	        });
	/// <summary>
	/// Indexed by the zero-based frame of a part in the shared parts clip, as passed by
	/// CreaturePart. Both flag tables hold 20 entries, so ids 0 to 19 are the valid range.
	/// </summary>
	[System.NonSerialized]
	public static List<bool> CREATURE_PART_HASHOLE = new System.Collections.Generic.List<bool>(new bool[]
	        {
	            false,
	            false,
	            false,
	            false,
	            false,
	            false,
	            false,
	            true,
	            true,
	            true,
	            false,
	            false,
	            false,
	            false,
	            false,
	            false,
	            false,
	            true,
	            true,
	            true
	        });
	[System.NonSerialized]
	public static List<bool> CREATURE_PART_ISNARROW = new System.Collections.Generic.List<bool>(new bool[]
	        {
	            false,
	            false,
	            false,
	            false,
	            false,
	            false,
	            false,
	            false,
	            false,
	            false,
	            true,
	            true,
	            true,
	            true,
	            true,
	            false,
	            false,
	            false,
	            false,
	            false
	        });
	/// <summary>
	/// Vertical offsets of each section above the creator's home position, parallel to
	/// CREATURE_PART_TYPES; with home y 700, heads start at y 330.
	/// </summary>
	[System.NonSerialized]
	public static List<int> CREATURE_PART_OFFSETS = new System.Collections.Generic.List<int>(new int[]
	        {
	            0,
	            160,
	            370
	        });
	[System.NonSerialized]
	public static double CC_CREATURE_ITEM_WIDTH = 500;
	[System.NonSerialized]
	public static int NB_CREATURES = 7;
	[System.NonSerialized]
	public static float CREATURE_SECTION_SPEED_VARIATION;
	[System.NonSerialized]
	public static float CREATURE_SECTION_SPEED_MAX = -1000;
	/// <summary>
	/// Seconds between the starts of popping rounds; POP_OFFSET_TIME is the gap between sections
	/// within a round.
	/// </summary>
	[System.NonSerialized]
	public static float CREATURE_SECTION_POP_DELAY = 1;
	[System.NonSerialized]
	public static float CREATURE_SECTION_POP_OFFSET_TIME = 0.1f;
	[System.NonSerialized]
	public static float INTRO_FRAME_RATE = 30f;
	[System.NonSerialized]
	public static float TUTORIAL_DELAY = 10;
	[System.NonSerialized]
	public static int SCENE_WIDTH = 1364;
	[System.NonSerialized]
	public static int MAX_LEVELS = 3;

	virtual public void Main()
	{
	}
}
