/*
 * Checks the MonkeyThunderbolt game scene, which World.Open enters directly. The tests click its
 * chips, pair bets, undo, clear, race, guide, history and exit controls, then read the screen text
 * that World.Do returns. Pairs names each pair of the six monkeys as "a-b" with a < b; these names
 * are the keys of the Bet, Stake and Payout fields. Buttons reads the screen's last line, where
 * the tests expect a name in parentheses while that button cannot be used, such as StartRaceButton
 * before any bet.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class MonkeyTests
    {
        private const string Lobby = "GameContent_" + MainController.Project;
        /// <summary>
        /// For a from 1 to 5, b runs from a+1 to 6, which is 6−a values. That gives 5+4+3+2+1 = 15
        /// pairs, from 1-2 to 5-6 in that order, and the race test looks up a sorted pair's index
        /// in this order.
        /// </summary>
        private static readonly string[] Pairs = Enumerable.Range(1, 6).SelectMany(a => Enumerable.Range(a + 1, 6 - a).Select(b => a + "-" + b)).ToArray();

        private static string[] Buttons(string screen)
        {
            // The last line must start with "buttons: " and list names split by a comma and a
            // space. Substring throws if that line is shorter than the prefix, for example an
            // empty line after a trailing newline.
            return screen.Split('\n').Last().Substring("buttons: ".Length).Split(", ");
        }

        private static string[] Lines(string screen, string name)
        {
            // Only lines starting with the name plus ": " match, so a name never matches a longer
            // field that merely begins with it.
            return screen.Split('\n').Where(l => l.StartsWith(name + ": ")).ToArray();
        }

        [Fact]
        public void OpeningShowsCreditsHistoryAndAPayoutOnEveryPair()
        {
            string screen = World.Open("MonkeyThunderbolt");
            Assert.Equal("1000.00", World.Shown(screen, "CreditText"));
            Assert.Equal("200.00", World.Shown(screen, "Credit2Text"));
            // The 15 payouts, sorted, must equal these 15 distinct values, so every pair has its
            // own payout, from 3 up to 1000.
            Assert.Equal(new[] { 3, 4, 5, 8, 10, 20, 30, 60, 80, 100, 125, 175, 200, 500, 1000 }, Pairs.Select(p => int.Parse(World.Shown(screen, "Payout " + p))).OrderBy(v => v));
            Assert.Equal(6, Lines(screen, "Pair").Length);
            Assert.Contains("(StartRaceButton)", Buttons(screen));
            Assert.Contains("(UndoButton)", Buttons(screen));
        }

        [Fact]
        public void ChipBetsOnAPairUntilBalanceAndCreditRunOut()
        {
            World.Open("MonkeyThunderbolt");
            World.Do("click Chip 500");
            // The 500 chip is taken from Credit2 first, bringing it from 200 to 0, and the other
            // 300 from Credit, bringing it from 1000 to 700.
            string screen = World.Do("click Bet 1-2");
            Assert.Equal("500", World.Shown(screen, "Stake 1-2"));
            Assert.Equal("0.00", World.Shown(screen, "Credit2Text"));
            Assert.Equal("700.00", World.Shown(screen, "CreditText"));
            Assert.Contains("StartRaceButton", Buttons(screen));

            World.Do("click Bet 1-2");
            // The second 500 brings 1-2 to 1000 and leaves Credit at 200, so the next 500, on 1-3,
            // is refused with a notice and leaves every stake as it was.
            screen = World.Do("click Bet 1-3");
            Assert.Equal("You don't have enough credit to place more bet.", World.Shown(screen, "NoticeMessage"));
            Assert.Equal("1000", World.Shown(screen, "Stake 1-2"));
            Assert.Equal("0", World.Shown(screen, "Stake 1-3"));
            Assert.Equal("200.00", World.Shown(screen, "CreditText"));
        }

        [Fact]
        public void UndoTakesBackOneBetAndAHeldPressTakesBackAll()
        {
            World.Open("MonkeyThunderbolt");
            World.Do("click Chip 10");
            foreach (string pair in new[] { "1-2", "1-2", "1-3", "1-4" })
            {
                World.Do("click Bet " + pair);
            }
            // Four bets of 10 take 40 from Credit2's 200, leaving 160. Undo removes only the last
            // one, the bet on 1-4, so Credit2 goes back to 170.
            string screen = World.Do("click UndoButton");
            Assert.Equal("0", World.Shown(screen, "Stake 1-4"));
            Assert.Equal("10", World.Shown(screen, "Stake 1-3"));
            Assert.Equal("170.00", World.Shown(screen, "Credit2Text"));

            // The asserts read the screen returned by the press, before the release. Holding the
            // press has already taken back every remaining bet, restored Credit2 to 200 and greyed
            // Undo and StartRace again.
            screen = World.Do("press UndoButton");
            World.Do("release UndoButton");
            Assert.Equal("0", World.Shown(screen, "Stake 1-2"));
            Assert.Equal("0", World.Shown(screen, "Stake 1-3"));
            Assert.Equal("200.00", World.Shown(screen, "Credit2Text"));
            Assert.Contains("(UndoButton)", Buttons(screen));
            Assert.Contains("(StartRaceButton)", Buttons(screen));
        }

        [Fact]
        public void ClearTakesEveryBetAndLeavesNothingToUndo()
        {
            World.Open("MonkeyThunderbolt");
            World.Do("click Chip 100");
            World.Do("click Bet 2-3");
            World.Do("click Bet 2-3");
            // Both 100 bets came out of Credit2's 200, so clearing puts Credit2 back to 200 and
            // leaves Credit at 1000.
            string screen = World.Do("click ClearBetButton");
            Assert.Equal("0", World.Shown(screen, "Stake 2-3"));
            Assert.Equal("1000.00", World.Shown(screen, "CreditText"));
            Assert.Equal("200.00", World.Shown(screen, "Credit2Text"));
            Assert.Contains("(UndoButton)", Buttons(screen));
            Assert.Contains("(StartRaceButton)", Buttons(screen));

            // The pointer still reaches the greyed Undo; it must find no stake to take back.
            screen = World.Do("press UndoButton");
            Assert.Equal("0", World.Shown(screen, "Stake 2-3"));
            Assert.Equal("200.00", World.Shown(screen, "Credit2Text"));
        }

        [Fact]
        public void RaceFollowsTheServerThenSkipReturnsWithItsCredits()
        {
            // Seed 152: the first race has a free monkey, an eagle and a jackpot.
            World.Open("MonkeyThunderbolt", 152);
            // A 10 chip on each of the 15 pairs costs 150, all of it taken from Credit2, which
            // leaves the 50 checked after Skip.
            World.Do("click Chip 10");
            string screen = null;
            foreach (string p in Pairs)
            {
                screen = World.Do("click Bet " + p);
            }
            // The payouts are read before the race, so the Payrate shown later can be compared
            // with what the board showed.
            string[] payouts = Pairs.Select(p => World.Shown(screen, "Payout " + p)).ToArray();
            // Commands.Click returns null when the click is accepted; otherwise it returns a
            // reason text.
            Assert.Null(Commands.Click("StartRaceButton"));
            screen = World.Do("wait 8");
            // The monkeys are found by the names Monkey1 to Monkey6, so monkeys[i] is monkey
            // number i+1, and GetEagle's result from 1 to 6 is used as monkeys[eagle - 1].
            GameObject[] monkeys = Enumerable.Range(1, 6).Select(i => GameObject.Find("Monkey" + i)).ToArray();
            int eagle = MonkeyMain.GetEagle();
            Assert.InRange(eagle, 1, 6);
            Assert.True(Camera.main.transform.position.y > 0);
            // Eight seconds in, the camera has risen above y 0 and every monkey except the one
            // GetEagle names is playing monkey_climb.
            Assert.All(monkeys.Where((m, i) => i + 1 != eagle), m => Assert.Equal("monkey_climb", m.GetComponent<Animator>().state));

            // Checks every 0.25 seconds, at most 40 times, which is 10 seconds, for a Result line.
            // If none appears, the Split below throws on null.
            for (int i = 0; i < 40 && World.Shown(screen, "Result") == null; i++)
            {
                screen = World.Do("wait 0.25");
            }
            string[] pair = World.Shown(screen, "Result").Split(" - ");
            // Result reads "x - y". Its first two numbers must be the two highest monkeys, highest
            // first, compared by the text after "Monkey" in their names.
            Assert.Equal(pair.Take(2), monkeys.OrderByDescending(m => m.transform.position.y).Take(2).Select(m => m.name.Substring(6)));
            // The pair is sorted, for example 5 and 2 become "2-5", to find its index in Pairs;
            // the payout at that index must match Payrate.
            Assert.Equal(payouts[System.Array.IndexOf(Pairs, string.Join("-", pair.Take(2).OrderBy(p => p)))], World.Shown(screen, "Payrate"));
            Assert.Equal("monkey_fall", monkeys[eagle - 1].GetComponent<Animator>().state);
            // The eagle's monkey falls below StartPoint, and the Cloud on its stick is shown.
            Assert.True(monkeys[eagle - 1].transform.position.y < MonkeyMain.Instance().StartPoint);
            Assert.True(GameObject.Find("Stick" + eagle).transform.Find("Cloud").gameObject.activeSelf);
            string free = World.Shown(screen, "FreeMonkey");
            int jackpot = int.Parse(World.Shown(screen, "Jackpot"));
            Assert.True(jackpot > 0);

            screen = World.Do("wait 7");
            Assert.Equal(string.Join(" - ", pair), World.Get<Text>("History 0/Pair").text);
            Assert.Equal(free, World.Get<Text>("History 0/Free").text);
            // A bet button counts as won when its image shows Sprites[1]; exactly three do.
            MonkeyBetButton[] won = Pairs.Select(p => World.Get<MonkeyBetButton>("Bet " + p)).Where(b => b.ButtonImage.sprite == b.Sprites[1]).ToArray();
            Assert.Equal(3, won.Length);
            // Each bet was 10, so the win is 10 times the sum of the won pairs' payouts plus the
            // jackpot. For example, payouts 3, 5 and 8 with a jackpot of 4 give 10 × 20 = 200.
            int win = 10 * (won.Sum(b => b.GetPayout()) + jackpot);
            Assert.Equal(win.ToString(), World.Shown(screen, "WinText"));
            Assert.Contains("SkipButton", Buttons(screen));

            screen = World.Do("click SkipButton");
            // Skip adds the win to Credit's 1000, shown with two decimals. Credit2 stays at the 50
            // left after staking, and the stakes reset.
            Assert.Equal((1000 + win).ToString("f2"), World.Shown(screen, "CreditText"));
            Assert.Equal("50.00", World.Shown(screen, "Credit2Text"));
            Assert.Equal("0", World.Shown(screen, "Stake 1-2"));
            Assert.Contains("(StartRaceButton)", Buttons(screen));
        }

        [Fact]
        public void GuidePagesAndHistoryDrawer()
        {
            World.Open("MonkeyThunderbolt");
            string screen = World.Do("click GuideButton");
            Assert.Equal("Guide page 1", World.Shown(screen, "GuidePage1"));
            // DoesNotContain checks the whole list of names, so the button must be missing from
            // the list entirely, not merely greyed.
            Assert.DoesNotContain("ButtonPrevious", Buttons(screen));
            World.Do("click ButtonNext");
            screen = World.Do("click ButtonNext");
            Assert.Equal("Guide page 3", World.Shown(screen, "GuidePage3"));
            Assert.Null(World.Shown(screen, "GuidePage1"));
            Assert.DoesNotContain("ButtonNext", Buttons(screen));
            screen = World.Do("click CloseGuide");
            Assert.Null(World.Shown(screen, "GuidePage3"));

            MonkeyHistoryPanelController history = World.Get<MonkeyHistoryPanelController>("HistoryPanel");
            // The drawer's y is compared exactly with its own HiddenPosY and ShownPosY, so each
            // move must have ended by the time World.Do returns.
            Assert.Equal(history.HiddenPosY, history.GetComponent<RectTransform>().anchoredPosition.y);
            World.Do("click HistoryButton");
            Assert.Equal(history.ShownPosY, history.GetComponent<RectTransform>().anchoredPosition.y);
            World.Do("click HistoryButton");
            Assert.Equal(history.HiddenPosY, history.GetComponent<RectTransform>().anchoredPosition.y);
        }

        [Fact]
        public void ExitAndAndroidBackReturnToTheLobby()
        {
            World.Open("MonkeyThunderbolt");
            World.Do("click ExitButton");
            Assert.Equal(Lobby, Engine.SceneName);

            World.Open("MonkeyThunderbolt");
            World.Do("platform Android");
            World.Do("key Escape");
            Assert.Equal(Lobby, Engine.SceneName);
        }

        [Fact]
        public void ExitKickedGoesToLoginAndWithoutServerToTheLobbyWithNotice()
        {
            World.Open("MonkeyThunderbolt");
            World.AssertKicked("click ExitButton");

            World.Open("MonkeyThunderbolt");
            // With the server stopped, Exit still goes to the lobby and shows the connection
            // notice there, instead of staying in the game.
            World.StopServer();
            string screen = World.Do("click ExitButton");
            Assert.Equal(Lobby, Engine.SceneName);
            Assert.Equal("Unable to connect to the server. ", World.Shown(screen, "NoticeMessage"));
        }
    }
}
