/*
 * Drives the app's screens in a cycle: splash, then game, then creature creator, then splash
 * again. `Start` scales the content to a 768-pixel-high design and offsets it for the screen's
 * aspect ratio. It loads saved creatures and shows the splash; splash, game and creature creator
 * are added as components on one holder object and destroyed on exit. Creatures live in
 * `Globals.CREATURES` as three part ids each and persist in preferences as "a,b,c;d,e,f". The
 * Escape key returns from a game to the splash, or opens the quit dialog from the splash.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.tweener;
using UnityScript;
using UnityScript.Lang;


[System.Serializable]
public class Main : MonoBehaviour
{
	public Stage stage;
	public MovieClip appFrame;
	public DisplayObjectContainer contentHolder;
	GameObject goHolder;
	Splash splash;
	Game game;
	CreatureCreator creatureCreator;
	Vector2 screenSize;
	/// <summary>
	/// Horizontal shift applied to `contentHolder` in screen pixels; `scaledContentOffset` is the
	/// same shift in content units, passed to the splash.
	/// </summary>
	public int contentOffset;
	public int scaledContentOffset;
	bool splashClicked;
	public bool tutorialGameNeeded;
	public string debugTxt;
	public float backtime;
	
	public virtual void Awake()
	{
		splashClicked = false;
		debugTxt = string.Empty;
	}
	
	public virtual void Start()
	{
		STFAnalytics.StartSession("YOUR_STF_API_KEY");


		screenSize = new Vector2(Screen.width, Screen.height);
		tutorialGameNeeded = true;
		goHolder = new GameObject("gameObjectsHolder");
		stage = ((MovieClipOverlayCameraBehaviour)(GetComponent(typeof(MovieClipOverlayCameraBehaviour)))).stage;
		float _currentScale = (screenSize.y / 768f);
		float _screenSizeRatio = (screenSize.x / screenSize.y);
		float _maxRatio = 1.7760416f;
		float _minRatio = 1.3333334f;
		// The aspect ratio is clamped between `_minRatio` and `_maxRatio`; any excess beyond the
		// maximum becomes side bars of `_pillarBoxSize` pixels.
		float _tweakedScreenRatio = Mathf.Max(Mathf.Min(_screenSizeRatio, _maxRatio), _minRatio);
		float _ratioDistance = _screenSizeRatio/_tweakedScreenRatio;
		int _pillarBoxSize = (int)((_ratioDistance - 1) * Constants.SCENE_WIDTH * _currentScale / 2);
		stage.x = _pillarBoxSize;
		contentHolder = new DisplayObjectContainer();
		stage.addChild(contentHolder);
		appFrame = new MovieClip("fla/peekaboo.swf:McAppFrame");
		stage.addChild(appFrame);
		contentHolder.scaleX = _currentScale;
		contentHolder.scaleY = _currentScale;
		// The offset shrinks linearly from half of 340 scaled units at the minimum ratio to 0 at
		// the maximum; a 1024x768 screen gives scale 1, no pillarbox and an offset of 170.
		contentOffset = (int)((1 - (_tweakedScreenRatio - _minRatio) / (_maxRatio - _minRatio)) * 340 * _currentScale / 2);
		scaledContentOffset = (int)(contentOffset / _currentScale);
		contentHolder.x = -contentOffset;
		appFrame.scaleX = (_currentScale * (_tweakedScreenRatio / _minRatio));
		appFrame.scaleY = _currentScale;
		getCreatures();
		showSplash(false);
	}
	
	public virtual void Update()
	{
		// `GetKey` is true on every frame the key is held, so `androidBack` guards against repeats
		// with `backtime`.
		if (Input.GetKey(KeyCode.Escape)) {
			androidBack();
		}
	}

	public virtual void OnApplicationPause() {	   
		// Ends the analytics session if one is running, otherwise starts a new one with the stored
		// session id.
		if (STFAnalytics.SessionStarted ())
			STFAnalytics.EndSession();
		else
			STFAnalytics.StartSession(STFAnalytics.GetSessionID);
	}
	
	void showSplash(bool _showAnimIn)
	{
		splashClicked = false;
		splash = (goHolder.AddComponent(typeof(Splash)) as Splash);
		splash.init(this, _showAnimIn, scaledContentOffset);
		contentHolder.addChild(splash.mc);
	}
	
	public virtual IEnumerator splashPlayClicked()
	{
		// Ignores further clicks during the one-second sound delay, until `showSplash` clears the
		// flag.
		if (!(splashClicked)) {
			STFAnalytics.LogEvent("Start clicked");
			splashClicked = true;
			SoundHub.playSound("startbutton_clicked");
			yield return new WaitForSeconds(1);
			splash.kill();
			contentHolder.removeChild(splash.mc);
			DestroyImmediate(splash);
			game = (goHolder.AddComponent(typeof(Game)) as Game);
			game.init(this);
			contentHolder.addChild(game.mc);
		}
	}
	
	public virtual void gameEnded()
	{
		// The creator starts one scene width to the right and tweens to x 0 over one second while
		// the game pans its last level.
		creatureCreator = (goHolder.AddComponent(typeof(CreatureCreator)) as CreatureCreator);
		creatureCreator.StartCoroutine(creatureCreator.init(this));
		creatureCreator.mc.x = Constants.SCENE_WIDTH;
		contentHolder.addChild(creatureCreator.mc);
		Boo.Lang.Hash _props = new Boo.Lang.Hash();
		_props.Add("time", 1);
		_props.Add("x", 0);
		_props.Add("transition", "easeInOutSine");
		Tweener.addTween(creatureCreator.mc, _props).OnComplete(onCreatureCreatorAnimOnDone);
		game.panLastLevel();
	}
	
	void onCreatureCreatorAnimOnDone()
	{
	}
	
	public virtual void androidBack()
	{
		// From a game, tears everything down and returns to the splash, stamping `backtime`; on
		// the splash, the quit dialog opens only after more than a second has passed since that
		// return.
		if (game) {
			game.kill();
			contentHolder.removeChild(game.mc);
			DestroyImmediate(game);
			if (creatureCreator) {
				creatureCreator.kill();
				contentHolder.removeChild(creatureCreator.mc);
				DestroyImmediate(creatureCreator);
			}
			showSplash(false);
            backtime = Time.time;
		} else if (Time.time - backtime > 1) {
			splash.showQuitDialog();
        }

	}
	
	public virtual void creatureCreationDone(System.Collections.Generic.List<int> _partIds)
	{
		// The list grows until it holds `NB_CREATURES` entries; after that, each new creature
		// overwrites the slot at `NEXT_CREATURE_ID`.
		if ((Globals.CREATURES.Count < Constants.NB_CREATURES)) {
			Globals.CREATURES.Add(new System.Collections.Generic.List<int>(new int[]{_partIds[0], _partIds[1], _partIds[2]}));
		}
		else {
			Globals.CREATURES[Globals.NEXT_CREATURE_ID] = new System.Collections.Generic.List<int>(new int[]{_partIds[0], _partIds[1], _partIds[2]});
		}
		SaveFile.save("creatures", getCreaturesSaveString());
		// The id wraps to 0 on reaching `NB_CREATURES`, so overwrites cycle through the slots in
		// order.
		Globals.NEXT_CREATURE_ID++;
		if ((Globals.NEXT_CREATURE_ID >= Constants.NB_CREATURES)) {
			Globals.NEXT_CREATURE_ID = 0;
		}
		SaveFile.save("nextcreatureid", Globals.NEXT_CREATURE_ID);
		game.kill();
		contentHolder.removeChild(game.mc);
		DestroyImmediate(game);
		creatureCreator.kill();
		contentHolder.removeChild(creatureCreator.mc);
		DestroyImmediate(creatureCreator);
		showSplash(true);
	}
	
	/// <summary>
	/// Joins each creature's three part ids with commas and creatures with semicolons, e.g.
	/// [[1,2,3],[4,5,6]] gives "1,2,3;4,5,6"; an empty list gives an empty string.
	/// </summary>
	string getCreaturesSaveString()
	{
		string _str = string.Empty;
		for (int _i = 0; (_i < Globals.CREATURES.Count); _i++) {
			if ((_i > 0)) {
				_str = (_str + ";");
			}
			_str = (_str + Globals.CREATURES[_i][0]);
			_str = (_str + ("," + Globals.CREATURES[_i][1]));
			_str = (_str + ("," + Globals.CREATURES[_i][2]));
		}
		return _str;
	}
	
	void getCreatures()
	{
		string _str = SaveFile.load("creatures", string.Empty);
		string[] _creaturesArr = _str.Split(";"[0]);
		// Splitting an empty saved string yields one empty element, which this check treats as no
		// creatures.
		if ((_creaturesArr[0] != string.Empty)) {
			for (int _i = 0; (_i < _creaturesArr.Length); _i++) {
				string[] _partIds = _creaturesArr[_i].Split(","[0]);
				Globals.CREATURES.Add(new System.Collections.Generic.List<int>(new int[]{UnityBuiltins.parseInt(_partIds[0]), UnityBuiltins.parseInt(_partIds[1]), UnityBuiltins.parseInt(_partIds[2])}));
			}
		}
		Globals.NEXT_CREATURE_ID = SaveFile.load("nextcreatureid", 0);
	}
	
	public virtual void trace(string _str)
	{
		// Appends a line to `debugTxt`, while `traceOnly` replaces the whole text with one line.
		debugTxt = (debugTxt + (_str + "\n"));
	}
	
	public virtual void traceOnly(string _str)
	{
		debugTxt = (_str + "\n");
	}
}
