/*
 * Runs the game from a script of commands (click, press, move, release, wait, show, back, pause)
 * through StartProgram.Run, optionally with prefs text and a random seed, and checks the console
 * text that comes back. That text holds the lines the stubs print, such as an AudioSource's
 * "plays" lines, the analytics events and Application.Quit or OpenURL, as well as what each show
 * command lists. Runs that take prefs by ref read back what the game saved. Each test walks one
 * feature, from the splash through the hiding-place levels and the creature creator to the back
 * button, the parents panel and pausing.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class JobTests
{
	[Fact]
	public void StartShowsTheSplashWithMusicAndASessionAndReadsSavedCreatures()
	{
		// The second argument is prefs text in PlayerPrefs' one name=value a line form: two saved
		// creatures and nextcreatureid 2.
		string output = StartProgram.Run("wait 2\nshow\n", "creatures=1,2,3;4,5,6\nnextcreatureid=2\n");
		Assert.Contains("STFAnalytics: session 1 started", output);
		Assert.Contains("goMusicSource plays sounds/music/music_peek_a_boo_main_loop", output);
		Assert.Contains("McSplash 40/40", output);
		Assert.Contains("mcPlay 1/2", output);
		Assert.Contains("mcLogo", output);
		Assert.Contains("mcParentsButton 1/10 off", output);
		Assert.Matches("mcDialogQuit .* hidden", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void PlayGivesWayToTheGameWhoseIntroLeadsToLevelOneOrIsSkippedByATap()
	{
		string output = StartProgram.Run("click mcPlay\nwait 0.9\nshow mcPlay\nwait 0.2\nshow\nwait 5\n");
		Assert.Contains("startbutton_clicked", output.After("click mcPlay"));
		Assert.Contains("STFAnalytics: event Start clicked", output.After("click mcPlay"));
		// 0.9 s after the click the Play button is expected at 2/2, and by 1.1 s the splash is
		// gone and McGame is listed.
		Assert.Contains("mcPlay 2/2", output.After("show mcPlay"));
		Assert.Contains("McGame", output.After("show"));
		Assert.DoesNotContain("McSplash", output.After("show"));
		Assert.Contains("music_peek_a_boo_intro_nature", output.After("wait 0.2"));
		Assert.Contains("music_peek_a_boo_main_loop", output.After("wait 5"));
		Assert.Contains("ELNERENAnalytics: event Proceeding to level 1", output.After("wait 5"));

		// Two taps on the intro: the first is expected to go on to level 1, and the second must
		// give no second Proceeding line.
		string skipped = StartProgram.Run("click mcPlay\nwait 1.2\nclick McIntro\nclick McIntro\n");
		Assert.Contains("Proceeding to level 1", skipped.After("click McIntro"));
		Assert.DoesNotContain("Proceeding", skipped.After("click McIntro", 2));
	}

	[Fact]
	public void EachLevelsGuestIsFoundByDraggingItsHidingPlaceThenTheCreatorComes()
	{
		string output = StartProgram.Run("click mcPlay\nwait 3.5\npress McLevel1/mcHidingplace1\nrelease\nwait 1\n" + StartProgram.FindAllGuests);
		// A press and release with no move in between must play no pop.
		Assert.DoesNotContain("pop", output.After("press McLevel1/mcHidingplace1"));
		// Three Animal found events and three close-up sounds, matching levels 1 to 3 before the
		// creator.
		Assert.Equal(3, output.Split("event Animal found").Length - 1);
		Assert.Equal(3, output.Split("plays sounds/animal_found_head_closeup/").Length - 1);
		Assert.Contains("dragreleased_not_hidingplace", output);
		Assert.Contains("dragreleased_found_hidingplace", output);
		Assert.Contains("Proceeding to level 3", output);
		Assert.Contains("ELNERENAnalytics: event Proceeding to Fenlatia assembling", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void ATapWigglesAHidingPlaceAndAWindowOpensWhileDraggedAndClosesAfter()
	{
		string output = StartProgram.Run("click mcPlay\nwait 5\nclick McLevel1/mcHidingplace1\nshow McLevel1/mcHidingplace1\n" +
			"press McLevel1/mcHidingplace2\nmove 0 -100\nwait 0.5\nshow McLevel1/mcHidingplace2\nrelease\nwait 1\nshow mcHidingplace2\n");
		Assert.Contains("dragreleased_not_hidingplace", output.After("click McLevel1/mcHidingplace1"));
		Assert.DoesNotContain("x=350 y=600", output.After("show McLevel1/mcHidingplace1"));
		// While held after a move of 0, -100, the place is expected at 5/8 with x still 700; a
		// second after release it is at 1/8 with y=440.
		Assert.Contains("mcHidingplace2 5/8 close x=700", output.After("show McLevel1/mcHidingplace2"));
		Assert.Contains("mcHidingplace2 1/8 open x=700 y=440", output.After("show mcHidingplace2"));
	}

	[Fact]
	public void AHintShowsOverTheGuestsHidingPlaceAfterFiveSecondsAndGoesOnADrag()
	{
		string output = StartProgram.Run("click mcPlay\nwait 3.1\nwait 5.4\nshow McLevel1/mcGuestHolder\nshow McTutorial\npress McLevel1/mcHidingplace1\nshow McLevel1\n");
		// Takes the x= and y= text of the McGuest line so that the hint can be matched to the same
		// position.
		var guest = Regex.Match(output.After("show McLevel1/mcGuestHolder"), "McGuest. .*(x=.* y=[0-9.]*)").Groups[1].Value;
		Assert.Matches("McTutorial .*" + guest, output.After("show McTutorial"));
		Assert.DoesNotContain("McTutorial", output.After("show McLevel1"));
	}

	[Fact]
	public void ATappedToyPlaysOnceAndRestsOnItsFirstFrame()
	{
		string output = StartProgram.Run("click mcPlay\nwait 5\nclick mcClickMe\nclick McLevel1/mcClickMe1\nshow McGame\nwait 0.5\nshow McLevel1\nshow mcClickMe\n");
		Assert.Contains("touch_item_sound", output.After("click mcClickMe"));
		Assert.Contains("touch_item_sound", output.After("click McLevel1/mcClickMe1"));
		// Straight after its tap the toy is expected at 3/10 and playing; half a second later both
		// toys rest at 1/10.
		Assert.Matches("mcClickMe 3/10 playing", output.After("show McGame"));
		Assert.Contains("mcClickMe1 1/10 x=600", output.After("show McLevel1"));
		Assert.Contains("mcClickMe 1/10 x=", output.After("show mcClickMe"));
	}

	[Fact]
	public void TheCreatorMakesASavedCreatureFromThreeTapsAndASecondGameMakesAnother()
	{
		string prefs = "";
		string output = StartProgram.Run(StartProgram.Levels + "click McCreatureCreator\nwait 1.5\nclick McCreatureCreator\nwait 1.6\n" +
			"click McCreatureCreator\nwait 1\nshow mcCreatedCreature\nwait 4.5\nshow McSplash\nwait 15\nshow mcConfettiHolder\n" + StartProgram.WholeGame, ref prefs);
		// Over the whole run, each of the three taps plays klods and then its own cc_part_selected
		// sound, in order, and all_3_found comes after the echoed wait 1 and before show
		// mcCreatedCreature.
		Assert.Matches("(?s)klods.*cc_part_selected_1.*klods.*cc_part_selected_2.*klods.*cc_part_selected_3.*> wait 1\n.*all_3_found.*> show mcCreatedCreature", output);
		Assert.Contains("applause", output.After("wait 4.5"));
		Assert.Contains("McConfetti", output.After("show McSplash"));
		Assert.DoesNotContain("McConfetti", output.After("show mcConfettiHolder"));
		Assert.DoesNotContain("Exception", output);
		var saved = Regex.Match(prefs, "creatures=(\\d),(\\d),(\\d);\\d,\\d,\\d\n");
		Assert.True(saved.Success, prefs);
		// The expected number is 8 plus the saved feet, e.g. saved feet 2 gives 10/20; bodies add
		// 15 and heads add 1 in the same way.
		Assert.Matches($"McCreaturefeet .*\n.*\n.*\n *McCreaturePartsAll {8 + int.Parse(saved.Groups[1].Value)}/20 feet", output.After("show mcCreatedCreature"));
		Assert.Matches($"McCreaturePartsAll {15 + int.Parse(saved.Groups[2].Value)}/20 bodies", output.After("show mcCreatedCreature"));
		Assert.Matches($"McCreaturePartsAll {1 + int.Parse(saved.Groups[3].Value)}/20 heads", output.After("show mcCreatedCreature"));
		// Two creatures were made from empty prefs, the creator's one first, so the id is expected
		// to reach 2.
		Assert.Contains("nextcreatureid=2", prefs);
	}

	[Fact]
	public void TheFeetOfferedLastFitTheChosenBody()
	{
		// with this seed, and no fit rule, a narrow foot would stand under a body with a hole
		string prefs = "";
		StartProgram.Run(StartProgram.WholeGame, ref prefs, seed: 4);
		var parts = Regex.Match(prefs, "creatures=(\\d),(\\d),\\d");
		// The saved numbers are offsets into the part tables, feet from 7 and bodies from 14:
		// creatures=3,1,... gives feet 10 and body 15, one below the frames 8+n and 15+n that the
		// creator test expects.
		int feet = 7 + int.Parse(parts.Groups[1].Value), body = 14 + int.Parse(parts.Groups[2].Value);
		Assert.False(Constants.CREATURE_PART_HASHOLE[feet] && Constants.CREATURE_PART_ISNARROW[body], prefs);
		Assert.False(Constants.CREATURE_PART_ISNARROW[feet] && Constants.CREATURE_PART_HASHOLE[body], prefs);
	}

	[Fact]
	public void SavedCreaturesStandInTheGameAndAnEighthReplacesTheOldest()
	{
		string prefs = "creatures=0,0,0;1,1,1;2,2,2;3,3,3;4,4,4;5,5,5;6,1,6\nnextcreatureid=0\n";
		string output = StartProgram.Run("click mcPlay\nwait 5\nclick McLevel1/mcCreature0\nshow McGame\n" + StartProgram.FindAllGuests + "wait 3\n" +
			string.Concat(Enumerable.Repeat("click McCreatureCreator\nwait 1.5\n", 3)) + "wait 6\n", ref prefs);
		string game = output.After("show McGame");
		Assert.Matches("McLevel1.*\n *mcCreature0.*\n *McCreaturefeet \\d+/50 (jump|jiggle|4jumps)", game);
		// 14 is the feet number 8+6, so level 1's mcCreature1 shows the saved 6,1,6; the 11 under
		// mcUl is 8+3, the saved 3,3,3.
		Assert.Matches("mcCreature1.*\n *McCreaturefeet.*\n.*\n.*\n *McCreaturePartsAll 14/20", game);
		Assert.Matches("mcUl(.*\n)* *mcCreature0.*\n *McCreaturefeet.*\n.*\n.*\n *McCreaturePartsAll 11/20", game);
		Assert.DoesNotMatch("mcDummy \\d/8", game);
		// With nextcreatureid 0 the new creature replaces slot 0, the oldest, and the id moves on
		// to 1.
		Assert.Matches("creatures=\\d,\\d,\\d;1,1,1;2,2,2;3,3,3;4,4,4;5,5,5;6,1,6\n", prefs);
		Assert.DoesNotContain("creatures=0,0,0", prefs);
		Assert.Contains("nextcreatureid=1", prefs);

		string few = StartProgram.Run("click mcPlay\nwait 5\nshow McGame\n", "creatures=1,2,3;4,5,6\n");
		// With only two saved creatures, mcDummy clips are expected where further creatures would
		// stand; the seven-creature run must show none.
		Assert.Matches("mcUl(.*\n)* *mcCreature0.*\n *mcDummy 5/8", few.After("show McGame"));
		Assert.Matches("McLevel1.*\n *mcCreature0.*\n *McCreaturefeet(.*\n)* *mcCreature1.*\n *mcDummy 8/8", few.After("show McGame"));
	}

	[Fact]
	public void BackLeavesTheGameOrCreatorForTheSplashWhereItOpensTheQuitDialog()
	{
		string output = StartProgram.Run("click mcPlay\nwait 5\nback\nshow\nwait 1\n" + StartProgram.Levels + "back\nshow\nback\nshow mcDialogQuit\nwait 1\n" +
			"back\nwait 0.5\nshow mcDialogQuit\nclick mcDialogQuitNo\nwait 0.5\nshow mcDialogQuit\nback\nwait 0.5\nshow mcDialogQuit\nclick mcDialogQuitYes\nshow\n");
		Assert.Contains("McSplash", output.After("show"));
		Assert.DoesNotContain("McGame", output.After("show"));
		Assert.Contains("McSplash", output.After("show", 2));
		Assert.DoesNotContain("McCreatureCreator", output.After("show", 2));
		// A back pressed right after reaching the splash leaves the dialog hidden; one pressed a
		// second later opens it at 10/20.
		Assert.Contains("hidden", output.After("show mcDialogQuit"));
		Assert.Contains("mcDialogQuit 10/20 on x=682 y=384\n", output.After("show mcDialogQuit", 2));
		// No is expected to run the dialog on to 20/20, off, and a further back opens it again.
		Assert.Contains("mcDialogQuit 20/20 off", output.After("show mcDialogQuit", 3));
		Assert.Contains("mcDialogQuit 10/20 on x=682 y=384\n", output.After("show mcDialogQuit", 4));
		Assert.Contains("Application.Quit", output.After("click mcDialogQuitYes"));
		// The script's last show is never echoed, so the run ends at Quit.
		Assert.DoesNotContain("> show\n", output.After("click mcDialogQuitYes"));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void TheParentsButtonOpensAndClosesThePanelWhosePagesOpen()
	{
		string output = StartProgram.Run("click mcParentsButton/mcBtn\nwait 0.5\nshow mcParentsButton\nshow mcParents\n" +
			"click mcClose\nwait 0.5\nshow mcParents\nclick mcTerms\nclick mcPrivacy\nclick mcCookie\n");
		// Half a second after the tap the button and the panel are both expected at 6/10, on;
		// mcClose sends the panel back to 1/10, off.
		Assert.Contains("mcParentsButton 6/10 on", output.After("show mcParentsButton"));
		Assert.Contains("mcParents 6/10 on", output.After("show mcParents"));
		Assert.Contains("mcParents 1/10 off", output.After("show mcParents", 2));
		Assert.EndsWith("OpenURL http://aboutus.toymaker.example/en-us/legal-notice/", output.After("click mcTerms"));
		Assert.Contains("OpenURL http://aboutus.toymaker.example/en-us/legal-notice/privacy-policy/", output.After("click mcPrivacy"));
		Assert.Contains("OpenURL http://aboutus.toymaker.example/en-us/cookieinfo/", output.After("click mcCookie"));
	}

	[Fact]
	public void APauseEndsTheAnalyticsSessionAndTheResumeStartsOneAgain()
	{
		string output = StartProgram.Run("pause\npause\nclick mcPlay\nwait 5\n");
		// The first pause ends session 1 and the second starts session 2, as the STFAnalytics stub
		// counts them; the click and level events are still logged after the resume.
		Assert.Contains("STFAnalytics: session 1 ended", output.After("pause"));
		Assert.Contains("STFAnalytics: session 2 started (1)", output.After("pause", 2));
		Assert.Contains("STFAnalytics: event Start clicked", output.After("click mcPlay"));
		Assert.Contains("ELNERENAnalytics: event Proceeding to level 1", output.After("wait 5"));
	}
}
