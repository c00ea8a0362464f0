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
}
