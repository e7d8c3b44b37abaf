using Xunit;

public class BootTests {
	[Fact]
	public void BootDetectsTheDeviceAndCountsThePlays() {
		using (var game = new GameRun()) {
			string first = game.Play("labels");
			Assert.Contains("This is your 1 play!", first);
			Assert.Contains("txt_hi: Hi quality", game.Play("wait 3", "labels"));
			Assert.Contains("totalplays\tint\t2", game.Prefs);
			Assert.Contains("quality\tint\t0", game.Prefs);
		}
	}
}
