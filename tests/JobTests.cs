using Xunit;

public class JobTests
{
	[Fact]
	public void StartShowsTheSplashWithMusicAndASessionAndReadsSavedCreatures()
	{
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
		Assert.Contains("mcPlay 2/2", output.After("show mcPlay"));
		Assert.Contains("McGame", output.After("show"));
		Assert.DoesNotContain("McSplash", output.After("show"));
		Assert.Contains("music_peek_a_boo_intro_nature", output.After("wait 0.2"));
		Assert.Contains("music_peek_a_boo_main_loop", output.After("wait 5"));
		Assert.Contains("ELNERENAnalytics: event Proceeding to level 1", output.After("wait 5"));

		string skipped = StartProgram.Run("click mcPlay\nwait 1.2\nclick McIntro\n");
		Assert.Contains("Proceeding to level 1", skipped.After("click McIntro"));
	}

	[Fact]
	public void EachLevelsGuestIsFoundByDraggingItsHidingPlaceThenTheCreatorComes()
	{
		string output = StartProgram.Run("click mcPlay\nwait 3.5\npress McLevel1/mcHidingplace1\nrelease\nwait 1\n" + StartProgram.FindAllGuests);
		Assert.DoesNotContain("pop", output.After("press McLevel1/mcHidingplace1"));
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
		Assert.Contains("mcHidingplace2 5/8 close x=700", output.After("show McLevel1/mcHidingplace2"));
		Assert.Contains("mcHidingplace2 1/8 open x=700 y=440", output.After("show mcHidingplace2"));
	}

	[Fact]
	public void AHintShowsOverTheGuestsHidingPlaceAfterFiveSecondsAndGoesOnADrag()
	{
		string output = StartProgram.Run("click mcPlay\nwait 3.1\nwait 5.4\nshow McLevel1/mcGuestHolder\nshow McTutorial\npress McLevel1/mcHidingplace1\nshow McLevel1\n");
		var guest = System.Text.RegularExpressions.Regex.Match(output.After("show McLevel1/mcGuestHolder"), "McGuest. .*(x=.* y=[0-9.]*)").Groups[1].Value;
		Assert.Matches("McTutorial .*" + guest, output.After("show McTutorial"));
		Assert.DoesNotContain("McTutorial", output.After("show McLevel1"));
	}

	[Fact]
	public void ATappedToyPlaysOnceAndRestsOnItsFirstFrame()
	{
		string output = StartProgram.Run("click mcPlay\nwait 5\nclick mcClickMe\nclick McLevel1/mcClickMe1\nshow McGame\nwait 0.5\nshow McLevel1\nshow mcClickMe\n");
		Assert.Contains("touch_item_sound", output.After("click mcClickMe"));
		Assert.Contains("touch_item_sound", output.After("click McLevel1/mcClickMe1"));
		Assert.Matches("mcClickMe 3/10 playing", output.After("show McGame"));
		Assert.Contains("mcClickMe1 1/10 x=600", output.After("show McLevel1"));
		Assert.Contains("mcClickMe 1/10 x=", output.After("show mcClickMe"));
	}
}
