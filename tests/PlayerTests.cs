/*
 * Runs the patched game's Player.exe through Env.Mono with scripted commands and checks what it
 * prints.
 */
using Xunit;

public class PlayerTests
{
	[Fact]
	public void PlayerLoadsThePatchedGameFromItsDataFolderAndShowsTheSettingsButton()
	{
		string dir = Env.GameFolder();
		PatcherTests.SetUp().Dispose();
		string printed = Env.Mono(dir + "/Player.exe", "str0_Data", dir, "boot\nmypage Alice 1\nshow\nclick ui/logo/logo_circle\nshow\n");
		// Adding 13 keeps all 12 characters of "replay: none" plus its newline.
		Assert.Equal("    home\n    Alice\nreplay: none\n", printed.Substring(0, printed.IndexOf("replay: none") + 13));
		Assert.Contains("    Patch settings\n", printed);
	}
}
