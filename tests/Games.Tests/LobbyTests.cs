/*
 * Checks the game lobby scene from start to finish. Each test logs in through World, then works
 * rings A, B and C with clicks, drags, taps and raw mouse messages sent through Engine. It then
 * reads the screen text that World.Do returns, the state of components and the fields that
 * MainController shares. Most tests begin with World.Login; the comma-locale test opens the login
 * with World.Start instead, because it must change the number format before logging in. LogInAgain
 * needs the login scene to be open already.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class LobbyTests
    {
        /// <summary>
        /// Both scene names are compile-time constants joined with MainController.Project, so that
        /// member must itself be a const for this to compile.
        /// </summary>
        private const string LoginScene = "Login_" + MainController.Project;
        private const string LobbyScene = "GameContent_" + MainController.Project;

        /// <summary>
        /// This looks the script up on every call instead of caching it, so each assert reads
        /// gameId and load as they are after the steps before it.
        /// </summary>
        private static GameSelectionScript Lobby()
        {
            return World.Get<GameSelectionScript>("Lobby");
        }

        /// <summary>Ring C's front icon: the one lit white.</summary>
        private static string Front()
        {
            // Single throws unless exactly one icon's sprite has an alpha of exactly 1. A check
            // made while icons are still fading therefore fails instead of picking an icon.
            return World.Get<ContentSwipe>("Ring").GameIcon.Single(g => g.transform.Find("Sprite").GetComponent<SpriteRenderer>().color.a == 1).name;
        }

        /// <summary>A ring A or B tile's icon sprite.</summary>
        private static SpriteRenderer Icon(string tile)
        {
            // The child is found by its name, Icon, so it is still found after a test moves it
            // with SetAsLastSibling.
            return World.Get<MonoBehaviour>(tile).transform.Find("Icon").GetComponent<SpriteRenderer>();
        }

        /// <summary>Logs in as demo from the login scene that is open now.</summary>
        private static string LogInAgain()
        {
            World.Do("type Username demo");
            World.Do("type Password demo");
            // Callers pass the returned screen text to World.Shown to read the lobby's fields.
            return World.Do("click LoginButton");
        }

        [Fact]
        public void RingCTurnsByButtonIconDragAndSwipe()
        {
            World.Login();
            // The two drags go to opposite x values, 940 and then 340, so they turn the ring in
            // opposite directions: first to Sicbo, then back to DragonTiger.
            Assert.Equal("MonkeyThunderbolt", Front());
            World.Do("click TurnLeft");
            Assert.Equal("DragonTiger", Front());
            World.Do("drag DragonTiger 940 360");
            Assert.Equal("Sicbo", Front());
            World.Do("drag SwipeArea 340 360");
            Assert.Equal("DragonTiger", Front());

            // A drag past MaxDrag released over the same icon turns, it does not open the game.
            GameObject icon = World.Get<GameIcon>("DragonTiger").gameObject;
            // The press is made at the icon's own screen point, and the pointer then moves 15
            // pixels to the right in a later frame.
            Input.mousePosition = Camera.main.WorldToScreenPoint(icon.transform.position);
            Engine.Send(icon, "OnMouseDown", null);
            // Each Engine.Frame lets the icon handle the press and the move in separate frames, as
            // a real drag would.
            Engine.Frame();
            Input.mousePosition += new Vector3(15, 0, 0);
            Engine.Send(icon, "OnMouseDrag", null);
            Engine.Frame();
            // Unity sends OnMouseUpAsButton only when the release is over the collider that was
            // pressed, so both release messages are sent here.
            Engine.Send(icon, "OnMouseUpAsButton", null);
            Engine.Send(icon, "OnMouseUp", null);
            // Running up to Commands.MaxRun gives any scene load time to happen. The asserts after
            // it then show that the lobby stayed open and the ring kept its turn.
            Engine.Run(Commands.MaxRun);
            Assert.Equal(LobbyScene, Engine.SceneName);
            Assert.Equal("DragonTiger", Front());
        }

        [Theory]
        [InlineData("demo")]
        [InlineData("blank")] // the server sends the kick field empty
        public void TappingRingCsFrontIconAuthenticatesTheGameAndTheLobbyReturnsToIt(string user)
        {
            // Both accounts must reach the game in the same way, whatever the reply's kick field
            // holds.
            World.Login(user, user);
            World.Do("click TurnLeft");
            World.Do("click TurnLeft");
            // Two TurnLeft clicks bring Baccarat to the front. The last assert shows that an icon
            // away from the front cannot be tapped.
            World.Do("tap Baccarat");
            // gameid holds the id as a string and previous_game as an int; both come from
            // Baccarat's id, 3.
            Assert.Equal("3", MainController.Instance().gameid);
            Assert.Equal(3, MainController.Instance().previous_game);

            // Back in the lobby (as a game's exit opens it): the balances shown, Baccarat turned to the front.
            string screen = World.Do("load " + LobbyScene);
            Assert.Equal("Baccarat", Front());
            Assert.Equal("1000.00", World.Shown(screen, "TextBalance"));
            Assert.Equal("200.00", World.Shown(screen, "TextBalance2"));
            // Commands.Tap returns a reason text instead of a screen when its target cannot be
            // tapped.
            Assert.Equal("MonkeyThunderbolt has no enabled collider to tap", Commands.Tap("MonkeyThunderbolt"));
        }

        [Fact]
        public void RingATurnsBySwipeItsFrontTileSelectsAndATapStartsIt()
        {
            World.Login();
            // Dragging the front tile to x 940 at its own y of 252 turns ring A one step. The wait
            // of 2 seconds lets the turn finish before any state is read.
            World.Do("drag A-MonkeyThunderbolt 940 252");
            World.Do("wait 2");
            // Once the turn settles, DragonTiger is the selected game: gameId is 2 and load is
            // true, and a tap then records 2 as previous_game.
            Assert.Equal(2, Lobby().gameId);
            Assert.True(Lobby().load);
            Assert.True(World.Get<ContentScript>("A-DragonTiger").highlightedSprite.activeSelf);
            World.Do("tap A-DragonTiger");
            Assert.Equal(2, MainController.Instance().previous_game);
        }

        [Fact]
        public void AQuickSwipeOfRingAGreysTheTileLeavingTheFrontAndShowsTheOneLeavingTheBack()
        {
            World.Login();
            // The front tile's hidden Platform comes before its icon.
            World.Get<ContentScript>("A-MonkeyThunderbolt").transform.Find("Icon").SetAsLastSibling();
            // A flick, pressed and released in one frame, while the back tiles still fade out.
            GameObject ring = World.Get<ContentRotation>("A-Ring").gameObject;
            // The press at x 640 and the release at x 940 come with no Engine.Frame between them,
            // so the ring sees both in the same frame and gets no drag messages.
            Input.mousePosition = new Vector3(640, 252, 0);
            Engine.Send(ring, "OnMouseDown", null);
            Input.mousePosition = new Vector3(940, 252, 0);
            Engine.Send(ring, "OnMouseUp", null);
            World.Do("wait 2");
            // The tile leaving the front must be exactly Color.grey, and A-SlotMachine must be at
            // full alpha even though it was still fading when the flick came.
            Assert.Equal(Color.grey, Icon("A-MonkeyThunderbolt").color);
            Assert.Equal(1, Icon("A-SlotMachine").color.a);
        }

        [Fact]
        public void RingBTurnsByButtonsAndSwipeItsFrontTileSelectsAndATapStartsIt()
        {
            World.Login();
            // The front tile has a hidden sprite before its icon; Baccarat is still fading out at the back.
            Kit.Add<SpriteRenderer>("Badge", World.Get<ContentScriptAIO>("B-Sicbo").transform).gameObject.SetActive(false);
            World.Get<ContentScriptAIO>("B-Sicbo").transform.Find("Icon").SetAsLastSibling();
            World.Do("click B-TweenLeft");
            World.Do("wait 2");
            Assert.Equal(Color.grey, Icon("B-Sicbo").color);
            Assert.Equal(1, Icon("B-Baccarat").color.a);
            // TweenLeft selects gameId 1, TweenRight returns to 7, and dragging B-Sicbo toward x
            // 340 selects 1 again.
            Assert.Equal(1, Lobby().gameId);
            World.Do("click B-TweenRight");
            World.Do("wait 2");
            Assert.Equal(7, Lobby().gameId);
            World.Do("drag B-Sicbo 340 606");
            World.Do("wait 2");
            Assert.Equal(1, Lobby().gameId);
            World.Do("tap B-MonkeyThunderbolt");
            // previous_game matches the gameId 1 that ring B selected last.
            Assert.Equal(1, MainController.Instance().previous_game);
        }

        [Theory]
        [InlineData("offline", "The game is offline.")]
        [InlineData("closed", "Game under maintenance")]
        [InlineData("moved", "Server error, please contact admin")]
        public void ARefusedGameShowsTheServersReason(string user, string message)
        {
            // Each account name gets a different refusal in the game's authentication reply. Each
            // time the refusal text is shown, Loading is not shown, the lobby stays open and
            // previous_game stays 0.
            World.Login(user, user);
            string screen = World.Do("tap MonkeyThunderbolt");
            Assert.Equal(message, World.Shown(screen, "NoticeMessage"));
            Assert.Null(World.Shown(screen, "Loading"));
            Assert.Equal(LobbyScene, Engine.SceneName);
            Assert.Equal(0, MainController.Instance().previous_game);
        }

        [Fact]
        public void AKickedSessionGoesBackToTheLogin()
        {
            World.Login();
            World.AssertKicked("tap MonkeyThunderbolt");

            // A kick whose reply is otherwise valid opens no game.
            World.Login("kicked", "kicked");
            string screen = World.Do("tap MonkeyThunderbolt");
            // The kicked account's reply is valid apart from the kick, yet the scene still goes to
            // the login and shows the kick notice instead of opening the game.
            Assert.Equal(LoginScene, Engine.SceneName);
            Assert.Equal("You have been kicked, kick reason not specify.", World.Shown(screen, "NoticeMessage"));
        }

        [Fact]
        public void ACommaLocaleReadsTheServersBalances()
        {
            // World.Start opens the login directly, so CommaDecimals can switch the number format
            // before the login reads the server's balances.
            World.Start(LoginScene);
            World.CommaDecimals();
            // With a comma as the decimal separator, the balance is shown as 1000,00 but must
            // still be read as 1000.
            Assert.Equal("1000,00", World.Shown(LogInAgain(), "TextBalance"));
            Commands.Tap("MonkeyThunderbolt");
            // Up to 10 frames are run, stopping as soon as the scene is no longer the lobby, so
            // the next check sees the game's scene early.
            for (int i = 0; i < 10 && Engine.SceneName == LobbyScene; i++)
            {
                Engine.Frame();
            }
            // As the game's scene opens, before it asks the server itself.
            Assert.Equal("MonkeyThunderbolt", Engine.SceneName);
            // balance and balance2 are 1000 and 200, so the server's values were read correctly
            // under the comma format.
            Assert.Equal(1000, MainController.Instance().balance);
            Assert.Equal(200, MainController.Instance().balance2);
        }

        [Fact]
        public void ALostConnectionOnTheGamesAuthShowsANotice()
        {
            World.Login();
            // The server is stopped after the login, so only the game's authentication call fails.
            // The expected notice ends with a space, and the match is exact.
            World.StopServer();
            string screen = World.Do("tap MonkeyThunderbolt");
            Assert.Equal("Unable to connect to the server. ", World.Shown(screen, "NoticeMessage"));
        }

        [Fact]
        public void LogOutAndTheAndroidBackKeyReturnToTheLogin()
        {
            World.Login();
            World.Do("click LogOut");
            Assert.Equal(LoginScene, Engine.SceneName);
            LogInAgain();
            // The platform is set to Android so that Escape acts as the back key.
            World.Do("platform Android");
            World.Do("key Escape");
            Assert.Equal(LoginScene, Engine.SceneName);
            string screen = LogInAgain();
            Assert.Equal("demo", World.Shown(screen, "TextUsername"));
            // After a logout, a back-key return and two more logins, there must be exactly one
            // object named BGM. Coming back to the login must not add a second music object.
            Assert.Single(Engine.SceneObjects(false), g => g.name == "BGM");
        }

        [Fact]
        public void TheLobbysEffectsDoTheirWork()
        {
            string screen = World.Login();
            Assert.Equal("Game Lobby", World.Shown(screen, "Title"));
            Assert.Equal("LogOut0", World.Get<Image>("LogOut").sprite.name);
            Assert.Same(Shader.Find("Sprites/Default"), World.Get<SpriteRenderer>("Backdrop").sharedMaterials[0].shader);
            Assert.Equal("button", AudioDatabase.Instance.GetAudioClip("button").name);

            Image glow = World.Get<Image>("Glow");
            World.Do("wait 1");
            // Glow's alpha rises over time: between 0.2 and 0.25 after one second, and between
            // 0.55 and 0.6 after two.
            Assert.InRange(glow.color.a, 0.2f, 0.25f);
            World.Do("wait 1");
            Assert.InRange(glow.color.a, 0.55f, 0.6f);

            // At a width of 1920 the Title's font size becomes 21. The finally block puts the
            // width back to 1280 even if the assert fails, so later tests do not run at the wider
            // width.
            Screen.width = 1920;
            try
            {
                World.Do("wait 0.1");
                Assert.Equal(21, World.Get<Text>("Title").fontSize);
            }
            finally
            {
                Screen.width = 1280;
            }

            // A highlight that has drifted snaps back to its anchor when its tile comes to the front.
            RectTransform highlight = (RectTransform)World.Get<ContentScript>("A-DragonTiger").highlightedSprite.transform;
            // The highlight is first moved to (30, 40), so its snap back to zero can be seen.
            highlight.anchoredPosition = new Vector2(30, 40);
            World.Do("drag A-MonkeyThunderbolt 940 252");
            World.Do("wait 2");
            Assert.Equal(Vector2.zero, highlight.anchoredPosition);

            // After switching to Chinese and reloading the lobby, the title, the LogOut sprite and
            // its pressed sprite change to their variants ending in 1 instead of 0.
            MainController.Instance().CurrentLanguage = MainController.Language.Chinese;
            screen = World.Do("load " + LobbyScene);
            Assert.Equal("游戏大厅", World.Shown(screen, "Title"));
            Assert.Equal("LogOut1", World.Get<Image>("LogOut").sprite.name);
            Assert.Equal("LogOutPressed1", World.Get<Button>("LogOut").spriteState.pressedSprite.name);
        }
    }
}
