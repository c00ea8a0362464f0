/*
 * Animates one confetti piece owned by ConfettiShower: init builds its clip, Update moves and
 * spins it while state is 1, and reset respawns or retires it each time y passes 800.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class ConfettiScrap : MonoBehaviour
{
	virtual public void Awake()
	{
		state = 0;
	}

	virtual public void Start()
	{
	}

	virtual public void Update()
	{
		if (state == 1)
		{
			float sec = Time.deltaTime;
			mc.y += speed * sec;
			mc.rotation += rotSpeed * sec;
			if (mc.y > 800)
			{
				reset();
			}
		}
	}

	virtual public void init(int _typeId, ConfettiShower _spawner)
	{
		spawner = _spawner;
		mc = new pumpkin.display.MovieClip("fla/peekaboo.swf:McConfetti" + _typeId);
		reset();
		state = 1;
	}

	private void reset()
	{
		// Once the shower has stopped, the odds of retiring grow with elapsed time: with
		// STOP_DURATION 3, at 1.5 seconds about half of resets retire the scrap, and from 3
		// seconds on every one does.
		if (spawner.state == 3 && Random.Range(0, spawner.STOP_DURATION) <= (Time.realtimeSinceStartup - spawner.stopTime))
		{
			state = 2;
			mc.y += 100;
			spawner.mc.removeChild(mc);
		}
		else
		{
			mc.x = Random.Range(0f, Constants.SCENE_WIDTH);
			mc.y = -25;
			speed = Random.Range(100f, 200f);
			rotSpeed = Random.Range(-90, 90);
		}
	}

	virtual public void kill()
	{
	}

	public pumpkin.display.MovieClip mc;
	private float speed;
	private float rotSpeed;
	private ConfettiShower spawner;
	private int state;
}
