using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

// Runs the start program (stubs/Player.cs) as a player does: typed commands in, what it prints out.
static class StartProgram
{
	// the commands that find the guest of each level by dragging every hiding place in turn
	public static readonly string FindAllGuests = string.Concat(Enumerable.Range(1, 3).Select(level =>
		string.Concat(Enumerable.Range(1, 3).Select(k => $"press McLevel{level}/mcHidingplace{k}\nmove 0 -200\nrelease\n")) + "wait 4\n"));

	// from the splash through the three levels to the creature creator
	public static readonly string Levels = "click mcPlay\nwait 5\n" + FindAllGuests + "wait 3\n";

	// a whole game: the levels, three taps in the creature creator, back to the splash
	public static readonly string WholeGame = Levels + string.Concat(Enumerable.Repeat("click McCreatureCreator\nwait 1.5\n", 3)) + "wait 6\n";

	// prefs: the save file before the run ("name=value" lines); after the run it holds what the game saved
	public static string Run(string commands, ref string prefs, int seed = 1)
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, prefs);
		// The player runs as its own process, so each run starts from fresh static state.
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "PeekABoo.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["UNITY_PLAYERPREFS"] = file;
		// A fixed seed makes the random picks repeat from run to run; 1 unless a test chooses
		// otherwise.
		start.Environment["UNITY_RANDOM_SEED"] = seed.ToString();
		using var player = Process.Start(start);
		player.StandardInput.Write(commands);
		// Closing input is the end of the commands.
		player.StandardInput.Close();
		// Output is read to the end before waiting, so a full output pipe cannot block the player.
		string output = player.StandardOutput.ReadToEnd();
		player.WaitForExit();
		// This is read after exit, so it holds everything the game flushed.
		prefs = File.ReadAllText(file);
		File.Delete(file);
		return output;
	}

	public static string Run(string commands, string prefs = "")
	{
		return Run(commands, ref prefs);
	}

	// what the nth such command printed, up to the next command
	public static string After(this string output, string command, int nth = 1)
	{
		int start = -1;
		// Only a whole "> command" line matches, so "show" skips "show McGame". If there are fewer
		// than nth matches, start is -1 and Substring throws.
		for (int i = 0; i < nth; i++) start = output.IndexOf("> " + command + "\n", start + 1);
		int end = output.IndexOf("\n> ", start + 1);
		return output.Substring(start, (end < 0 ? output.Length : end) - start);
	}
}
