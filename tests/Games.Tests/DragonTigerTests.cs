/*
 * Exercises the Dragon Tiger scene through text commands, checking the screen text, scene objects
 * and MainController's balances. Icons reads the 14-slot history panel as digits, and Digit turns
 * a shown winner into the same digit, so the tests can predict the panel after a round. MidRound
 * starts a round and returns the screen four seconds later while the winner shows. The tests cover
 * chip values and bet refusals, dragging chips, cancel and rebet, dealing with the server's
 * balances, rounds without bets, the history and guide panels, and exits.
 */
using System;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class DragonTigerTests
    {
        private const string Lobby = "GameContent_" + MainController.Project;

        // The history panel's 14 slots, newest first, as the reply's digits (0 = empty).
        private static string Icons()
        {
            string[] icons = { "EmptyIcon", "TigerIcon", "TieIcon", "DragonIcon" };
            // Slot i is "icon{i/2} - {i%2}", and its sprite's index in the array is its digit:
            // empty 0, tiger 1, tie 2, dragon 3. An unlisted sprite name gives -1.
            return string.Concat(Enumerable.Range(0, 14).Select(i => Array.IndexOf(icons, World.Get<Image>("icon" + i / 2 + " - " + i % 2).sprite.name)));
        }

        private static string Digit(string winner)
        {
            // Uses the same order as Icons, so "DRAGON" gives "3" and an empty winner gives "0".
            return Array.IndexOf(new[] { "", "TIGER", "TIE", "DRAGON" }, winner).ToString();
        }

        // The screen while the winner of the round the button starts shows.
        private static string MidRound(string button)
        {
            // Null means the click was accepted. The four seconds of engine time land inside the
            // span where the winner is shown.
            Assert.Null(Commands.Click(button));
            Engine.Wait(4);
            return Commands.Screen();
        }

        [Fact]
        public void OpeningShowsTheCreditsAndTheTablesHistory()
        {
            string screen = World.Open("DragonTiger");
            Assert.Equal("1000.00", World.Shown(screen, "TextCredit"));
            Assert.Equal("200.00", World.Shown(screen, "TextCredit2"));
            // The tie pays at 1 : 8.
            Assert.Equal("1 : 8", World.Shown(screen, "TiePayRate"));
            // Seed 1: the opening reply's history is "1|2|1|1|1|1", read from its end.
            Assert.Equal("11112100000000", Icons());
        }

        [Fact]
        public void ChipsAndBetsWithTheirRefusals()
        {
            World.Open("DragonTiger");
            World.Do("click Chip3");
            string screen = World.Do("click Dragon");
            // Chip3 is worth 50, and it comes out of the second credit: 200 - 50 = 150.
            Assert.Equal("50.00", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("150.00", World.Shown(screen, "TextCredit2"));
            // The screen lists each chip toggle with [x] when it is selected.
            Assert.Contains("Chip3[x], Chip4[ ]", screen);
            screen = World.Do("click Tiger");
            // Once dragon holds a bet, tiger is refused, and the reverse holds after Cancel.
            Assert.Equal("You can only bet on dragon and draw.", World.Shown(screen, "NoticeMessage"));

            World.Do("click Cancel");
            World.Do("click Tiger");
            screen = World.Do("click Dragon");
            Assert.Equal("You can only bet on tiger and draw.", World.Shown(screen, "NoticeMessage"));

            World.Do("click Cancel");
            World.Do("click Chip5");
            World.Do("click Tie");
            World.Do("click Tie");
            screen = World.Do("click Tie");
            // Two 500 chips make 1000. A third would exceed the cap, so the total stays at 1000.
            Assert.Equal("You can only bet not more than 1000 credit.", World.Shown(screen, "NoticeMessage"));
            Assert.Equal("1000.00", World.Shown(screen, "TextTotalBet"));

            // bob has 50.00 + 25.00.
            World.Open("DragonTiger", user: "bob", password: "bob123");
            World.Do("click Chip4");
            screen = World.Do("click Tie");
            // Chip4 is 100, more than bob's 75, so nothing is staked.
            Assert.Equal("You are out of credit to bet.", World.Shown(screen, "NoticeMessage"));
            Assert.Equal("0", World.Shown(screen, "TextTotalBet"));
        }

        [Fact]
        public void DraggingAChipOntoAnAreaBetsItsValue()
        {
            World.Open("DragonTiger");
            World.Do("click Chip4");
            World.Do("click Chip1");
            // Dragging Chip4 selects it in place of Chip1 and stakes its 100 on the tiger area.
            string screen = World.Do("drag Chip4 960 360");
            Assert.Equal("100.00", World.Shown(screen, "TextTotalBet"));
            Assert.Contains("Chip1[ ], Chip2[ ], Chip3[ ], Chip4[x]", screen);
            Assert.Single(World.Get<DragonTigerBetButton>("Tiger").transform.Cast<Transform>());
            // A chip dropped away from every area stakes nothing and leaves no loose chip.
            screen = World.Do("drag Chip0 640 680");
            Assert.Equal("100.00", World.Shown(screen, "TextTotalBet"));
            Assert.Null(Commands.Find<DragonTigerChip>("chip"));

            // With the same draws a chip lands at the same spot of its own area, the tie's at the
            // origin and the tiger's away from it.
            UnityEngine.Random.InitState(7);
            World.Do("click Tie");
            UnityEngine.Random.InitState(7);
            World.Do("click Tiger");
            Vector3 tie = World.Get<DragonTigerBetButton>("Tie").transform.GetChild(0).localPosition;
            // Child 1 is used because child 0 is the chip dragged onto the tiger area earlier.
            Vector3 tiger = World.Get<DragonTigerBetButton>("Tiger").transform.GetChild(1).localPosition;
            Assert.Equal(tie.x, tiger.x, 3);
            Assert.Equal(tie.y, tiger.y, 3);
        }

        [Fact]
        public void CancelClearsTheTableAndRebetRepeatsTheLastRound()
        {
            string screen = World.Open("DragonTiger");
            Assert.DoesNotContain("Rebet", screen);
            World.Do("click Chip2");
            World.Do("click Tie");
            World.Do("click Dragon");
            screen = World.Do("click Cancel");
            Assert.Equal("0", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("200.00", World.Shown(screen, "TextCredit2"));
            // Without a dealt round, there is nothing to repeat.
            Assert.DoesNotContain("Rebet", screen);
            Assert.Empty(World.Get<DragonTigerBetButton>("Dragon").transform.Cast<Transform>());

            World.Do("click Tie");
            World.Do("click Dragon");
            screen = World.Do("click Deal");
            Assert.Contains("Rebet", screen);
            string credit = World.Shown(screen, "TextCredit");
            screen = World.Do("click Rebet");
            // Chip2 is 10, so the dealt round was 10 on tie plus 10 on dragon, and Rebet stakes
            // the 20 again.
            Assert.Equal("20.00", World.Shown(screen, "TextTotalBet"));
            Assert.Equal((double.Parse(credit) - 20).ToString("f2"), World.Shown(screen, "TextCredit"));
            // Rebet places one chip on each area that was bet, matching the dealt round.
            Assert.Single(World.Get<DragonTigerBetButton>("Tie").transform.Cast<Transform>());

            // A stake added after a rebet and cancelled is not repeated by the next rebet.
            World.Do("click Tie");
            World.Do("click Cancel");
            screen = World.Do("click Rebet");
            // The extra tie chip was cancelled, so the rebet still totals 20.
            Assert.Equal("20.00", World.Shown(screen, "TextTotalBet"));
            Assert.Single(World.Get<DragonTigerBetButton>("Tie").transform.Cast<Transform>());
        }

        [Fact]
        public void DealShowsTheCardsTheWinnerAndTheServersBalances()
        {
            World.Open("DragonTiger");
            string history = Icons();
            World.Do("click Chip4");
            World.Do("click Dragon");
            string screen = MidRound("Deal");
            string winner = World.Shown(screen, "TextWinner");
            // A dragon win pays 200 on the 100 stake, which is the stake back plus an even win;
            // any other result pays nothing.
            string win = winner == "DRAGON" ? "200.00" : "0.00";
            Assert.Equal(win, World.Shown(screen, "TextTotalWin"));
            Assert.Equal(new Vector3(-2, 2.6f, 0), World.Get<DragonTigerCard>("DragonCard").transform.position);
            // A y angle of 180 is the face-up turn of a card.
            Assert.Equal(180, World.Get<DragonTigerCard>("TigerCard").transform.eulerAngles.y, 1);

            screen = World.Do("wait 10");
            Assert.Null(World.Shown(screen, "TextWinner"));
            // The 100 stake came from the second credit, so the first credit grows only by the
            // win.
            Assert.Equal((1000 + double.Parse(win)).ToString("f2"), World.Shown(screen, "TextCredit"));
            Assert.Equal("100.00", World.Shown(screen, "TextCredit2"));
            // Deal is offered again once the round is over.
            Assert.Contains("(Deal)", screen);
            // The new result goes in front, and the oldest 13 slots shift back.
            Assert.Equal(Digit(winner) + history.Substring(0, 13), Icons());
        }

        [Fact]
        public void NextMatchPlaysARoundWithoutBets()
        {
            World.Open("DragonTiger");
            string history = Icons();
            string winner = World.Shown(MidRound("NextMatch"), "TextWinner");
            string screen = World.Do("wait 10");
            Assert.Equal(Digit(winner) + history.Substring(0, 13), Icons());
            Assert.Equal("1000.00", World.Shown(screen, "TextCredit"));
            Assert.Equal("200.00", World.Shown(screen, "TextCredit2"));
        }

        [Fact]
        public void TheServerRefusingTheStakeShowsItsNoticeAndItsBalances()
        {
            // The account was spent elsewhere: the client still counts on more than the server holds.
            World.Open("DragonTiger", user: "bob", password: "bob123");
            // The client thinks bob holds 5000 and lets the 100 bet through, but the server holds
            // only 75.
            MainController.Instance().balance = 5000;
            World.Do("click Chip4");
            World.Do("click Dragon");
            string screen = World.Do("click Deal");
            Assert.Equal("Insufficient balance", World.Shown(screen, "NoticeMessage"));
            // After the refusal, the credits shown come from the server, and the bet can still be
            // repeated.
            Assert.Equal("50.00", World.Shown(screen, "TextCredit"));
            Assert.Equal("25.00", World.Shown(screen, "TextCredit2"));
            Assert.Contains("Rebet", screen);
        }

        [Fact]
        public void HistoryPanelSlidesInAndOut()
        {
            World.Open("DragonTiger");
            RectTransform panel = World.Get<RectTransform>("HistoryPanel");
            World.Do("click HistoryButton");
            // Each click toggles the panel between y = -300 and y = 300.
            Assert.Equal(-300, panel.anchoredPosition.y);
            World.Do("click HistoryButton");
            Assert.Equal(300, panel.anchoredPosition.y);
        }

        [Fact]
        public void GuidePagesLanguageAndReopening()
        {
            World.Open("DragonTiger");
            string screen = World.Do("click GuideButton");
            Assert.Equal("规则 第1页", World.Shown(screen, "chi"));
            // The first page offers no Previous.
            Assert.DoesNotContain("Previous", screen);
            screen = World.Do("click Next");
            Assert.Equal("规则 第2页", World.Shown(screen, "chi"));
            screen = World.Do("click English");
            Assert.Equal("Rules page 2", World.Shown(screen, "eng"));
            // Switching language keeps the page and hides the Chinese text.
            Assert.Null(World.Shown(screen, "chi"));
            Assert.Contains("Previous", screen);
            World.Do("click Next");
            World.Do("click CloseGuide");
            screen = World.Do("click GuideButton");
            // Reopening starts at page 1 again but keeps English.
            Assert.Equal("Rules page 1", World.Shown(screen, "eng"));
            Assert.Equal("Rules page 2", World.Shown(World.Do("click Next"), "eng"));
        }

        [Fact]
        public void ExitAndTheBackKeyReturnToTheLobby()
        {
            World.Open("DragonTiger");
            World.Do("click Chip4");
            World.Do("click Tie");
            // The credit is read right after Deal, once the 100 stake has been taken.
            string credit = World.Shown(World.Do("click Deal"), "TextCredit");
            string screen = World.Do("click Exit");
            Assert.Equal(Lobby, Engine.SceneName);
            Assert.Equal(credit, World.Shown(screen, "TextBalance"));
            // The 100 stake came from the second credit, leaving 100.
            Assert.Equal("100.00", World.Shown(screen, "TextBalance2"));

            // This reloads the scene without logging in again, then uses the Android back key.
            World.Do("load DragonTiger");
            World.Do("platform Android");
            World.Do("key Escape");
            Assert.Equal(Lobby, Engine.SceneName);
        }

        [Fact]
        public void ExitWhenKickedGoesToLoginAndWhenOfflineToTheLobby()
        {
            World.Open("DragonTiger");
            World.AssertKicked("click Exit");

            World.Open("DragonTiger");
            World.StopServer();
            string screen = World.Do("click Exit");
            Assert.Equal(Lobby, Engine.SceneName);
            // Trim drops the notice's trailing space.
            Assert.Equal("Unable to connect to the server.", World.Shown(screen, "NoticeMessage").Trim());
        }
    }
}
