/*
 * Spawns confetti scraps as components on one holder GameObject, at most one per frame and no more
 * often than every 0.02 seconds, until 250 exist. stop sets state 3 and records stopTime, which
 * each scrap reads in reset to decide when to leave.
 */
using System;
using UnityEngine;

[Serializable]
public class ConfettiShower : MonoBehaviour
{
	virtual public void Awake()
	{
		state = 0;
		STOP_DURATION = 3f;
		nbScraps = 0;
		lastScrapTime = 0;
	}

	virtual public void Start()
	{
	}

	virtual public void Update()
	{
		if (state == 1)
		{
			float sec = Time.deltaTime;
			lastScrapTime += sec;
			if (lastScrapTime >= scrapDelay)
			{
				lastScrapTime = 0;
				// Type ids cycle 0 to 4 across successive scraps.
				spawnScrap(nbScraps % 5);
				nbScraps++;
				if (nbScraps >= MAX_NB_SCRAPS)
				{
					state = 2;
				}
			}
		}
	}

	virtual public void init()
	{
		mc = new pumpkin.display.DisplayObjectContainer();
		goConfettiScraps = new GameObject("goConfettiScrapsHolder");
		state = 1;
	}

	private void spawnScrap(int _typeId)
	{
		ConfettiScrap script = ((ConfettiScrap)(goConfettiScraps.AddComponent(typeof(ConfettiScrap))));
		script.init(_typeId, this);
		mc.addChild(script.mc);
	}

	virtual public void stop()
	{
		// State 3 also halts any spawning that is still under way.
		state = 3;
		stopTime = Time.realtimeSinceStartup;
	}

	virtual public void kill()
	{
		GameObject.DestroyImmediate(goConfettiScraps);
	}

	public pumpkin.display.DisplayObjectContainer mc;
	private GameObject goConfettiScraps;
	private int MAX_NB_SCRAPS = 250;
	private int nbScraps;
	private float scrapDelay = 0.02f;
	private float lastScrapTime;
	public float stopTime;
	public float STOP_DURATION;
	public int state;
}
