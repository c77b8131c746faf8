namespace Tests
{
    using Xunit;

    public class StartTests
    {
        [Fact]
        public void LoadingSceneOpensTheMenuWithTheVersion()
        {
            var screen = Play.Start().Run("show");
            Assert.Contains("Scene FennolixMenuScene", screen);
            Assert.Contains("VersionText: " + Host.Session.Version, screen);
            Assert.Contains("[PlayButton", screen);
        }

        [Fact]
        public void NewWorldLoadsWithThePlayerOnLand()
        {
            var session = Play.InWorld();
            var screen = session.Run("show");
            Assert.Contains("HealthbarView 100%", screen);
            Assert.True(Host.Session.Find<Fennolix.Environment.Player.PlayerView>().transform.position.y > Host.Scenes.OceanLevel);
        }
    }
}
