/*
 * Drives the SunWuKong scene through World's text commands and checks both the rendered screen
 * lines and the live components. Each test starts from World.Open or World.Login, which restarts
 * the seeded server and the world, so no state carries over between tests. Reply hooks the API
 * callback for the length of one command, so assertions can compare the screen against the
 * slotArcadeResult the server actually sent. Strip rebuilds the history strip from sprite names,
 * and Chip steps the chip button to a wanted amount.
 */
using System.Collections.Generic;
using System.Linq;
using GameHost;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class WuKongTests
    {
        /// <summary>
        /// Looked up again on every use, so it finds the controller of the scene most recently
        /// opened.
        /// </summary>
        static WukongMainController Main => World.Get<WukongMainController>("WuKong");

        /// <summary>
        /// Read from the Text component rather than a screen line, so it can be checked after
        /// commands whose returned screen is ignored.
        /// </summary>
        static string Notice => World.Get<Text>("NoticeMessage").text;

        /// <summary>Clicks Chip until it shows the amount.</summary>
        static string Chip(string amount)
        {
            // "screen" only renders the current state. The amount must be one the chip cycles
            // through, or the loop never ends.
            string screen = World.Do("screen");
            while (World.Shown(screen, "ChipValue") != amount)
            {
                screen = World.Do("click Chip");
            }
            return screen;
        }

        /// <summary>The history strip's entries as "icon#colour#pbt", read back from their sprites.</summary>
        static string[] Strip()
        {
            // The entries come in HistoryHolder's child order, newest first. The fixed Substring
            // offsets cut the prefix off each sprite name, e.g. "PBT2" becomes "2".
            return World.Get<Transform>("HistoryHolder").Cast<Transform>().Select(t => t.GetComponent<WuKongHistoryMicro>())
                .Select(m => m.Icon.sprite.name.Substring(4) + "#" + m.Background.sprite.name.Substring(6) + "#" + m.PBTIcon.sprite.name.Substring(3)).ToArray();
        }

        /// <summary>Runs the command and returns the slotArcadeResult the game received meanwhile.</summary>
        static JObject Reply(string command, out string screen)
        {
            string reply = null;
            // If the callback fires several times during the command, the last reply wins. If it
            // never fires, reply stays null and parsing fails.
            WukongAPIController.Callback spy = s => reply = s;
            WukongAPIController.myCallback += spy;
            screen = World.Do(command);
            // myCallback is a static event, so the spy is removed here to keep it from piling up
            // across commands and tests.
            WukongAPIController.myCallback -= spy;
            return (JObject)JObject.Parse(reply)["slotArcadeResult"];
        }

        [Fact]
        public void OpeningShowsTheCreditsAndTheTablesHistory()
        {
            World.Login();
            // Logs in and then loads the scene as a command, so that the load's own reply is
            // captured.
            JObject r = Reply("load SunWuKong", out string screen);
            Assert.Equal("1000.00", World.Shown(screen, "TextCredit"));
            Assert.Equal("200.00", World.Shown(screen, "TextCredit2"));
            // No round has been played yet, so the result is empty.
            Assert.Equal("", (string)r["result"]);
            Assert.Equal(((string)r["history"]).Split(','), Strip());
            Assert.Equal("0", World.Shown(screen, "Bet00Stake"));
            Assert.NotNull(World.Shown(screen, "Bet00Rate"));
        }

        [Fact]
        public void ChipCyclesThroughItsAmounts()
        {
            World.Open("SunWuKong");
            Assert.Equal("5", World.Shown(World.Do("click Chip"), "ChipValue"));
            Assert.Equal(5f, Main.CurrentChipValue);
            Chip("100");
            // The chip wraps from 100 back to 1.
            Assert.Equal("1", World.Shown(World.Do("click Chip"), "ChipValue"));
            Assert.Equal(1f, Main.CurrentChipValue);
        }

        [Fact]
        public void BetsAddTheChipWithinTheSlotLimitAndTheCredit()
        {
            World.Open("SunWuKong");
            Chip("100");
            World.Do("click Bet21");
            World.Do("click BetPBT1");
            string screen = World.Do("click Bet21");
            // With a 100 chip: Bet21 takes 100 and then 200, and BetPBT1 takes 100, for 300 in
            // all. TextCredit2 covers the first 200 and TextCredit the remaining 100, giving 0.00
            // and 900.00.
            Assert.Equal("200", World.Shown(screen, "Bet21Stake"));
            Assert.Equal("100", World.Shown(screen, "BetPBT1Stake"));
            Assert.Equal("300", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("0.00", World.Shown(screen, "TextCredit2"));
            Assert.Equal("900.00", World.Shown(screen, "TextCredit"));
            // MaxBetPerSlot is 200: a third chip on the same button is not added.
            Assert.Equal("200", World.Shown(World.Do("click Bet21"), "Bet21Stake"));

            // bob has 50 + 25: a second 50 chip is refused.
            World.Open("SunWuKong", user: "bob", password: "bob123");
            Chip("50");
            // The first 50 chip leaves bob 25, which is less than a 50 chip.
            World.Do("click Bet00");
            screen = World.Do("click Bet10");
            Assert.Equal("0", World.Shown(screen, "Bet10Stake"));
            Assert.Equal("50", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("You don't have enough credit to place more bet.", Notice);
        }

        [Fact]
        public void ClearTakesEveryStakeBack()
        {
            World.Open("SunWuKong");
            World.Do("click Bet00");
            World.Do("click BetPBT2");
            string screen = World.Do("click Clear");
            Assert.Equal("0", World.Shown(screen, "Bet00Stake"));
            Assert.Equal("0", World.Shown(screen, "BetPBT2Stake"));
            Assert.Equal("0", World.Shown(screen, "TextTotalBet"));
            // Clearing returns all 200 staked from TextCredit2 to it.
            Assert.Equal("200.00", World.Shown(screen, "TextCredit2"));
        }

        [Fact]
        public void SpinPlaysTheServersRoundAndPaysTheMatchingButtons()
        {
            string screen = World.Open("SunWuKong", 3);
            Chip("10");
            for (int i = 0; i < 15; i++)
            {
                // i 0..11 gives Bet00..Bet32 (i/3 is the first digit, i%3 the second, e.g. i = 5
                // gives Bet12), and i 12..14 gives BetPBT0..2. That is 15 stakes of 10 = 150, all
                // covered by TextCredit2's 200, which leaves 50.
                screen = World.Do("click " + (i < 12 ? "Bet" + i / 3 + i % 3 : "BetPBT" + (i - 12)));
            }
            JObject r = Reply("click Spin", out string after);
            // The result reads "icon#colour#pbt", split into three ints.
            int[] result = ((string)r["result"]).Split('#').Select(int.Parse).ToArray();

            // Every stake was sent in the server's order: the icon/colour and the PBT button each pay 10 x rate.
            float win = 10 * (float.Parse(World.Shown(screen, "Bet" + result[0] + result[1] + "Rate")) + float.Parse(World.Shown(screen, "BetPBT" + result[2] + "Rate")));
            Assert.Equal(win.ToString("f2"), World.Shown(after, "TextWin"));
            Assert.Equal((string)r["winamt"], World.Shown(after, "TextWin"));
            Assert.Equal((1000 + win).ToString("f2"), World.Shown(after, "TextCredit"));
            Assert.Equal("50.00", World.Shown(after, "TextCredit2"));
            // The stored balance must match to two decimal places.
            Assert.Equal(1000 + win, MainController.Instance().balance, 2);

            // The ring stopped on the result, the PBT icon and jackpot reel show theirs, the strip has the round first.
            WuKongSpinIcon stop = Main.SpinIcons.Single(s => s.RefMask.gameObject.activeSelf);
            Assert.Equal(new[] { result[0], result[1] }, new[] { stop.Icon, stop.ColorType });
            Assert.Equal("PBT" + result[2], Main.PBTSpinIcon.RefIcon.sprite.name);
            // The centre of the jackpot reel is the child sitting at local y 0.
            Transform centre = Main.JackpotReel.transform.Cast<Transform>().Single(t => t.localPosition.y == 0);
            Assert.Equal("Jackpot" + r["jackpot"], centre.GetComponent<Image>().sprite.name);
            Assert.Equal((string)r["result"], Strip()[0]);
            Assert.Equal(((string)r["history"]).Split(','), Strip());
            Assert.Equal(1f, World.Get<ParallaxBackgroundController>("Background").Speed, 3);

            // The next round is open: stakes cleared, buttons back.
            Assert.Equal("0", World.Shown(after, "Bet00Stake"));
            Assert.Equal("0", World.Shown(after, "TextTotalBet"));
            Assert.True(World.Get<Button>("Bet00").interactable);
        }

        [Fact]
        public void SpinIsRefusedWithoutABetAndKeepsTheBetsWhenTheServerIsGone()
        {
            World.Open("SunWuKong");
            World.Do("click Spin");
            Assert.Equal("Please place a bet first.", Notice);

            World.Do("click Bet11");
            World.StopServer();
            string screen = World.Do("click Spin");
            Assert.StartsWith("Unable to connect to the server.", Notice);
            // The failed request leaves the stake in place, and input is enabled again.
            Assert.Equal("1", World.Shown(screen, "Bet11Stake"));
            Assert.True(Main.EventSystem.activeSelf);
        }

        [Fact]
        public void RebetPutsTheLastRoundsStakesBackWhenTheCreditCoversThem()
        {
            World.Open("SunWuKong");
            Chip("5");
            World.Do("click Bet32");
            World.Do("click BetPBT0");
            World.Do("click Bet32");
            World.Do("click Spin");
            string screen = World.Do("click Rebet");
            // With a 5 chip: two clicks make Bet32 10, and BetPBT0 5, so the last round's total
            // was 15.
            Assert.Equal("10", World.Shown(screen, "Bet32Stake"));
            Assert.Equal("5", World.Shown(screen, "BetPBT0Stake"));
            Assert.Equal("15", World.Shown(screen, "TextTotalBet"));

            // bob stakes 70 of his 75 and loses the round (seed 2): 5 left cannot cover a rebet.
            World.Open("SunWuKong", 2, user: "bob", password: "bob123");
            Chip("50");
            World.Do("click Bet00");
            Chip("10");
            World.Do("click Bet01");
            World.Do("click Bet02");
            // bob stakes 50 + 10 + 10 = 70 of 75. Losing the round leaves 5, which cannot cover a
            // rebet of 70.
            Assert.Equal("5.00", World.Shown(World.Do("click Spin"), "TextCredit"));
            screen = World.Do("click Rebet");
            Assert.Equal("You don't have enough credit to rebet.", Notice);
            // The refused rebet places nothing.
            Assert.Equal("0", World.Shown(screen, "TextTotalBet"));
        }

        [Fact]
        public void ExitGoesToTheLobbyOrToLoginOnAKick()
        {
            World.Open("SunWuKong");
            string screen = World.Do("click Exit");
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
            // The lobby shows the balance the player left with.
            Assert.Equal("1000.00", World.Shown(screen, "TextBalance"));

            World.Open("SunWuKong");
            World.StopServer();
            World.Do("click Exit");
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
            // With the server down, Exit still reaches the lobby but shows the connection notice.
            Assert.StartsWith("Unable to connect to the server.", Notice);

            World.Open("SunWuKong");
            World.AssertKicked("click Exit");
        }

        [Fact]
        public void BackKeyOnAndroidExits()
        {
            World.Open("SunWuKong");
            World.Do("key Escape");
            // World.Start set a Linux player, so Escape does nothing until the platform is
            // switched to Android.
            Assert.Equal("SunWuKong", Engine.SceneName);
            World.Do("platform Android");
            World.Do("key Escape");
            Assert.Equal("GameContent_" + MainController.Project, Engine.SceneName);
        }
    }
}
