/*
 * Drives the Baccarat scene through text commands and checks the text each command's screen shows,
 * plus objects read straight from the scene. The helpers rebuild what the screen should say from
 * the scene itself. History turns the history panel's sprites into digits, Points scores each side
 * from its card textures, and Winner compares the two scores. UntilWinner polls until the round's
 * result appears. Each test opens the scene fresh as the default user or as bob, then covers
 * betting limits, dragging, cancel and rebet, server failures, dealing, the squeeze, the history
 * and guide panels, and leaving the table.
 */
using System;
using System.Linq;
using System.Net.Http;
using GameHost;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class BaccaratTests
    {
        /// <summary>The history panel newest first, one result digit per slot (0 empty).</summary>
        static string History()
        {
            // Slot i is named "icon{i/3} - {i%3}", so i = 7 reads "icon2 - 1". The sprite name's
            // last digit indexes "1230": a sprite ending in '0' gives "1", and one ending in '3'
            // gives "0". The result is a 21-character string, newest first.
            return string.Concat(Enumerable.Range(0, 21).Select(i => "1230"[World.Get<Image>("icon" + i / 3 + " - " + i % 3).sprite.name.Last() - '0']));
        }

        /// <summary>A side's points from the faces of its cards on the table.</summary>
        static int Points(string side)
        {
            // Only cards within 10 units of x = 0 count as dealt. A card's rank is its texture
            // offset times 13, rounded, plus one, so 1 to 13. Min(10, rank) % 10 scores tens and
            // court cards as 0. The sum is taken mod 10, so ranks 7 and 8 score 15 % 10 = 5, and a
            // rank of 12 scores 0.
            return Enumerable.Range(1, 3).Select(i => World.Get<BaccaratCard>(side + "Card " + i)).Where(c => Math.Abs(c.transform.position.x) < 10)
                .Sum(c => Math.Min(10, (int)Math.Round(c.Front.GetComponent<MeshRenderer>().material.mainTextureOffset.x * 13) + 1) % 10) % 10;
        }

        /// <summary>The winner text the cards on the table call for.</summary>
        static string Winner()
        {
            // Equal points make a tie, and otherwise the higher side wins, matching the text the
            // game shows.
            int player = Points("Player"), banker = Points("Banker");
            return player > banker ? "Player / WIN" : player == banker ? "Tie" : "Banker / WIN";
        }

        static bool FaceUp(string card)
        {
            // A card counts as face up when its y Euler angle is within half a degree of 180.
            return Math.Abs(World.Get<BaccaratCard>(card).transform.eulerAngles.y - 180) < 0.5f;
        }

        /// <summary>A host command without running on, then frames until the winner shows (the mid-round screen).</summary>
        static string UntilWinner(string problem)
        {
            // The command helpers return null when the command is accepted, so a refused command
            // fails here instead of during the polling.
            Assert.Null(problem);
            string screen = "";
            // The loop takes at most 100 quarter-second waits, about 25 seconds. If the winner
            // never appears, the last screen is returned without it, and the caller's asserts
            // fail.
            for (int i = 0; i < 100 && World.Shown(screen, "TextWinner") == null; i++)
            {
                screen = World.Do("wait 0.25");
            }
            return screen;
        }

        [Fact]
        public void OpeningShowsCreditsAndHistory()
        {
            // The default user opens with 1000 in the first credit and 200 in the second.
            string screen = World.Open("Baccarat");
            Assert.Equal("1000.00", World.Shown(screen, "TextCredit"));
            Assert.Equal("200.00", World.Shown(screen, "TextCredit2"));
            // seed 1: the table's history is 1|1|3|3|1|3, newest last
            Assert.Equal("313311" + new string('0', 15), History());
        }

        [Fact]
        public void TapBetsAndRefusals()
        {
            World.Open("Baccarat");
            World.Do("click Chip3");
            // Chip3 stakes 100, and the whole stake comes out of the second credit, which drops
            // from 200 to 100.
            string screen = World.Do("click BetPlayer");
            Assert.Equal("100.00", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("100.00", World.Shown(screen, "TextCredit2"));
            Assert.Equal(1, World.Get<BaccaratBetButton>("BetPlayer").transform.childCount);
            // the chip lands in the MaxWidth x MaxHeight (1 x 1) box around the area, at world (-3, -1)
            Transform chip = World.Get<BaccaratBetButton>("BetPlayer").transform.GetChild(0);
            Assert.True(Vector3.Distance(chip.position, chip.parent.position) < 1);

            screen = World.Do("click BetBanker");
            // Once the player side holds a bet, a bet on the banker is refused with this notice.
            Assert.Equal("You can only bet on player and draw.", World.Shown(screen, "NoticeMessage"));
            World.Do("click CloseNotice");
            World.Do("click Chip4");
            screen = World.Do("click BetPlayer");
            // Chip4 adds 500. The remaining 100 of the second credit goes first, and the other 400
            // comes from the first credit: 1000 - 400 = 600.
            Assert.Equal("600.00", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("600.00", World.Shown(screen, "TextCredit"));
            Assert.Equal("0.00", World.Shown(screen, "TextCredit2"));
            screen = World.Do("click BetTie");
            // Another 500 would bring the total to 1100, past the 1000 cap, so the bet is refused
            // and the total stays at 600.
            Assert.Equal("You only allow to bet maximum 1000 credit.", World.Shown(screen, "NoticeMessage"));
            Assert.Equal("600.00", World.Shown(screen, "TextTotalBet"));

            // bob holds 50 + 25
            World.Open("Baccarat", user: "bob", password: "bob123");
            World.Do("click Chip3");
            screen = World.Do("click BetTie");
            // Bob's 75 in all cannot cover a 100 chip, so nothing is staked.
            Assert.Equal("You don't have enough credit to place more bet.", World.Shown(screen, "NoticeMessage"));
            Assert.Equal("0", World.Shown(screen, "TextTotalBet"));
        }

        [Fact]
        public void DraggedChipBetsOnNearestArea()
        {
            World.Open("Baccarat");
            // banker area: world (3, -1), screen (856, 288); the chip hangs half a unit up-right of the pointer
            string screen = World.Do("drag Chip1 820 252");
            // Dragging a chip also selects it, and it bets its 10 on the banker area.
            Assert.True(World.Get<Toggle>("Chip1").isOn);
            Assert.Equal("10.00", World.Shown(screen, "TextTotalBet"));
            Assert.Equal(1, World.Get<BaccaratBetButton>("BetBanker").transform.childCount);

            // Dropped far from every area, the chip bets nothing, and no loose chip object is left
            // behind.
            screen = World.Do("drag Chip2 820 600");
            Assert.Equal("10.00", World.Shown(screen, "TextTotalBet"));
            Assert.Null(Commands.Find<BaccaratChip>("chip"));
        }

        [Fact]
        public void CancelAndRebetShowTheSettledCredits()
        {
            World.Open("Baccarat");
            World.Do("click Chip1");
            World.Do("click BetTie");
            string screen = World.Do("click Cancel");
            Assert.Equal("0", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("200.00", World.Shown(screen, "TextCredit2"));
            // No round has been dealt yet, so there is no stake to repeat and Rebet is not
            // offered.
            Assert.DoesNotContain("Rebet", screen);
            Assert.Equal(0, World.Get<BaccaratBetButton>("BetTie").transform.childCount);

            World.Do("click BetTie");
            World.Do("click Deal");
            // Rebet puts back the single 10 chip that was on the tie when Deal was clicked.
            screen = World.Do("click Rebet");
            Assert.Equal("10.00", World.Shown(screen, "TextTotalBet"));
            Assert.Equal(1, World.Get<BaccaratBetButton>("BetTie").transform.childCount);
            // after a round Cancel shows the balances the server settled, not those of the opening;
            // a chip added to the rebet and cancelled stays out of the next rebet
            World.Do("click BetTie");
            screen = World.Do("click Cancel");
            // MainController holds the balances as last set by the server's reply, which Cancel
            // must show.
            Assert.Equal(MainController.Instance().balance.ToString("f2"), World.Shown(screen, "TextCredit"));
            Assert.Equal(MainController.Instance().balance2.ToString("f2"), World.Shown(screen, "TextCredit2"));
            Assert.Contains("Rebet", screen);
            Assert.Equal("10.00", World.Shown(World.Do("click Rebet"), "TextTotalBet"));
            Assert.Equal(1, World.Get<BaccaratBetButton>("BetTie").transform.childCount);
        }

        [Fact]
        public void ADealTheServerDoesNotPlayKeepsTheBet()
        {
            World.Open("Baccarat");
            World.Do("click Chip1");
            World.Do("click BetTie");
            World.StopServer();
            string screen = World.Do("click Deal");
            // When the server cannot be reached, the deal is dropped and the betting areas stay
            // usable.
            Assert.Equal("Unable to connect to the server. ", World.Shown(screen, "NoticeMessage"));
            Assert.True(World.Get<Button>("BetBanker").interactable);
            World.Do("click CloseNotice");
            // This adds a second chip. The Rebet below restores only the one chip that was dealt.
            World.Do("click BetTie");
            // nothing was taken: Cancel shows the opening balances, and Rebet the bet that was dealt
            screen = World.Do("click Cancel");
            Assert.Equal("1000.00", World.Shown(screen, "TextCredit"));
            Assert.Equal("200.00", World.Shown(screen, "TextCredit2"));
            World.Do("click Rebet");
            Assert.Equal(1, World.Get<BaccaratBetButton>("BetTie").transform.childCount);

            // bob (50 + 25) stakes his 50 at Sicbo on another device meanwhile and loses: the server refuses this deal
            World.Open("Baccarat", user: "bob", password: "bob123");
            World.Do("click Chip2");
            World.Do("click BetTie");
            using (HttpClient http = new HttpClient())
            {
                // GAME_SERVER must point at the same server the scene uses, or the direct bets
                // below land elsewhere.
                string server = Environment.GetEnvironmentVariable("GAME_SERVER") + "/remote/";
                // The helper sends a blocking form-encoded POST and returns the body as text.
                Func<string, string, string> post = (page, form) => http.PostAsync(server + page, new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
                // The session id comes from auth.ssid in the login reply, and the bet below needs
                // it.
                string ssid = (string)JObject.Parse(post("login.php", "username=bob&password=bob123"))["auth"]["ssid"];
                post("SlotArcade.php", "ssid=" + ssid + "&gameid=7&bettype=b&betamt=50");
            }
            screen = World.Do("click Deal");
            // The client still counts on bob's old balance, but the server now holds only 0 + 25
            // and refuses the stake.
            Assert.Equal("Insufficient balance", World.Shown(screen, "NoticeMessage"));
            World.Do("click CloseNotice");
            screen = World.Do("click Cancel");
            // After the refusal, Cancel shows the balances from the server's reply, not those bob
            // opened with.
            Assert.Equal("0.00", World.Shown(screen, "TextCredit"));
            Assert.Equal("25.00", World.Shown(screen, "TextCredit2"));
        }

        [Fact]
        public void DealShowsTheServersWinnerThenResets()
        {
            World.Open("Baccarat");
            string before = History();
            World.Do("click Chip1");
            World.Do("click BetTie");
            string screen = UntilWinner(Commands.Click("Deal"));
            int player = Points("Player"), banker = Points("Banker");
            Assert.Equal(Winner(), World.Shown(screen, "TextWinner"));
            // Only a tie pays on this 10 tie bet, and the total win is 90.
            Assert.Equal((player == banker ? 90 : 0).ToString("f2"), World.Shown(screen, "TextTotalWin"));
            Assert.True(FaceUp("PlayerCard 2") && FaceUp("BankerCard 2"));
            // 1000 + 200 - 10 staked = 1190, and a tie adds the 90 win.
            Assert.Equal(1190 + (player == banker ? 90 : 0), MainController.Instance().balance + MainController.Instance().balance2);
            // While the result shows, drags are refused with this message.
            Assert.Equal("the screen takes no drags now (the event system is off)", Commands.Drag("Chip1", 820, 252));

            screen = World.Do("wait 3.5");
            Assert.Null(World.Shown(screen, "TextWinner"));
            Assert.Equal("0", World.Shown(screen, "TextTotalBet"));
            Assert.Equal(MainController.Instance().balance2.ToString("f2"), World.Shown(screen, "TextCredit2"));
            // The new result goes in front as 1 for player, 2 for tie or 3 for banker, and the
            // oldest 20 slots shift back by one.
            Assert.Equal((player > banker ? "1" : player == banker ? "2" : "3") + before.Substring(0, 20), History());
            Assert.True(World.Get<Button>("BetBanker").interactable);
            Assert.Contains("Rebet", screen);
        }

        [Fact]
        public void LargerStakeCardWaitsForTheSqueeze()
        {
            World.Open("Baccarat");
            // A 100 stake on the banker on this platform stops the deal at the banker's second
            // card, waiting for the player to squeeze it.
            World.Do("platform OSXPlayer");
            World.Do("click Chip3");
            World.Do("click BetBanker");
            string screen = World.Do("click Deal");
            BaccaratMain main = World.Get<BaccaratMain>("Baccarat");
            Transform card = main.GetComponent<BendScript>().Card.transform;
            Assert.True(main.Halt);
            Assert.Contains("Rotate", screen);
            Assert.True(FaceUp("PlayerCard 1") && FaceUp("PlayerCard 2") && FaceUp("BankerCard 1"));
            Assert.False(FaceUp("BankerCard 2"));
            // The squeeze card starts at local y = -3. Rotate lifts it to -2 and turns it 90
            // degrees about z.
            Assert.Equal(-3f, card.localPosition.y);

            World.Do("click Rotate");
            Assert.Equal(-2f, card.localPosition.y);
            Assert.Equal(90f, card.eulerAngles.z, 0.5f);

            // dragged up past the top: the card is shown, the group closes and the deal turns the table card
            Assert.Null(Commands.Drag("SqueezeCard", 640, 700));
            World.Do("wait 3.5");
            Assert.False(main.Halt);
            Assert.Null(Commands.Find<Button>("Rotate"));
            Assert.True(FaceUp("BankerCard 2"));

            // the banker's third card waits for its own squeeze; the winner shows after it
            World.Do("wait 3");
            Assert.True(main.Halt);
            // The trailing 3.5 in the command waits that many seconds after the drag, long enough
            // for the winner to show.
            screen = World.Do("drag SqueezeCard 640 700 3.5");
            Assert.Equal(Winner(), World.Shown(screen, "TextWinner"));
        }

        [Fact]
        public void NextMatchHistoryAndGuide()
        {
            World.Open("Baccarat");
            string before = History();
            string screen = World.Do("click Next");
            // Next adds one result in front without taking any credit.
            Assert.Equal(before.Substring(0, 20), History().Substring(1));
            Assert.Equal("1000.00", World.Shown(screen, "TextCredit"));
            Assert.Equal("200.00", World.Shown(screen, "TextCredit2"));

            World.Do("click HistoryButton");
            // Each click toggles the sheet between y = 3 and y = -3.
            Assert.Equal(3f, World.Get<RectTransform>("HistorySheet").anchoredPosition.y);
            World.Do("click HistoryButton");
            Assert.Equal(-3f, World.Get<RectTransform>("HistorySheet").anchoredPosition.y);

            Assert.NotNull(World.Shown(World.Do("click GuideButton"), "Guide"));
            Assert.Null(World.Shown(World.Do("click GuideButton"), "Guide"));
        }

        [Fact]
        public void ExitBackKeyKickAndFailure()
        {
            // The lobby scene name is built from the project name.
            string lobby = "GameContent_" + MainController.Project;
            World.Open("Baccarat");
            string screen = World.Do("click Exit");
            Assert.Equal(lobby, Engine.SceneName);
            // The lobby shows the balances the table left.
            Assert.Equal("1000.00", World.Shown(screen, "TextBalance"));
            Assert.Equal("200.00", World.Shown(screen, "TextBalance2"));

            World.Open("Baccarat");
            World.Do("platform Android");
            World.Do("key Escape");
            Assert.Equal(lobby, Engine.SceneName);

            World.Open("Baccarat");
            // AssertKicked runs Exit for a session the server rejects.
            World.AssertKicked("click Exit");

            World.Open("Baccarat");
            World.StopServer();
            screen = World.Do("click Exit");
            Assert.Equal(lobby, Engine.SceneName);
            // Offline, Exit still reaches the lobby, and the notice text ends with a space.
            Assert.Equal("Unable to connect to the server. ", World.Shown(screen, "NoticeMessage"));
        }
    }
}
