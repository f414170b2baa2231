/*
 * Covers the SlotMachine scene, which keeps two amounts, a balance and a second credit shown as
 * TextBalance2, and uses a decimal bet per line. Tests open the scene, act through World.Do or the
 * lower-level Commands and Engine calls, and compare screens, reel icons and pay-table drawings
 * with the slotArcadeResult replies collected by SlotTests. Reel gives access to a reel's
 * SlotMachineReelControllerv2, so icon textures and running Animate invocations can be inspected.
 * SlotMachineScene.PayLines supplies the row that each reel uses on each line, which both the
 * winning-line checks and the pay-table check depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class SlotMachineTests : SlotTests
    {
        private static SlotMachineReelControllerv2 Reel(int i)
        {
            // Reel i is child i of ReelHolder, and the component is looked up again on every call.
            return World.Get<SlotMachineController>("SlotMachine").ReelHolder.transform.GetChild(i).GetComponent<SlotMachineReelControllerv2>();
        }

        [Fact]
        public void OpeningShowsBalancesJackpotWelcomeLinesAndBet()
        {
            string screen = World.Open("SlotMachine");
            // The only reply so far sets both amounts and the jackpot, and each is shown verbatim.
            Dictionary<string, string> history = replies.Single();
            Assert.Equal(history["playernewbalance"], World.Shown(screen, "TextBalance"));
            Assert.Equal(history["playernewcredit"], World.Shown(screen, "TextBalance2"));
            Assert.Equal(history["jackpot"], World.Shown(screen, "TextJackpot"));
            Assert.Equal("~Welcome~", World.Shown(screen, "TextInfo"));
            Assert.Equal("30", World.Shown(screen, "TextTotalLine"));
            // The bet keeps one decimal while the total uses two: 30 x 0.5 = 15.00.
            Assert.Equal("0.5", World.Shown(screen, "TextBet"));
            Assert.Equal("15.00", World.Shown(screen, "TextTotalBet"));
            Assert.Equal(30, LineNumbers(screen).Length);
        }

        [Fact]
        public void LinesBetAndMaxBetStayWithinTheirLimits()
        {
            World.Open("SlotMachine");
            string screen = World.Do("click LineDown");
            Assert.Equal("29", World.Shown(screen, "TextTotalLine"));
            // One line fewer gives 29 x 0.5 = 14.50, with one label fewer.
            Assert.Equal("14.50", World.Shown(screen, "TextTotalBet"));
            Assert.Equal(29, LineNumbers(screen).Length);
            World.Do("click LineUp");
            Assert.Equal("30", World.Shown(World.Do("click LineUp"), "TextTotalLine"));
            // The bet is at its floor of 0.5, so BetDown leaves it there.
            Assert.Equal("0.5", World.Shown(World.Do("click BetDown"), "TextBet"));
            screen = World.Do("click BetUp");
            // One step up gives 1.0, so the total is 30 x 1.0 = 30.00.
            Assert.Equal("1.0", World.Shown(screen, "TextBet"));
            Assert.Equal("30.00", World.Shown(screen, "TextTotalBet"));
            screen = World.Do("click ButtonMaxBet");
            // Max bet gives 50.0 per line, so the total is 30 x 50.0 = 1500.00.
            Assert.Equal("50.0", World.Shown(screen, "TextBet"));
            Assert.Equal("1500.00", World.Shown(screen, "TextTotalBet"));
        }

        [Fact]
        public void SpinLandsTheServersSymbolsAndShowsEachWinningLine()
        {
            World.Open("SlotMachine", 1);
            // Commands.Click starts the spin, and Commands.Screen reads the screen before the
            // engine advances, so the previewed stake can be seen.
            Assert.Null(Commands.Click("ButtonSpin"));
            // The stake is previewed at once: 30 lines x 0.5 from the credit of 200.
            Assert.Equal("185.00", World.Shown(Commands.Screen(), "TextBalance2"));
            // Engine.Run with MaxRun lets the whole spin play out before its result is read.
            Engine.Run(Commands.MaxRun);
            Dictionary<string, string> r = replies.Last();
            string[] symbols = r["displayresult"].Split(',');
            SlotMachineController slot = World.Get<SlotMachineController>("SlotMachine");
            for (int reel = 0; reel < 5; reel++)
            {
                for (int row = 0; row < 3; row++)
                {
                    // Rows from the top; icons 1..3 of a stopped reel are bottom, middle, top.
                    float y = Reel(reel).ReelIconRef[3 - row].GetComponent<SlotMachineReelIconController>().MainSprite.uvRect.y;
                    // Row-major displayresult puts reel r, row w at index r + 5 * w. The offset
                    // decodes as 12 - round(13 * y), so y = 0 gives symbol 12.
                    Assert.Equal(symbols[reel + 5 * row], slot.ConvertToString(12 - (int)Math.Round(y * 13)));
                }
            }
            string screen = World.Do("screen");
            Assert.Equal(r["playernewbalance"], World.Shown(screen, "TextBalance"));
            Assert.Equal(r["playernewcredit"], World.Shown(screen, "TextBalance2"));
            Assert.Equal(r["jackpot"], World.Shown(screen, "TextJackpot"));
            // TextWin shows the reply's string unchanged. The animation text truncates the win to
            // a whole number after "$ ", so 12.50 shows as $ 12.
            Assert.Equal(r["winamt"], World.Shown(screen, "TextWin"));
            Assert.Equal("$ " + (int)Money(r["winamt"]), World.Shown(screen, "AnimationWinText"));
            // StartsWith allows more text to follow the full stop.
            Assert.StartsWith("Win Line : " + r["winrow"] + ".", World.Shown(screen, "TextInfo"));

            string[] won = r["winrow"].Split(',');
            // At least two winning lines are required so that the cycling can be observed.
            Assert.True(won.Length > 1);
            HashSet<string> seen = new HashSet<string>();
            string[][] lines = SlotMachineScene.PayLines;
            foreach (string _ in won)
            {
                // Every 0.5 s exactly one line label shows, and it is collected.
                string line = Assert.Single(LineNumbers(World.Do("wait 0.5")));
                seen.Add(line);
                string[] rows = lines[int.Parse(line) - 1];
                for (int reel = 0; reel < 3; reel++)
                {
                    // Each line's row plus one gives the icon index on that reel, and the first
                    // three reels' icons must be animating.
                    Assert.True(Reel(reel).ReelIconRef[int.Parse(rows[reel]) + 1].GetComponent<SlotMachineReelIconController>().IsInvoking("Animate"));
                }
            }
            // The sorted comparison checks that every winning line showed and no other did.
            Assert.Equal(won.OrderBy(n => n), seen.OrderBy(n => n));
        }

        [Fact]
        public void ScattersAwardFreeSpinsPlayedWithoutStakeUntilNormalPlay()
        {
            World.Open("SlotMachine", 29);
            World.Do("click LineDown");
            string screen = World.Do("click ButtonSpin");
            // The award is read from the reply: 10 free spins.
            Assert.Equal("10", replies.Last()["freespin"]);
            Assert.Contains("ButtonFreeSpin", screen);
            // The free-spin button is present and LineUp is absent, so the lines cannot change.
            Assert.DoesNotContain("LineUp", screen);
            // Reopened during the free spins, the slot shows the server's lines for them.
            screen = World.Do("load SlotMachine");
            // Reopening shows the server's 29 lines and 29 x 0.5 = 14.50.
            Assert.Equal("29 14.50", World.Shown(screen, "TextTotalLine") + " " + World.Shown(screen, "TextTotalBet"));
            int left = 10;
            while (left > 0)
            {
                // Free spins take no stake, so the sum of both amounts before plus the win must
                // equal the sum the reply returns. How the sum is split between the two amounts is
                // not checked.
                decimal before = (decimal)MainController.Instance().balance + (decimal)MainController.Instance().balance2;
                screen = World.Do("click ButtonFreeSpin");
                Dictionary<string, string> r = replies.Last();
                Assert.Equal(before + Money(r["winamt"]), Money(r["playernewbalance"]) + Money(r["playernewcredit"]));
                int now = int.Parse(r["freespin"]);
                // The count falls by one, or rises by nine when ten more are awarded. From 5 left,
                // the reply reads 4 or 14.
                Assert.True(now == left - 1 || now == left + 9);
                left = now;
            }
            // At zero, the free-spin button is gone and LineUp is back.
            Assert.DoesNotContain("ButtonFreeSpin", screen);
            Assert.Contains("LineUp", screen);
        }

        [Fact]
        public void AutoSpinChainsUntilTurnedOffOrThePayTableOpens()
        {
            World.Open("SlotMachine", 2);
            Assert.Null(Commands.Click("ButtonAutoSpin"));
            World.Do("wait 12");
            // The opening reply counts as one, so more than two means at least two spins chained
            // within 12 s.
            Assert.True(replies.Count > 2);
            // A second click on the toggle turns auto spin off.
            World.Do("click ButtonAutoSpin");
            int spins = replies.Count;
            World.Do("wait 8");
            // No reply arrives in the 8 s after it is turned off.
            Assert.Equal(spins, replies.Count);

            Assert.Null(Commands.Click("ButtonAutoSpin"));
            World.Do("wait 12");
            // Turned back on, auto spin sends at least two more spins within 12 s.
            Assert.True(replies.Count > spins + 1);
            // Opening the pay table ends the chain, as the quiet 8 s then shows.
            World.Do("click ButtonPayTable");
            spins = replies.Count;
            World.Do("wait 8");
            Assert.Equal(spins, replies.Count);
        }

        [Fact]
        public void PayTablePagesDrawEveryPayLine()
        {
            World.Open("SlotMachine");
            string screen = World.Do("click ButtonPayTable");
            // The pay table has two pages: the first has only Next, and the second has only
            // Previous.
            Assert.Contains("ButtonNext", screen);
            Assert.DoesNotContain("ButtonPrevious", screen);
            screen = World.Do("click ButtonNext");
            Assert.Contains("ButtonPrevious", screen);
            Assert.DoesNotContain("ButtonNext", screen);

            string[][] lines = SlotMachineScene.PayLines;
            // One GuidePayLineDisplay per pay line is expected, in the same order as PayLines.
            GuidePayLineDisplay[] drawn = World.Get<GuidePayLineController>("PageLines").GetComponentsInChildren<GuidePayLineDisplay>();
            Assert.Equal(lines.Length, drawn.Length);
            for (int i = 0; i < lines.Length; i++)
            {
                // Drawing i is labelled LINE i + 1.
                Assert.Equal("LINE " + (i + 1), drawn[i].TextLine.text);
                // Grid cells painted any colour other than white are the ones the line passes
                // through, and they are named by number.
                string[] painted = drawn[i].Grid.GetComponentsInChildren<Image>().Where(c => !c.color.Equals(Color.white)).Select(c => c.name).ToArray();
                // A cell's name is reel * 3 + row + 1. For example, row 2 on reel 1 is cell 6, and
                // the five reels cover cells 1 to 15.
                Assert.Equal(lines[i].Select((row, reel) => (reel * 3 + int.Parse(row) + 1).ToString()).OrderBy(n => n), painted.OrderBy(n => n));
            }
            // Close leaves no Previous button on screen.
            Assert.DoesNotContain("ButtonPrevious", World.Do("click ButtonClose"));
        }

        [Fact]
        public void ExitAndTheAndroidBackKeyReturnToTheLobby()
        {
            World.Open("SlotMachine");
            World.Do("key Escape");
            // Before the platform is switched, Escape leaves the scene where it is.
            Assert.Equal("SlotMachine", Engine.SceneName);
            World.Do("platform Android");
            World.Do("key Escape");
            // On Android, Escape loads the project's GameContent scene.
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
            World.Do("load SlotMachine");
            World.Do("click ButtonExit");
            // Exit leads to the same scene.
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
        }

        [Fact]
        public void AStakeTheBalanceCannotCoverShowsTheServersError()
        {
            World.Open("SlotMachine");
            // Max bet stakes 1500, more than the 1000 + 200 held, so the spin comes back with an
            // error.
            World.Do("click ButtonMaxBet");
            string screen = World.Do("click ButtonSpin");
            // The notice shows the reply's error string.
            Assert.Equal(replies.Last()["error"], World.Shown(screen, "NoticeMessage"));
            Assert.Equal("You don't have enough balance to bet.", World.Shown(screen, "TextInfo"));
            // Both amounts keep their opening values after the refusal.
            Assert.Equal("1000.00", World.Shown(screen, "TextBalance"));
            Assert.Equal("200.00", World.Shown(screen, "TextBalance2"));
            // The refused stake does not stop the next spin.
            World.Do("click ButtonSpin");
            // Two error replies show that the second click was still sent.
            Assert.Equal(2, replies.Count(r => r["error"] != null));
            // Nor does a lost connection leave the previewed stake off the balances.
            World.StopServer();
            // With the server stopped, the spin cannot connect.
            screen = World.Do("click ButtonSpin");
            Assert.Equal("Unable to connect to the server. ", World.Shown(screen, "NoticeMessage"));
            // The balances read as before the failed spin.
            Assert.Equal("1000.00 200.00", World.Shown(screen, "TextBalance") + " " + World.Shown(screen, "TextBalance2"));
        }

        [Fact]
        public void ACommaLocaleStakesAndShowsTheServersAmounts()
        {
            World.Open("SlotMachine", 1);
            World.CommaDecimals();
            // One line fewer means 29 x 0.5 = 14.5 is staked.
            World.Do("click LineDown");
            string screen = World.Do("click ButtonSpin");
            Dictionary<string, string> r = replies.Last();
            // 29 lines at 0.5: the server takes 14.5 of the 1200 it holds.
            Assert.Equal(1200 - 14.5m + Money(r["winamt"]), Money(r["playernewbalance"]) + Money(r["playernewcredit"]));
            // Each amount is shown as the reply's value with two decimals.
            Assert.Equal(Money(r["playernewbalance"]).ToString("f2"), World.Shown(screen, "TextBalance"));
            Assert.Equal(Money(r["playernewcredit"]).ToString("f2"), World.Shown(screen, "TextBalance2"));
            Assert.Equal(Money(r["winamt"]).ToString("f2"), World.Shown(screen, "TextWin"));
        }
    }
}
