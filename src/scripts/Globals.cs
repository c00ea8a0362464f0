/*
 * Static creature lists and an id counter; Game reads CREATURES.Count to fill the foreground
 * bushes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Globals : MonoBehaviour
{
	[NonSerialized]
	public static List<List<int>> CREATURES = new List<List<int>>();
	[NonSerialized]
	public static int NEXT_CREATURE_ID;
}
