/*
 * Checks the Sicbo table scene. Each test opens it through World.Open, places bets by clicking
 * named areas and rolls, then compares what the screen and components show with the server reply
 * the scene received. The constructor subscribes Hear to the static SicboApiController.myCallback
 * and Dispose removes it. xUnit creates a new instance for each test, so reply holds only that
 * test's replies. Hear keeps the last slotArcadeResult and ignores every other message. Bet clicks
 * an area and returns the total bet shown afterwards.
 */
using System;
using System.Linq;
using GameHost;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class SicboTests : IDisposable
    {
        // The side of the scene's die model that shows each face.
        private static readonly Vector3[] FaceSide = { new Vector3(0, 1, 0), new Vector3(0, 0, -1), new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 0, 1), new Vector3(0, -1, 0) };
        private static readonly string Lobby = "GameContent_" + MainController.Project, Login = "Login_" + MainController.Project;

        /// <summary>
        /// This stays null until Hear sees a slotArcadeResult, so Dice and the reply lookups need
        /// at least one reply first.
        /// </summary>
        private JObject reply;

        public SicboTests() => SicboApiController.myCallback += Hear;

        public void Dispose() => SicboApiController.myCallback -= Hear;

        // The server's last slotArcadeResult, as the scene receives it.
        private void Hear(string s) => reply = s.Contains("slotArcadeResult") ? (JObject)JObject.Parse(s)["slotArcadeResult"] : reply;

        /// <summary>
        /// The result holds the three faces split by underscores; an empty result makes int.Parse
        /// throw.
        /// </summary>
        private int[] Dice() => ((string)reply["result"]).Split('_').Select(int.Parse).ToArray();

        /// <summary>
        /// Returns the value after "name: " from every matching line, in screen order, with
        /// trailing carriage returns removed. Repeated fields such as TextTotal therefore come back
        /// as a list.
        /// </summary>
        private static string[] All(string screen, string name) => screen.Split('\n').Where(l => l.StartsWith(name + ": ")).Select(l => l.Substring(name.Length + 2).TrimEnd('\r')).ToArray();

        private static SicboBetButton[] Areas() => World.Get<SicboBetBoard>("Board").GetComponentsInChildren<SicboBetButton>();

        /// <summary>
        /// An area counts as lit while its Animator's state is Win.
        /// </summary>
        private static string[] Lit() => Areas().Where(a => a.GetComponent<Animator>().state == "Win").Select(a => a.name).ToArray();

        private static string Bet(string area) => World.Shown(World.Do("click " + area), "TextTotalBet");

        [Fact]
        public void OpeningShowsTheBalanceAndTheTablesHistory()
        {
            string screen = World.Open("Sicbo", 3);
            Assert.Equal("$ 1000.00", World.Shown(screen, "TextBalance"));
            Assert.Equal("0", World.Shown(screen, "TextTotalBet"));
            string[] history = ((string)reply["history"]).Split(',');
            // The history holds comma-separated rounds of underscore-separated dice. The shown
            // totals are the rounds' sums, newest first: "1_2_3,4_4_5" gives 13, then 6.
            Assert.Equal(history.Reverse().Select(h => h.Split('_').Sum(int.Parse).ToString()), All(screen, "TextTotal"));
        }

        [Fact]
        public void ChipChangesTheStakeAndClearReturnsIt()
        {
            World.Open("Sicbo");
            World.Do("click ChipDown");
            // ChipDown makes the stake 1. After ChipUp the next Big bet adds 5, making 6, and
            // Big's holder shows Chip1 and then Chip0 in child order.
            Assert.Equal("1", Bet("Big"));
            World.Do("click ChipUp");
            Assert.Equal(-150f, World.Get<RectTransform>("ChipHolder").localPosition.x, 3);
            Assert.Equal("6", Bet("Big"));
            Transform chips = World.Get<SicboBetButton>("Big").transform.Find("Holder");
            Assert.Equal(new[] { "Chip1", "Chip0" }, chips.Cast<Transform>().Select(c => c.GetComponent<Image>().sprite.name));

            string screen = World.Do("click ClearBet");
            Assert.Equal("0", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("$ 1000.00", World.Shown(screen, "TextBalance"));
            // Clearing removes the chip images from the holder as well as returning the stake.
            Assert.Equal(0, chips.childCount);
        }

        [Fact]
        public void EveryAreaSendsItsCodeAndIsPaidByItsRate()
        {
            World.Open("Sicbo", 2);
            // One ChipUp from the starting chip makes every stake 5, as the amount check below
            // confirms.
            World.Do("click ChipUp");
            foreach (SicboBetButton area in Areas())
            {
                Bet(area.name);
            }
            string[] bets = World.Get<SicboBetBoard>("Board").GetBetsData();
            int[] f = Enumerable.Range(1, 6).ToArray();
            // 3 fixed codes, then d, t and aod for each of the six faces, then tt4 to tt17, then
            // atd for each pair a<b: 3 + 18 + 14 + 15 = 50 codes.
            string[] codes = "s b at".Split(' ').Concat(f.SelectMany(n => new[] { "d" + n, "t" + n, "aod" + n })).Concat(Enumerable.Range(4, 14).Select(n => "tt" + n))
                .Concat(f.SelectMany(a => f.Where(b => b > a).Select(b => "atd" + a + b))).ToArray();
            // Both sides are sorted, so the order does not matter, but the count and any duplicate
            // do.
            Assert.Equal(codes.OrderBy(c => c), bets[0].Split('_').OrderBy(c => c));
            Assert.All(bets[1].Split('_'), amount => Assert.Equal("5", amount));

            Assert.Null(Commands.Click("Roll"));
            World.Do("wait 11");
            int[] dice = Dice();
            SicboBetButton[] lit = Areas().Where(a => Lit().Contains(a.name)).ToArray();
            Assert.Equal(((string)reply["winbettype"]).Split(',').Length, lit.Length);
            // Each lit area pays back its 5 plus its winnings. AnyOne pays once for each matching
            // die, other areas by PayRate: AnyOne3 with dice 3, 3 and 5 gives 5 × (1 + 2) = 15.
            int win = lit.Sum(a => 5 * (1 + (a.CurrentBetType == SicboBetButton.BetType.AnyOne ? dice.Count(d => d == a.Value[0]) : a.PayRate)));
            Assert.Equal(win + ".00", (string)reply["winamt"]);
        }

        [Fact]
        public void RollShakesTurnsTheServersDiceAndCountsTheWin()
        {
            World.Open("Sicbo");
            World.Do("click ChipUp");
            for (int n = 1; n <= 6; n++)
            {
                Bet("AnyOne" + n);
            }
            Assert.Null(Commands.Click("Roll"));
            // While the roll runs, the areas stop accepting clicks.
            Assert.Equal("Big is not an interactable button or toggle", Commands.Click("Big"));
            World.Do("wait 3");
            SicboShakeController shaker = World.Get<SicboShakeController>("Shaker");
            // Three seconds in, each die has at least two entries in forces and is not kinematic,
            // so it is being thrown.
            Assert.All(shaker.Dice, d => Assert.True(d.forces.Count >= 2 && !d.isKinematic));

            string screen = World.Do("wait 8");
            int[] dice = Dice();
            for (int i = 0; i < 3; i++)
            {
                // Each die's rotation must turn the up axis of the server's face to nearly
                // straight up, and its result image is RedDie followed by the face minus one.
                Assert.True((shaker.Dice[i].transform.localRotation * FaceSide[dice[i] - 1]).y > 0.99f);
                Assert.Equal("RedDie" + (dice[i] - 1), World.Get<Image>("ResultDie" + (i + 1)).sprite.name);
            }
            Assert.Equal(((string)reply["winbettype"]).Split(',').Length, Lit().Length);
            Assert.All(dice, d => Assert.Contains("AnyOne" + d, Lit()));
            Assert.Equal(dice.Sum().ToString(), All(screen, "TextTotal").Last());

            // There are six AnyOne bets of 5, and each distinct face pays 5 × (1 + count). Dice 2,
            // 2 and 6 give 15 + 10 = 25.
            int win = dice.Distinct().Sum(d => 5 * (1 + dice.Count(e => e == d)));
            Assert.Equal(win + ".00", (string)reply["winamt"]);
            // The win shows, then counts down to 0 while the balance counts up, before the table resets.
            string[] shown = new string[20];
            // The win text is sampled every 0.25 seconds for 5 seconds. It must show the full win,
            // at least one value between, and finally "$ 0".
            for (int i = 0; i < shown.Length; i++)
            {
                screen = World.Do("wait 0.25");
                shown[i] = World.Shown(screen, "TextWinAmount");
            }
            Assert.Contains("$ " + win, shown);
            Assert.Contains(shown, s => s != "$ 0" && s != "$ " + win);
            Assert.Equal("$ 0", shown.Last());
            // The bets are still on the table while the win counts down; only after 3 more seconds
            // does the table reset.
            Assert.NotEqual("0", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("$ " + reply["playernewbalance"], World.Shown(screen, "TextBalance"));
            Assert.Equal((double)reply["playernewbalance"], MainController.Instance().balance);

            screen = World.Do("wait 3");
            Assert.Equal("0", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("$ 0", World.Shown(screen, "TextWinAmount"));
            Assert.Empty(Lit());
            // After the reset the chip is still 5, so the next bet on Big totals 5.
            Assert.Equal("5", Bet("Big"));
        }

        [Fact]
        public void HistoryDrawerPayRateGuideAndDiceTest()
        {
            World.Open("Sicbo");
            // The dice test before any round: no win type, a notice, and the table still takes bets.
            World.Do("click OpenTest");
            World.Do("click TestDie1");
            World.Do("click TestDie1");
            Assert.Equal("Win Bet Type not found.", World.Shown(World.Do("click TestDie4"), "NoticeMessage"));
            Assert.Equal("1", Bet("Big"));
            World.Do("click ClearBet");
            Transform drawer = World.Get<SicboHistoryController>("History").transform;
            float hidden = drawer.localPosition.y;
            World.Do("click HistoryButton");
            // HistoryButton slides the drawer to y 0 and then back to the y it started at.
            Assert.Equal(0f, drawer.localPosition.y, 3);
            World.Do("click HistoryButton");
            Assert.Equal(hidden, drawer.localPosition.y, 3);

            Assert.Contains("Double 10:1", World.Shown(World.Do("click PayRateButton"), "PayRateText"));
            Assert.Null(World.Shown(World.Do("click ClosePayRate"), "PayRateText"));

            World.Do("click HistoryButton");
            Bet("Big");
            World.Do("click Roll");
            // After a roll with the drawer open, the drawer sits 40 above its hidden y.
            Assert.Equal(hidden + 40, drawer.localPosition.y, 3);

            JObject round = reply;
            World.Do("click OpenTest");
            Assert.Equal("Big is not an interactable button or toggle", Commands.Click("Big"));
            World.Do("click TestDie2");
            World.Do("click TestDie2");
            string screen = World.Do("click TestDie5");
            // Assert.Same shows the test roll brought no new slotArcadeResult. Faces 2, 2 and 5
            // show as RedDie1, RedDie1 and RedDie4, with a total of 9.
            Assert.Same(round, reply);
            Assert.Equal(new[] { "RedDie1", "RedDie1", "RedDie4" }, Enumerable.Range(1, 3).Select(i => World.Get<Image>("ResultDie" + i).sprite.name));
            Assert.Equal("9", All(screen, "TextTotal").Last());
            // After the test roll the table takes bets again at the stake of 1.
            Assert.Equal("1", Bet("Big"));
        }

        [Fact]
        public void StakesAreRefusedPastTheBalanceAndRollWantsABet()
        {
            World.Open("Sicbo");
            World.Do("click Roll");
            // A Roll with no bet still gets a reply, and its result is empty.
            Assert.Equal("", (string)reply["result"]);
            // Five ChipUp clicks make each bet 100, so ten Big bets use the whole 1000. The Small
            // click after that is refused, and both the total and the balance stay the same.
            for (int i = 0; i < 5; i++)
            {
                World.Do("click ChipUp");
            }
            for (int i = 0; i < 10; i++)
            {
                Bet("Big");
            }
            string screen = World.Do("click Small");
            Assert.Equal("1000", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("$ 0.00", World.Shown(screen, "TextBalance"));
        }

        [Fact]
        public void ExitAndTheBackKeyReturnToTheLobbyAndAKickToTheLogin()
        {
            World.Open("Sicbo");
            Assert.Equal("demo", World.Shown(World.Do("click Exit"), "TextUsername"));
            Assert.Equal(Lobby, Engine.SceneName);

            World.Open("Sicbo");
            World.Do("platform Android");
            World.Do("key Escape");
            Assert.Equal(Lobby, Engine.SceneName);

            World.Open("Sicbo");
            // Setting ssid to "expired" makes the next server call come back as a kick: Roll goes
            // to the login and shows the reply's kickMsg.
            MainController.Instance().ssid = "expired";
            Bet("Big");
            string screen = World.Do("click Roll");
            Assert.Equal(Login, Engine.SceneName);
            string kick = (string)reply["kickMsg"];
            Assert.Equal(kick, World.Shown(screen, "NoticeMessage"));

            World.Open("Sicbo");
            MainController.Instance().ssid = "expired";
            // Exit also calls the server, so with an expired ssid it shows the same kick message
            // and goes to the login instead of the lobby.
            Assert.Equal(kick, World.Shown(World.Do("click Exit"), "NoticeMessage"));
            Assert.Equal(Login, Engine.SceneName);
        }

        [Fact]
        public void ConnectionFailureIsReportedAndExitStillReachesTheLobby()
        {
            World.Open("Sicbo");
            Bet("Big");
            // Stopping the server after a bet makes Roll fail while the table stays open. Exit
            // still reaches the lobby, which shows the connection notice too.
            World.StopServer();
            string screen = World.Do("click Roll");
            Assert.Equal("Sicbo", Engine.SceneName);
            Assert.StartsWith("Unable to connect to the server.", World.Shown(screen, "NoticeMessage"));

            screen = World.Do("click Exit");
            Assert.Equal(Lobby, Engine.SceneName);
            Assert.StartsWith("Unable to connect to the server.", World.Shown(screen, "NoticeMessage"));
        }
    }
}
