/*
 * Drives the SlotMachineMain scene through the World harness and checks each screen against the
 * slotArcadeResult replies recorded by SlotTests. Spins start from ButtonCenter, which also stops
 * the reels while they turn. The reels are read geometrically: Landed yields a reel's symbols only
 * once its three icons rest on their rows, and Column slices the newest reply's displayresult into
 * the same per-reel order. Lines reports which of the numbered children 1 to 15 exist under a
 * holder, so line visibility is judged by whether objects are present.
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
    public class SlotMachineMainTests : SlotTests
    {
        /// <summary>A reel's symbols, top row first, once it rests on its slots; else null.</summary>
        private static string[] Landed(int reel)
        {
            SlotMachineMainController slot = World.Get<SlotMachineMainController>("SlotMachineMain");
            // Reel index selects a child of ReelHolder, whose icons are found by name.
            Transform r = slot.ReelHolder.transform.GetChild(reel);
            // "icon 2", "icon 1", "icon 0" rest on the top, middle and bottom rows, 100 apart.
            RectTransform[] icons = new[] { 2, 1, 0 }.Select(k => (RectTransform)r.FindChild("icon " + k)).ToArray();
            // Icon k of the array must sit at (1 - k) * 100, that is 100, 0 and -100 from the top,
            // with the reel itself at 0. Any other position means the reel is still moving, so
            // null is returned and an equality with Column fails.
            if (r.localPosition.y != 0 || icons.Where((i, k) => i.anchoredPosition.y != (1 - k) * 100).Any())
            {
                return null;
            }
            // The symbol sheet is read as a 4 by 4 grid: column round(4 * uv.x) plus 4 times row
            // round(4 * uv.y). For example, uv (0.25, 0.5) gives 1 + 8 = 9, which ConvertToString
            // names.
            return icons.Select(i => i.GetComponent<RawImage>().uvRect).Select(uv => slot.ConvertToString((int)Math.Round(uv.x * 4) + 4 * (int)Math.Round(uv.y * 4))).ToArray();
        }

        private string[] Column(int reel)
        {
            // Keeping indices with i % 5 == reel picks that reel's three symbols top row first.
            // For reel 1 these are indices 1, 6 and 11.
            return replies.Last()["displayresult"].Split(',').Where((s, i) => i % 5 == reel).ToArray();
        }

        private static string[] Lines(string holder)
        {
            // Commands.Find returns null for an absent child, so only the numbers whose Text
            // exists under the holder are kept.
            return Enumerable.Range(1, 15).Select(n => n.ToString()).Where(n => Commands.Find<Text>(holder + "/" + n) != null).ToArray();
        }

        [Fact]
        public void OpeningShowsFifteenLinesAtTenTheStakeAndTheJackpot()
        {
            string screen = World.Open("SlotMachineMain");
            // The opening shows 15 lines at 10, so the total stake is 15 x 10 = 150.
            Assert.Equal("15 10 150", string.Join(" ", new[] { "TextTotalLine", "TextBet", "TextTotalBet" }.Select(t => World.Shown(screen, t))));
            // The shown balance is 150 below the reply's balance, written with two decimals.
            Assert.Equal((Money(replies.Single()["playernewbalance"]) - 150).ToString("f2"), World.Shown(screen, "TextBalance"));
            // The jackpot is the reply's string with a "$ " prefix.
            Assert.Equal("$ " + replies.Single()["jackpot"], World.Shown(screen, "TextJackpot"));
            Assert.Equal("Welcome!", World.Shown(screen, "TextInfo"));
            // All 15 line indicators exist at the start.
            Assert.Equal(15, Lines("LineIndicator").Length);
        }

        [Fact]
        public void LinesAndBetStayInRangeAndMaxBetSetsBoth()
        {
            World.Open("SlotMachineMain");
            // One line fewer gives 14 x 10 = 140 and one indicator fewer.
            Assert.Equal("140", World.Shown(World.Do("click LineDown"), "TextTotalBet"));
            Assert.Equal(14, Lines("LineIndicator").Length);
            World.Do("click LineUp");
            // The lines stop at 15.
            Assert.Equal("15", World.Shown(World.Do("click LineUp"), "TextTotalLine"));
            // The bet stops at 10.
            Assert.Equal("10", World.Shown(World.Do("click BetUp"), "TextBet"));
            // BetDown to 9 on 15 lines gives 15 x 9 = 135.
            Assert.Equal("135", World.Shown(World.Do("click BetDown"), "TextTotalBet"));
            // Max bet sets both to their ceilings again: 15 x 10 = 150.
            Assert.Equal("150", World.Shown(World.Do("click ButtonMaxBet"), "TextTotalBet"));

            // Under a balance of 50 a stake may still be lowered, but not raised.
            World.Open("SlotMachineMain", user: "bob", password: "bob123");
            // For bob, a line down still gives 14 x 10 = 140.
            Assert.Equal("140", World.Shown(World.Do("click LineDown"), "TextTotalBet"));
            // BetDown gives 14 x 9 = 126.
            Assert.Equal("126", World.Shown(World.Do("click BetDown"), "TextTotalBet"));
            // LineUp would make 15 x 9 = 135, and the stake stays at 126.
            Assert.Equal("126", World.Shown(World.Do("click LineUp"), "TextTotalBet"));
        }

        [Fact]
        public void TheCentreButtonSpinsAndTheReelsLandTheServersSymbols()
        {
            World.Open("SlotMachineMain", 1);
            // As on a device that writes decimals with a comma: the server's amounts still read right.
            World.CommaDecimals();
            World.Do("click ButtonCenter");
            // The 3 s wait lets all five reels come to rest before Landed reads them.
            string screen = World.Do("wait 3");
            Dictionary<string, string> r = replies.Last();
            for (int reel = 0; reel < 5; reel++)
            {
                Assert.Equal(Column(reel), Landed(reel));
            }
            // As at opening, the balance shows 150 less than the reply.
            Assert.Equal((Money(r["playernewbalance"]) - 150).ToString("f2"), World.Shown(screen, "TextBalance"));
            Assert.Equal(Money(r["winamt"]), Money(World.Shown(screen, "TextWin")));
            Assert.Equal("Win Line : " + r["winrow"], World.Shown(screen, "TextInfo"));
            // The particle emission rate is the win divided by 15, compared as a float. A win of
            // 30 gives a rate of 2.
            Assert.Equal((float)Money(r["winamt"]) / 15, World.Get<ParticleSystem>("WinParticle").emissionRate);
        }

        [Fact]
        public void ASpinThatFailsLeavesTheCentreButtonToSpinAgain()
        {
            World.Open("SlotMachineMain");
            // With the server stopped, the spin request cannot connect.
            World.StopServer();
            string screen = World.Do("click ButtonCenter");
            Assert.Equal("Unable to connect to the server. ", World.Shown(screen, "NoticeMessage"));
            // After the failure the centre button stays interactable, so the player can try again.
            Assert.True(World.Get<Button>("ButtonCenter").interactable);
        }

        [Fact]
        public void TheCentreButtonStopsTheReelsWhileTheySpin()
        {
            World.Open("SlotMachineMain", 1);
            World.Do("click ButtonCenter 0");
            // Half a second into the spin, the centre button's label reads STOP.
            Assert.Equal("STOP", World.Shown(World.Do("wait 0.5"), "ButtonStopSpin"));
            // A second centre click during the spin hides the STOP label.
            Assert.Null(World.Shown(World.Do("click ButtonCenter 0"), "ButtonStopSpin"));
            World.Do("wait 1.2");
            // Left alone, the first reel would roll until 2.25 s after the reply.
            Assert.Equal(Column(0), Landed(0));
        }

        [Fact]
        public void WinningLinesShowOneAtATime()
        {
            World.Open("SlotMachineMain", 1);
            World.Do("click ButtonCenter");
            // The 2.5 s wait lets the reels land before the first winning line shows.
            World.Do("wait 2.5");
            string[] won = replies.Last()["winrow"].Split(',');
            // At least two winning lines are needed so that cycling can be told apart from one
            // line left on screen.
            Assert.True(won.Length > 1);
            HashSet<string> seen = new HashSet<string>();
            foreach (string _ in won)
            {
                World.Do("wait 0.5");
                // Exactly one indicator shows per half-second step, and the only number label
                // matches it.
                string line = Assert.Single(Lines("LineIndicator"));
                Assert.Equal(new[] { line }, Lines("LineNumber"));
                seen.Add(line);
            }
            // The sorted sets must match, so each winning line appeared and nothing else did.
            Assert.Equal(won.OrderBy(n => n), seen.OrderBy(n => n));
        }

        [Fact]
        public void ScattersAwardFreeSpinsPlayedWithoutStakeUntilNormalPlay()
        {
            World.Open("SlotMachineMain", 29);
            // One line is taken off so the reload can prove the free spins keep 14 lines.
            World.Do("click LineDown");
            World.Do("click ButtonCenter");
            string screen = World.Do("wait 3");
            // The info text quotes the reply's freespin count.
            Assert.Equal("Congratulation! You have win " + replies.Last()["freespin"] + " free spin!", World.Shown(screen, "TextInfo"));
            Assert.Equal("FREE SPINS!", World.Shown(screen, "FreeSpinAnimation"));
            // ButtonSpin shows no text during free spins, and LineUp is gone.
            Assert.Null(World.Shown(screen, "ButtonSpin"));
            Assert.DoesNotContain("LineUp", screen);
            // Reopened during the free spins, the slot shows the server's lines for them.
            screen = World.Do("load SlotMachineMain");
            // On reopening, the stake shows 14 lines x 10 = 140.
            Assert.Equal("14 140", World.Shown(screen, "TextTotalLine") + " " + World.Shown(screen, "TextTotalBet"));
            // The loop ends when the newest reply reports 0 free spins left. Each round waits 6 s
            // for the spin to finish.
            while (replies.Last()["freespin"] != "0")
            {
                // The balance before each spin is taken from the previous reply.
                decimal before = Money(replies.Last()["playernewbalance"]);
                World.Do("click ButtonCenter");
                screen = World.Do("wait 6");
                // No stake: only the win is added.
                Assert.Equal(before + Money(replies.Last()["winamt"]), Money(replies.Last()["playernewbalance"]));
            }
            // After the last free spin, the button reads SPIN again and the line controls return.
            Assert.Equal("SPIN", World.Shown(screen, "ButtonSpin"));
            Assert.Contains("LineUp", screen);
        }

        [Fact]
        public void AutoSpinChainsUntilTurnedOffOrThePayTableOpens()
        {
            World.Open("SlotMachineMain", 2);
            foreach (string off in new[] { "click ButtonAutoSpin", "click ButtonPayTable" })
            {
                // Each pass starts auto spin, waits 15 s, stops it one way, and then waits 10 s
                // for quiet.
                int spins = replies.Count;
                World.Do("click ButtonAutoSpin");
                World.Do("wait 15");
                // More than two new replies in 15 s show the spins chaining by themselves.
                Assert.True(replies.Count > spins + 2);
                World.Do(off);
                spins = replies.Count;
                World.Do("wait 10");
                // An unchanged count after 10 s means no spin went out after the stop.
                Assert.Equal(spins, replies.Count);
            }
        }

        [Fact]
        public void PayTablePagesTurnAndClose()
        {
            World.Open("SlotMachineMain");
            string screen = World.Do("click ButtonPayTable");
            // The pay table opens on the Symbols page with no Previous button.
            Assert.Equal("Symbols", World.Shown(screen, "PageSymbols"));
            Assert.DoesNotContain("ButtonPrevious", screen);
            screen = World.Do("click ButtonNext");
            // A middle page turns both ways.
            Assert.Equal("Free spins", World.Shown(screen, "PageFreeSpins"));
            Assert.Contains("ButtonPrevious", screen);
            Assert.Contains("ButtonNext", screen);
            screen = World.Do("click ButtonNext");
            // The third page, Lines, is the last one and has no Next button.
            Assert.Equal("Lines", World.Shown(screen, "PageLines"));
            Assert.DoesNotContain("ButtonNext", screen);
            // Going back from the last page brings the Next button back.
            Assert.Contains("ButtonNext", World.Do("click ButtonPrevious"));
            // Close removes the pay table's pages from the screen.
            Assert.DoesNotContain("PageLines", World.Do("click ButtonClose"));
        }

        [Fact]
        public void ExitReturnsToTheLobby()
        {
            World.Open("SlotMachineMain");
            // Exit loads the project's GameContent scene.
            World.Do("click ButtonExit");
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
        }
    }
}
