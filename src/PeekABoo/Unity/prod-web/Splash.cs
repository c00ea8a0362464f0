/*
 * Drives the title screen, which is built from a movie clip. It starts the main music loop and
 * wires clicks for the play button, the parents panel and its links, and a quit dialog, with an
 * optional intro animation. Update polls frame labels every frame. It steps the parents panel and
 * quit dialog toward target labels, creates a timed confetti shower when the intro reaches its
 * cue, and tweens the logo and parents button into place when their labels appear. init must run
 * before Update, because Update reads clips that only init fetches. kill tears down the confetti
 * objects if they were created.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.tweener;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class Splash : MonoBehaviour
{
	private GameObject goConfettiShower;

	private ConfettiShower confettiShower;

	private MovieClip confettiShowerHolder;

	private bool confettiCreated;

	private bool showConfetti;

	private float confettiStartTime;

	/// <summary>
	/// Seconds of real time the confetti runs after it is created before Update stops it.
	/// </summary>
	private float CONFETTI_DURATION;

	public MovieClip mc;

	private Main main;

	private MovieClip mcPlay;

	private MovieClip mcParentsContent;

	private MovieClip mcParents;

	private MovieClip mcParentsBtn;

	private MovieClip mcParentsCloseBtn;

	private MovieClip mcTerms;

	private MovieClip mcPrivacy;

	private MovieClip mcLogo;

	private MovieClip mcCookie;

	/// <summary>
	/// Horizontal inset from the scene edges. The logo settles at this x, and the parents button
	/// settles at scene width minus it.
	/// </summary>
	private int contentOffset;

	private bool logoEnterStarted;

	private bool logoEnterDone;

	private bool parentsEnterStarted;

	private bool parentsEnterDone;

	private string state;

	private string animLabel;

	/// <summary>
	/// Target frame label for the parents button and panel. Update plays both clips until their
	/// current label matches it, then stops them there.
	/// </summary>
	private string parentsLabel;

	private MovieClip mcQuit;

	/// <summary>
	/// Target frame label for the quit dialog, used by Update the same way as parentsLabel.
	/// </summary>
	private string quitLabel;

	public virtual void Awake()
	{
		this.confettiCreated = false;
		this.CONFETTI_DURATION = 4.835f;
	}

	public virtual void Start()
	{
	}

	public virtual void init(Main _main, bool _showAnimIn, int _contentOffset)
	{
		this.main = _main;
		this.contentOffset = _contentOffset;
		SoundHub.playMusic("music_peek_a_boo_main_loop", "music_peek_a_boo_main_loop");
		this.mc = new MovieClip("fla/peekaboo.swf:McSplash");
		this.showConfetti = _showAnimIn;
		this.confettiShowerHolder = this.mc.getChildByName("mcConfettiHolder") as MovieClip;
		this.confettiShowerHolder.mouseEnabled = false;
		// With the intro, a frame script on the last frame stops the movie. Without it, the movie
		// jumps straight to its final frame.
		if (_showAnimIn)
		{
			this.mc.addFrameScript(this.mc.totalFrames, this.onLastFrame);
		}
		else
		{
			this.mc.gotoAndStop(this.mc.totalFrames);
		}
		this.mcPlay = this.mc.getChildByName("mcPlay") as MovieClip;
		this.mcPlay.gotoAndStop(1);
		this.mcPlay.addEventListener(MouseEvent.CLICK, e => this.onPlayClicked(e as MouseEvent));
		this.mcLogo = this.mc.getChildByName("mcLogo") as MovieClip;
		if (!_showAnimIn)
		{
			this.mcLogo.x = this.contentOffset;
		}
		// Without the intro, the entry tweens are marked as already started and done, so Update
		// never starts them and keeps the logo pinned at its final x.
		this.logoEnterStarted = (!_showAnimIn);
		this.logoEnterDone = (!_showAnimIn);
		this.mcParents = this.mc.getChildByName("mcParentsButton") as MovieClip;
		this.mcParentsBtn = this.mcParents.getChildByName("mcBtn") as MovieClip;
		this.mcParentsBtn.addEventListener(MouseEvent.CLICK, e => this.onParentsClicked(e as MouseEvent));
		this.parentsLabel = "off";
		this.mcParents.gotoAndStop("off");
		if (!_showAnimIn)
		{
			this.mcParents.x = Constants.SCENE_WIDTH - this.contentOffset;
		}
		this.parentsEnterStarted = (!_showAnimIn);
		this.parentsEnterDone = (!_showAnimIn);
		this.mcParentsContent = this.mc.getChildByName("mcParents") as MovieClip;
		this.mcParentsContent.gotoAndStop("off");
		MovieClip parentsContent = this.mcParentsContent.getChildByName("mcContent") as MovieClip;
		MovieClip parentsBg = parentsContent.getChildByName("mcBg") as MovieClip;
		this.mcParentsCloseBtn = parentsContent.getChildByName("mcClose") as MovieClip;
		this.mcTerms = parentsContent.getChildByName("mcTerms") as MovieClip;
		this.mcTerms.addEventListener(MouseEvent.CLICK, e => this.onParentsTermsClicked(e as MouseEvent));
		this.mcPrivacy = parentsContent.getChildByName("mcPrivacy") as MovieClip;
		this.mcPrivacy.addEventListener(MouseEvent.CLICK, e => this.onParentsPrivacyClicked(e as MouseEvent));
		this.mcCookie = parentsContent.getChildByName("mcCookie") as MovieClip;
		this.mcCookie.addEventListener(MouseEvent.CLICK, e => this.onParentsCookiesClicked(e as MouseEvent));
		this.mcParentsCloseBtn.gotoAndStop(1);
		this.mcParentsCloseBtn.addEventListener(MouseEvent.CLICK, e => this.onParentsClicked(e as MouseEvent));
		this.mcParentsBtn.alpha = 0f;
		parentsBg.mouseEnabled = false;
		this.mcQuit = (this.mc.getChildByName("mcDialogQuit") as MovieClip);
		this.mcQuit.gotoAndStop(2);
		this.mcQuit.visible = false;
		this.quitLabel = "turd";
		MovieClip dialogButton = (this.mcQuit.getChildByName("mcDialogQuitYes") as MovieClip);
		dialogButton.addEventListener(MouseEvent.CLICK, e => this.onYesClick(e as MouseEvent));
		dialogButton = (this.mcQuit.getChildByName("mcDialogQuitNo") as MovieClip);
		dialogButton.addEventListener(MouseEvent.CLICK, e => this.onNoClick(e as MouseEvent));
	}

	public virtual void showQuitDialog()
	{
		// Ignores the request while the dialog is visible and still animating.
		if (this.mcQuit.isPlaying)
		{
			if (this.mcQuit.visible)
			{
				return;
			}
		}
		// Each call toggles the dialog. One call plays from frame 2 toward the "on" label, the
		// next plays from frame 11 toward "off", and Update stops the clip once it reaches the
		// target label.
		if (this.quitLabel != "on")
		{
			this.quitLabel = "on";
			this.mcQuit.gotoAndPlay(2);
		}
		else
		{
			this.mcQuit.gotoAndPlay(11);
			this.quitLabel = "off";
		}
		this.mcQuit.visible = true;
		MovieClip noButton = (this.mcQuit.getChildByName("mcDialogQuitNo") as MovieClip);
		noButton.gotoAndStop(1);
	}

	public virtual void onYesClick(MouseEvent e)
	{
		Application.Quit();
	}

	/// <summary>
	/// Only sets the target to "off"; Update then plays the dialog until it reaches that label.
	/// </summary>
	public virtual void onNoClick(MouseEvent e)
	{
		MovieClip noButton = (this.mcQuit.getChildByName("mcDialogQuitNo") as MovieClip);
		noButton.gotoAndStop(2);
		this.quitLabel = "off";
	}

	public virtual void createConfettiShower()
	{
		// Fetches and hides the quit dialog again as the confetti begins.
		this.mcQuit = (this.mc.getChildByName("mcDialogQuit") as MovieClip);
		this.mcQuit.gotoAndStop(2);
		this.mcQuit.visible = false;
		SoundHub.playSound("applause");
		// realtimeSinceStartup ignores Time.timeScale, so the confetti duration is measured in
		// real seconds.
		this.confettiStartTime = Time.realtimeSinceStartup;
		this.goConfettiShower = new GameObject("goConfettiShowerHolder");
		this.confettiShower = (ConfettiShower)this.goConfettiShower.AddComponent(typeof(ConfettiShower));
		this.confettiShower.init();
		this.confettiShowerHolder.addChild(this.confettiShower.mc);
	}

	private void onPlayClicked(MouseEvent e)
	{
		this.mcPlay.gotoAndStop(2);
		// The play flow continues in a coroutine run on the Main object.
		this.main.StartCoroutine_Auto(this.main.splashPlayClicked());
	}

	private void onParentsClicked(MouseEvent e)
	{
		// Toggles the target label, and Update animates the button and panel toward it. The
		// panel's close button calls this too, so closing goes through the same toggle.
		if (this.parentsLabel == "off")
		{
			this.parentsLabel = "on";
		}
		else
		{
			this.parentsLabel = "off";
			this.mcParentsCloseBtn.gotoAndStop(2);
		}
	}

	private void onParentsTermsClicked(MouseEvent e)
	{
		Application.OpenURL("http://aboutus.toymaker.example/en-us/legal-notice/");
	}

	private void onParentsPrivacyClicked(MouseEvent e)
	{
		Application.OpenURL("http://aboutus.toymaker.example/en-us/legal-notice/privacy-policy/");
	}

	private void onParentsCookiesClicked(MouseEvent e)
	{
		Application.OpenURL("http://aboutus.toymaker.example/en-us/cookieinfo/");
	}

	private void onLastFrame(pumpkin.events.CEvent e)
	{
		// Stops the intro on its final frame and hides the quit dialog; Update also forces the
		// dialog hidden while the intro is playing.
		this.mc.stop();
		this.mcQuit.gotoAndStop(2);
		this.mcQuit.visible = false;
	}

	private void onLogoEnterDone()
	{
		this.logoEnterDone = true;
		this.mcLogo.x = this.contentOffset;
	}

	private void onParentsEnterDone()
	{
		this.parentsEnterDone = true;
		this.mcParents.x = Constants.SCENE_WIDTH - this.contentOffset;
	}

	public virtual void kill()
	{
		this.mcPlay.removeEventListener(MouseEvent.CLICK, e => this.onPlayClicked(e as MouseEvent));
		this.mcParentsBtn.removeEventListener(MouseEvent.CLICK, e => this.onParentsClicked(e as MouseEvent));
		this.mcTerms.removeEventListener(MouseEvent.CLICK, e => this.onParentsTermsClicked(e as MouseEvent));
		this.mcPrivacy.removeEventListener(MouseEvent.CLICK, e => this.onParentsPrivacyClicked(e as MouseEvent));
		// Confetti objects exist only if the intro reached its cue, so this teardown is skipped
		// otherwise.
		if (this.goConfettiShower)
		{
			this.showConfetti = false;
			this.confettiShowerHolder.removeChild(this.confettiShower.mc);
			this.confettiShower.kill();
			UnityEngine.Object.DestroyImmediate(this.goConfettiShower);
		}
	}

	public virtual void Update()
	{
		// A clip whose label differs from its target keeps playing; once it reaches the target it
		// stops, and the close button returns to frame 1.
		if (this.mcParents.currentLabel != this.parentsLabel)
		{
			this.mcParents.play();
			this.mcParentsContent.play();
		}
		else
		{
			this.mcParents.stop();
			this.mcParentsCloseBtn.gotoAndStop(1);
			this.mcParentsContent.stop();
		}
		if (this.mcQuit.currentLabel != this.quitLabel)
		{
			this.mcQuit.play();
		}
		else
		{
			this.mcQuit.stop();
		}
		if (this.mc.isPlaying)
		{
			this.mcQuit.gotoAndStop(2);
			this.mcQuit.visible = false;
		}
		if (this.showConfetti)
		{
			// Confetti is created once, on the first frame that shows the cue label, and stopped
			// when the duration has passed. For example, if it is created at 10.0 s, it stops on
			// the first frame at or after 14.835 s.
			if (!this.confettiCreated)
			{
				if (this.mc.currentLabel == "start_confetti_shower")
				{
					this.createConfettiShower();
					this.confettiCreated = true;
				}
			}
			else if (!(Time.realtimeSinceStartup < this.confettiStartTime + this.CONFETTI_DURATION))
			{
				this.confettiShower.stop();
				this.showConfetti = false;
			}
		}
		if (this.mc.currentLabel == "enter_logo")
		{
			// The flag starts the tween only once, even though the label stays current over
			// several frames.
			if (!this.logoEnterStarted)
			{
				this.logoEnterStarted = true;
				Boo.Lang.Hash logoProps = new Boo.Lang.Hash();
				logoProps.Add("time", 0.7f);
				logoProps.Add("x", this.contentOffset);
				logoProps.Add("transition", "easeOutSine");
				Tweener.addTween(this.mcLogo, logoProps).OnComplete(this.onLogoEnterDone);
			}
		}
		// After the tween completes, x is set again every frame, holding the logo at
		// contentOffset.
		if (this.logoEnterDone)
		{
			this.mcLogo.x = this.contentOffset;
		}
		if (this.mc.currentLabel == "enter_for_parents")
		{
			if (!this.parentsEnterStarted)
			{
				this.parentsEnterStarted = true;
				Boo.Lang.Hash parentsProps = new Boo.Lang.Hash();
				parentsProps.Add("time", 0.5f);
				parentsProps.Add("x", Constants.SCENE_WIDTH - this.contentOffset);
				parentsProps.Add("transition", "easeOutSine");
				Tweener.addTween(this.mcParents, parentsProps).OnComplete(this.onParentsEnterDone);
			}
		}
		// Holds the parents button at its final x every frame once its entry tween has finished.
		if (this.parentsEnterDone)
		{
			this.mcParents.x = Constants.SCENE_WIDTH - this.contentOffset;
		}
	}

	public virtual void Main()
	{
	}
}
