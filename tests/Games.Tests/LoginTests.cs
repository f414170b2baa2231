/*
 * Checks the login scene. A good login opens the lobby scene, which shows both balances and the
 * user name. A wrong password or a stopped server keeps the login scene open with the matching
 * notice.
 */
using GameHost;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginOpensTheLobbyWithTheAccount()
        {
            string screen = World.Login();
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
            Assert.Equal("1000.00", World.Shown(screen, "TextBalance"));
            Assert.Equal("200.00", World.Shown(screen, "TextBalance2"));
            Assert.Equal("demo", World.Shown(screen, "TextUsername"));
        }

        [Fact]
        public void ARefusalOrALostConnectionKeepsTheLoginWithItsMessage()
        {
            string screen = World.Login("demo", "wrong");
            Assert.Equal("Login_" + MainController.Project, Engine.SceneName);
            Assert.Equal("Wrong username or password", World.Shown(screen, "NoticeMessage"));

            World.StopServer();
            // Only the button is clicked again, so the one thing that differs from the first
            // attempt is the stopped server.
            screen = World.Do("click LoginButton");
            Assert.Equal("Login_" + MainController.Project, Engine.SceneName);
            Assert.Equal("Unable to connect to the server. ", World.Shown(screen, "NoticeMessage"));
        }
    }
}
