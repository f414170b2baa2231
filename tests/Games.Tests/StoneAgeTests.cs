/*
 * Tests the SlotMachineStoneAge scene through the World harness, using helpers that read the
 * game's state directly. ServerSymbols pulls the private result field by reflection, and
 * AssertReelsShowServerSymbols checks each reel icon's position and texture offset against it.
 * DrawnLines lists scene objects named "Line n", and LowStake lowers the bet and the line count
 * before long runs of spins. Several tests repeat spins until a win or a free-spin award appears,
 * within a fixed bound of attempts, and the later checks read that final state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class StoneAgeTests : SlotTests
    {
        private const string Scene = "SlotMachineStoneAge";
        /// <summary>
        /// Looks up the controller on the object named StoneAge again on each use.
        /// </summary>
        private static SlotMachineStoneAgeController Game => World.Get<SlotMachineStoneAgeController>("StoneAge");

        /// <summary>The screen shows each name with its value (pairs).</summary>
        private static void AssertShown(string screen, params string[] pairs)
        {
            // Arguments alternate name and expected value, so i steps by two and pairs[i + 1] is
            // the value for pairs[i].
            for (int i = 0; i < pairs.Length; i += 2)
            {
                Assert.Equal(pairs[i + 1], World.Shown(screen, pairs[i]));
            }
        }

        /// <summary>The server's displayresult as the game keeps it.</summary>
        private static string ServerSymbols()
        {
            // Reads the non-public instance field result from the current controller.
            return (string)typeof(SlotMachineStoneAgeController).GetField("result", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
        }

        /// <summary>Every reel has landed (icons on their rows) and shows the server's symbols: top row first, 5 per row.</summary>
        private static void AssertReelsShowServerSymbols()
        {
            // The stored displayresult lists five symbols per row, starting with the top row.
            string[] s = ServerSymbols().Split(',');
            for (int r = 0; r < 5; r++)
            {
                SlotMachineStoneReelController reel = Game.ReelHolder.transform.GetChild(r).GetComponent<SlotMachineStoneReelController>();
                for (int row = 0; row < 3; row++)
                {
                    // Icon row + 1 is the visible row counted from the bottom. Its y must be (row
                    // - 1) * 100, that is -100, 0 and 100.
                    GameObject icon = reel.ReelIconRef[row + 1];
                    Assert.Equal((row - 1) * 100f, icon.GetComponent<RectTransform>().anchoredPosition.y);
                    // The bottom row's symbol is at index r + 5 * (2 - row). Its expected offset
                    // is (12 - n) / 13, compared to four places, so n = 12 gives 0.
                    Assert.Equal((12 - Game.ConvertToNum(s[r + 5 * (2 - row)])) / 13f, icon.GetComponent<RawImage>().uvRect.y, 4);
                }
            }
        }

        /// <summary>Numbers of the pay lines drawn now.</summary>
        private static List<string> DrawnLines()
        {
            // Substring(5) drops the "Line " prefix from each drawn line's name.
            return Engine.SceneObjects(false).Where(g => g.name.StartsWith("Line ")).Select(g => g.name.Substring(5)).ToList();
        }

        /// <summary>The bet per line down to 1, and as many lines off.</summary>
        private static void LowStake(int linesOff)
        {
            // The first four clicks lower the bet from 5 to 1, and the next linesOff clicks remove
            // lines. For example, LowStake(29) leaves 1 line at 1.
            for (int i = 0; i < 4 + linesOff; i++)
            {
                World.Do(i < 4 ? "click BetDown" : "click LineDown");
            }
        }

        [Fact]
        public void OpeningShowsBalancesJackpotWelcomeLinesAndBet()
        {
            string screen = World.Open(Scene);
            // The defaults are both amounts, a jackpot of 10000.00, 30 lines at 5 for a total of
            // 150, and no win.
            AssertShown(screen, "TextBalance", "1000.00", "TextBalance2", "200.00", "TextJackpot", "10000.00", "InfoText", "~Welcome~",
                "TextTotalLine", "30", "TextBet", "5", "TextTotalBet", "150", "TextWin", "0");
            // Spin, Middle and LineUp are listed together, and the free-spin button is absent.
            Assert.Contains("ButtonSpin, Middle, LineUp", screen);
            Assert.DoesNotContain("ButtonFreeSpin", screen);
        }

        [Fact]
        public void LinesAndBetAreClampedAndMaxBetRestoresBoth()
        {
            World.Open(Scene);
            string screen = World.Do("click LineDown");
            AssertShown(screen, "TextTotalLine", "29", "TextTotalBet", "145");
            Assert.Equal(Enumerable.Range(1, 29).Select(n => n.ToString()), DrawnLines());
            World.Do("click LineUp");
            screen = World.Do("click LineUp");
            Assert.Equal("30", World.Shown(screen, "TextTotalLine"));
            // Five BetDown clicks from 5 stop at the floor of 1.
            for (int i = 0; i < 5; i++)
            {
                screen = World.Do("click BetDown");
            }
            Assert.Equal("1", World.Shown(screen, "TextBet"));
            // BetUp gives 2, so the total is 30 x 2 = 60.
            AssertShown(World.Do("click BetUp"), "TextBet", "2", "TextTotalBet", "60");
            World.Do("click LineDown");
            // After a line is taken off, max bet restores 30 lines at 5.
            AssertShown(World.Do("click ButtonMaxBet"), "TextTotalLine", "30", "TextBet", "5", "TextTotalBet", "150");
        }

        [Fact]
        public void SpinLandsTheServersSymbolsAndPaysItsLinesInTurn()
        {
            World.Open(Scene);
            // On a comma-decimal device the server's dotted amounts keep their value.
            World.CommaDecimals();
            string screen = "";
            // The scene is spun up to 100 times until winAmount is non-zero, so the screen kept is
            // that of the winning spin.
            for (int i = 0; i < 100 && Game.winAmount == 0; i++)
            {
                screen = World.Do("click ButtonSpin");
            }
            AssertReelsShowServerSymbols();
            Dictionary<string, string> r = replies.Last();
            // The game's winAmount and MainController's two amounts equal the reply's values.
            Assert.Equal(new[] { Money(r["winamt"]), Money(r["playernewbalance"]), Money(r["playernewcredit"]) },
                new[] { (decimal)Game.winAmount, (decimal)MainController.Instance().balance, (decimal)MainController.Instance().balance2 });
            string win = Game.winAmount.ToString();
            // The same win string appears in three places under different prefixes, and both
            // amounts show with two decimals.
            AssertShown(screen, "TextWin", win, "AnimationWinText", "$ " + win, "TextWinAmount", "+ " + win,
                "TextBalance", MainController.Instance().balance.ToString("f2"), "TextBalance2", MainController.Instance().balance2.ToString("f2"));
            string info = World.Shown(screen, "InfoText");
            Assert.StartsWith("Win Line : ", info);
            // "Win Line : " is 11 characters. The rest, with its trailing full stop trimmed,
            // splits into the winning line labels.
            string[] lines = info.Substring(11).TrimEnd('.').Split(',');
            HashSet<string> shown = new HashSet<string>();
            // The screen is sampled every 0.25 s, four samples per winning line. Exactly one line
            // is drawn at each sample, and together the samples must cover every winning line.
            for (int i = 0; i < 4 * lines.Length; i++)
            {
                Assert.Single(DrawnLines());
                shown.Add(DrawnLines()[0]);
                World.Do("wait 0.25");
            }
            Assert.Equal(lines.OrderBy(l => l), shown.OrderBy(l => l));
        }

        [Fact]
        public void MiddleStopsTheReelsEarlyAndSpinsWhenIdle()
        {
            World.Open(Scene);
            string screen = World.Do("click Middle 1");
            // Middle starts a spin, and the 150 stake comes off the second amount: 200 - 150 =
            // 50.00.
            AssertShown(screen, "InfoText", "~Good Luck~", "TextBalance2", "50.00");
            // Stopped 1 s in: all reels have landed 2.2 s after the spin, before its own 3 s stop.
            World.Do("click Middle 1.2");
            AssertReelsShowServerSymbols();
            // After 15 s idle, Middle spins again. The jackpot then reads 10003.00, against
            // 10000.00 at opening.
            World.Do("wait 15");
            AssertShown(World.Do("click Middle"), "TextJackpot", "10003.00");
        }

        [Fact]
        public void FreeSpinsAreAwardedThenSpunFreeAndCountedDown()
        {
            World.Open(Scene);
            // The stake is one line at 1 before the spins begin.
            LowStake(29);
            string screen = "";
            // The scene is spun up to 300 times until the free-spin button appears.
            for (int i = 0; i < 300 && !screen.Contains("ButtonFreeSpin"); i++)
            {
                screen = World.Do("click ButtonSpin");
            }
            // The effect animator is in its FreeSpin state, and LineUp is gone.
            Assert.Equal("FreeSpin", Game.EffectController.GetComponent<Animator>().state);
            Assert.DoesNotContain("LineUp", screen);
            // Reopened during the free spins, the slot shows the server's one line for them.
            screen = World.Do("load " + Scene);
            // On reopening, the scene shows 1 line and a total of 5.
            Assert.Equal("1 5", World.Shown(screen, "TextTotalLine") + " " + World.Shown(screen, "TextTotalBet"));
            // The jackpot is recorded here because the free spins must leave it unchanged.
            string jackpot = World.Shown(screen, "TextJackpot");
            int left = 10;
            while (screen.Contains("ButtonFreeSpin"))
            {
                screen = World.Do("click ButtonFreeSpin 1");
                string info = World.Shown(screen, "InfoText");
                // InfoText starts with the number of spins left, or reads ~Good Luck~ after the
                // last one, which counts as 0.
                int shown = info == "~Good Luck~" ? 0 : int.Parse(info.Split(' ')[0]);
                // The count falls by one, or rises by nine when ten more are awarded.
                Assert.True(shown == left - 1 || shown == left + 9, "free spins left: " + shown);
                left = shown;
                // The 15 s wait lets each free spin finish before the button is looked for again.
                screen = World.Do("wait 15");
            }
            Assert.Equal(0, left);
            Assert.Equal(jackpot, World.Shown(screen, "TextJackpot"));
            Assert.Contains("LineUp", screen);
        }

        [Fact]
        public void AutoSpinChainsUntilTurnedOffOrThePayTableOpens()
        {
            World.Open(Scene);
            // LowStake(0) gives 30 lines at 1.
            LowStake(0);
            string screen = World.Do("click AutoSpin");
            Assert.Contains("AutoSpinOn[x]", screen);
            // A jackpot of at least 10000.60 shows that spins went out once auto spin turned on.
            Assert.True(decimal.Parse(World.Shown(screen, "TextJackpot")) >= 10000.60m);
            screen = World.Do("click AutoSpin");
            Assert.Contains("AutoSpinOn[ ]", screen);
            string jackpot = World.Shown(screen, "TextJackpot");
            // With auto spin off, the jackpot stays the same for 10 s.
            Assert.Equal(jackpot, World.Shown(World.Do("wait 10"), "TextJackpot"));
            screen = World.Do("click AutoSpin");
            // Turning auto spin on again adds at least 0.60 more.
            Assert.True(decimal.Parse(World.Shown(screen, "TextJackpot")) >= decimal.Parse(jackpot) + 0.60m);
            jackpot = World.Shown(World.Do("click ButtonPayTable"), "TextJackpot");
            // Opening the pay table stops the chain, and the jackpot holds for 10 s.
            Assert.Equal(jackpot, World.Shown(World.Do("wait 10"), "TextJackpot"));
        }

        [Fact]
        public void PayTableOpensAtItsFirstPageAndPages()
        {
            World.Open(Scene);
            string screen = World.Do("click ButtonPayTable");
            Assert.Equal("Symbols", World.Shown(screen, "PageSymbols"));
            // Page one offers only Next and Close.
            Assert.Contains("ButtonNext, ButtonClose", screen);
            screen = World.Do("click ButtonNext");
            Assert.Null(World.Shown(screen, "PageSymbols"));
            Assert.Contains("TextLine: LINE 30", screen);
            Assert.Contains("ButtonPrevious, ButtonClose", screen);
            screen = World.Do("click ButtonPrevious");
            Assert.Equal("Symbols", World.Shown(screen, "PageSymbols"));
            screen = World.Do("click ButtonClose");
            Assert.Null(World.Shown(screen, "PageSymbols"));
            // Close removes the pages and the Close button.
            Assert.DoesNotContain("ButtonClose", screen);
        }

        [Fact]
        public void ExitAndTheAndroidBackKeyGoToTheLobby()
        {
            World.Open(Scene);
            World.Do("click ButtonExit");
            // Exit goes to the project's GameContent scene.
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
            World.Open(Scene);
            World.Do("key Escape");
            // Escape keeps the scene until the platform is Android.
            Assert.Equal("SlotMachineStoneAge", Engine.SceneName);
            World.Do("platform Android");
            World.Do("key Escape");
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
        }

        [Fact]
        public void AStakeTheBalanceCannotCoverIsRefusedAndTheNextSpinGoes()
        {
            World.Open(Scene, user: "bob", password: "bob123");
            string screen = World.Do("click ButtonSpin");
            Assert.Equal("Insufficient balance", World.Shown(screen, "NoticeMessage"));
            // For bob, both amounts stay at 50.00 and 25.00 after the refusal.
            AssertShown(screen, "TextBalance", "50.00", "TextBalance2", "25.00");
            // At 30 x 1 the stake is covered, so Middle's spin goes through and lands on the
            // server's symbols.
            LowStake(0);
            World.Do("click Middle");
            AssertReelsShowServerSymbols();
        }

        [Fact]
        public void AKickedSpinOrExitGoesToTheLogin()
        {
            World.Open(Scene);
            // The spin and exit clicks are each checked against a kick, with the scene reopened
            // between them.
            World.AssertKicked("click ButtonSpin");
            World.Open(Scene);
            World.AssertKicked("click ButtonExit");
        }
    }
}
