/*
 * Drives the Slot3KD scene end to end through the World and Commands harness. Each test opens the
 * scene and acts on it with click, wait, key and load commands. It then compares the screen text
 * and scene objects with the slotArcadeResult replies that the SlotTests base records in order.
 * Assertions usually read the newest reply with replies.Last() after a spin, so the action has to
 * come first, and a count of replies stands for a count of spins sent. Reel icons are reached
 * through Icon, and each icon's symbol is recovered from the vertical texture offset of its
 * sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class Slot3KDTests : SlotTests
    {
        /// <summary>Icon k of reel i (1..3 = bottom, middle, top once the reel stopped).</summary>
        private static SlotMachineReelIconController Icon(int i, int k)
        {
            // Reel i is child i of the controller's ReelHolder, and k indexes that reel's
            // ReelIconRef array. The icon controller is returned so callers can read its sprite's
            // uvRect or ask whether Animate is being invoked.
            return World.Get<Slot3KDController>("Slot3KD").ReelHolder.transform.GetChild(i).GetComponent<Slot3KDReelController>()
                .ReelIconRef[k].GetComponent<SlotMachineReelIconController>();
        }

        [Fact]
        public void OpeningFadesInTheInfoPanelAndShowsBalanceJackpotLinesAndBet()
        {
            // Single fails unless exactly one reply exists, the one received while opening, so
            // balance and jackpot are compared with it verbatim.
            string screen = World.Open("Slot3KD");
            // An alpha of 1 means the info panel's fade-in has finished by the time Open returns.
            Assert.Equal(1f, World.Get<UnityEngine.UI.Image>("InfoPanel").color.a);
            Assert.Equal("~Welcome~", World.Shown(screen, "InfoText"));
            Assert.Equal(replies.Single()["playernewbalance"], World.Shown(screen, "TextBalance"));
            Assert.Equal(replies.Single()["jackpot"], World.Shown(screen, "TextJackpot"));
            // The opening defaults are 30 lines at 5 per line, so the total stake reads 30 x 5 =
            // 150.
            Assert.Equal("30 5 150", string.Join(" ", new[] { "TextTotalLine", "TextBet", "TextTotalBet" }.Select(n => World.Shown(screen, n))));
            // LineNumbers counts labels of the form "n: n", so all 30 pay lines are labelled at
            // the start.
            Assert.Equal(30, LineNumbers(screen).Length);
        }

        [Fact]
        public void LinesBetAndMaxBetStayWithinTheirLimits()
        {
            World.Open("Slot3KD");
            // One line fewer takes the stake from 150 to 29 x 5 = 145 and removes one label.
            string screen = World.Do("click LineDown");
            Assert.Equal("145", World.Shown(screen, "TextTotalBet"));
            Assert.Equal(29, LineNumbers(screen).Length);
            World.Do("click LineUp");
            // Two clicks up from 29 stop at the 30-line ceiling.
            Assert.Equal("30", World.Shown(World.Do("click LineUp"), "TextTotalLine"));
            // The bet is already 5, so BetUp leaves it at 5.
            Assert.Equal("5", World.Shown(World.Do("click BetUp"), "TextBet"));
            World.Do("click BetDown");
            World.Do("click LineDown");
            // BetDown takes the bet to 4, LineDown takes the lines to 29, and a second BetDown
            // leaves 29 x 3 = 87.
            Assert.Equal("87", World.Shown(World.Do("click BetDown"), "TextTotalBet"));
            // Max bet restores both values: 30 x 5 = 150.
            Assert.Equal("150", World.Shown(World.Do("click ButtonMaxBet"), "TextTotalBet"));
        }

        [Fact]
        public void SpinLandsTheServersSymbolsAndCyclesItsWinningLines()
        {
            World.Open("Slot3KD", 1);
            // On a comma-decimal device the server's dotted amounts keep their value.
            World.CommaDecimals();
            // The screen returned by the click already holds the resolved spin, so balance, reels,
            // win and info are read from it without a wait.
            string screen = World.Do("click ButtonSpin");
            Dictionary<string, string> r = replies.Last();
            // Money parses with the invariant culture, so the reply's dotted amount compares
            // correctly after CommaDecimals.
            Assert.Equal(Money(r["playernewbalance"]), (decimal)MainController.Instance().balance);
            // displayresult has 15 symbols, five per row, starting with the top row. Symbol i is
            // therefore on reel i % 5 and row i / 5, and top row 0 maps to icon index 3.
            string[] symbols = r["displayresult"].Split(',');
            for (int i = 0; i < 15; i++)
            {
                float y = Icon(i % 5, 3 - i / 5).MainSprite.uvRect.y;
                // The offset reads back as symbol 12 - round(13 * y). For example, y = 4/13 gives
                // 8, which ConvertToString turns into the server's name for comparison.
                Assert.Equal(symbols[i], World.Get<Slot3KDController>("Slot3KD").ConvertToString(12 - (int)Math.Round(y * 13)));
            }
            Assert.Equal(Money(r["winamt"]), Money(World.Shown(screen, "TextWin")));
            // The info text repeats the reply's winrow unchanged and ends it with a full stop.
            Assert.Equal("Win Line : " + r["winrow"] + ".", World.Shown(screen, "InfoText"));

            // Each winning line shows in turn, with the icons of its run on reels 1-3 playing.
            string[] won = r["winrow"].Split(',');
            List<string> seen = new List<string>();
            foreach (string _ in won)
            {
                // Each half-second wait must show exactly one line label, and one pass runs per
                // entry of winrow.
                seen.Add(Assert.Single(LineNumbers(World.Do("wait 0.5"))));
                // PayLines is indexed by line number minus one and holds the row each reel uses.
                // Adding one to a row gives that row's icon index.
                string[] rows = SlotMachineScene.PayLines[int.Parse(seen.Last()) - 1];
                // Only reels 0 to 2 are checked, so a run of three icons on the shown line must be
                // animating.
                Assert.All(Enumerable.Range(0, 3), reel => Assert.True(Icon(reel, int.Parse(rows[reel]) + 1).IsInvoking("Animate")));
            }
            // Sorting both sides checks that every winning line appeared and no other did, in any
            // order.
            Assert.Equal(won.OrderBy(n => n), seen.OrderBy(n => n));
        }

        [Fact]
        public void TheWinBannerCountsUpThenTheBalanceCountsUpByTheWin()
        {
            // The client knows no credit, and the server stakes the demo's credit first: two spins use it up.
            World.Open("Slot3KD", 17);
            // Two spins made through World.Do come first. The third is started with Commands.Click
            // and then sampled over 80 waits of 0.25 s, 20 s in all.
            World.Do("click ButtonSpin");
            World.Do("click ButtonSpin");
            Assert.Null(Commands.Click("ButtonSpin"));
            List<string> screens = Enumerable.Range(0, 80).Select(_ => World.Do("wait 0.25")).ToList();
            Dictionary<string, string> r = replies.Last();
            decimal win = Money(r["winamt"]);
            // Only frames where TextWinCredit shows are kept, and Substring(2) drops its
            // two-character prefix before parsing.
            decimal[] banner = screens.Select(s => World.Shown(s, "TextWinCredit")).Where(v => v != null).Select(v => Money(v.Substring(2))).ToArray();
            // More than four samples, the first below the win and the last equal to it, show a
            // count-up rather than a jump.
            Assert.True(banner.Length > 4 && banner.First() < win && banner.Last() == win);

            // The balance before the win is the new balance minus the win. For example, 120 - 20 =
            // 100, so some sampled frame must read strictly between 100 and 120.
            decimal start = Money(r["playernewbalance"]) - win;
            Assert.Contains(screens, s => Money(World.Shown(s, "TextBalance")) is decimal b && b > start && b < start + win);
            // After 20 s the count has finished, and the balance text matches the reply's string
            // exactly.
            Assert.Equal(r["playernewbalance"], World.Shown(screens.Last(), "TextBalance"));
        }

        [Fact]
        public void AStakeTheBalanceCannotCoverIsRefusedAndTheNextSpinIsSent()
        {
            // The bob account cannot cover the default 150 stake, so the first spin is refused
            // with a notice.
            World.Open("Slot3KD", user: "bob", password: "bob123");
            Assert.Equal("Insufficient balance", World.Shown(World.Do("click ButtonSpin"), "NoticeMessage"));
            World.Do("click ButtonSpin");
            // Two error replies show that the second click still reached the server after the
            // first refusal.
            Assert.Equal(2, replies.Count(r => r["error"] != null));
        }

        [Fact]
        public void ScattersAwardFreeSpinsPlayedWithoutStakeUntilNormalPlay()
        {
            World.Open("Slot3KD", 29);
            // One line is taken off before the spin so the reload below can show that the
            // free-spin state carries 29 lines.
            World.Do("click LineDown");
            string screen = World.Do("click ButtonSpin");
            Assert.Equal("10 Free Spin remaining.", World.Shown(screen, "InfoText"));
            Assert.Equal("FreeSpin", World.Get<Animator>("FreeSpinAnimation").state);
            // LineUp is missing from the screen while free spins remain, so the lines cannot
            // change.
            Assert.DoesNotContain("LineUp", screen);
            // Reopened during the free spins, the slot shows the server's lines for them.
            screen = World.Do("load Slot3KD");
            // The reloaded scene shows 29 lines and 29 x 5 = 145, taken from the server rather
            // than the 30-line default.
            Assert.Equal("29 145", World.Shown(screen, "TextTotalLine") + " " + World.Shown(screen, "TextTotalBet"));
            int left = 10;
            while (left > 0)
            {
                // A free spin stakes nothing, so the balance before it plus the reply's win must
                // equal the new balance.
                decimal before = (decimal)MainController.Instance().balance;
                screen = World.Do("click ButtonFreeSpin");
                Dictionary<string, string> r = replies.Last();
                Assert.Equal(before + Money(r["winamt"]), Money(r["playernewbalance"]));
                // The count falls by one, or rises by nine when ten more are awarded. From 4 left,
                // the reply reads 3 or 13.
                Assert.Contains(int.Parse(r["freespin"]), new[] { left - 1, left + 9 });
                left = int.Parse(r["freespin"]);
            }
            // Once the count reaches 0, the free-spin button is gone and the line controls are
            // back.
            Assert.DoesNotContain("ButtonFreeSpin", screen);
            Assert.Contains("LineUp", screen);
        }

        [Fact]
        public void AutoSpinChainsUntilTurnedOffOrThePayTableOpens()
        {
            World.Open("Slot3KD", 2);
            foreach (string stop in new[] { "click ButtonAutoSpin", "click ButtonPayTable" })
            {
                // Each pass starts auto spin, runs it for 20 s, stops it one way, and checks that
                // no reply arrives in the next 15 s.
                int spins = replies.Count;
                Assert.Null(Commands.Click("ButtonAutoSpin"));
                World.Do("wait 20");
                // More than one new reply within 20 s shows spins chaining without further clicks.
                Assert.True(replies.Count > spins + 1);
                World.Do(stop);
                // The count is taken after the stop, so an equal count 15 s later means no spin
                // was still queued.
                spins = replies.Count;
                World.Do("wait 15");
                Assert.Equal(spins, replies.Count);
            }
        }

        [Fact]
        public void PayTableOpensOnItsFirstPageAndPages()
        {
            World.Open("Slot3KD");
            string screen = World.Do("click ButtonPayTable");
            // The first page has no Previous button.
            Assert.DoesNotContain("ButtonPrevious", screen);
            screen = World.Do("click ButtonNext");
            Assert.Contains("ButtonPrevious", screen);
            Assert.Contains("TextLine: LINE 30", screen);
            // Close hides the pay table, and Previous goes with it.
            Assert.DoesNotContain("ButtonPrevious", World.Do("click ButtonClose"));
        }

        [Fact]
        public void ExitTheBackKeyAndAKickLeaveForTheProjectsScenes()
        {
            World.Open("Slot3KD");
            // The platform is set to Android before Escape is pressed. The scene then becomes the
            // project's GameContent scene.
            World.Do("platform Android");
            World.Do("key Escape");
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
            World.Do("load Slot3KD");
            World.Do("click ButtonExit");
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
            World.Do("load Slot3KD");
            // With an ssid the server rejects, the spin's reply is a kick. The game moves to the
            // project's login scene and shows the reply's kickMsg.
            MainController.Instance().ssid = "expired";
            string screen = World.Do("click ButtonSpin");
            Assert.Equal("Login_" + MainController.Project, Engine.SceneName);
            Assert.Equal(replies.Last()["kickMsg"], World.Shown(screen, "NoticeMessage"));
        }
    }
}
