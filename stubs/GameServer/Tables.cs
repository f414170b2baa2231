// Stand-in for the game server's table games (Monkey 1, DragonTiger 2, Baccarat 3, SunWuKong 5, Sicbo 7) behind /remote/SlotArcade.php.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

namespace GameServer
{
    /// <summary>
    /// One live table per game, shared by every session: its history starts with a few random past
    /// rounds. The opening call (betamt "0") returns history only.
    /// </summary>
    public class Tables
    {
        private const int StartRounds = 6;

        private Random random;
        private List<string> baccarat = new List<string>();
        private List<string> dragonTiger = new List<string>();
        private List<string> monkey = new List<string>();
        private List<string> sicbo = new List<string>();
        private List<string> wukong = new List<string>();
        private List<int[]> monkeyPairs = new List<int[]>();

        public Tables(Random random)
        {
            this.random = random;
            for (int a = 1; a <= 6; a++)
            {
                for (int b = a + 1; b <= 6; b++)
                {
                    monkeyPairs.Add(new int[] { a, b });
                }
            }
            for (int i = 0; i < StartRounds; i++)
            {
                Add(baccarat, BaccaratWinner().ToString(), 21);
                Add(dragonTiger, DragonTigerWinner().ToString(), 14);
                Add(monkey, string.Join("_", MonkeyRace()), 10);
                Add(sicbo, SicboHistory(SicboRoll()), 10);
                Add(wukong, string.Join("#", WuKongSpin()), 8);
            }
        }

        public Dictionary<string, string> Play(NameValueCollection form, Account a)
        {
            switch (form["gameid"])
            {
                case "1":
                    return Monkey(form, a);
                case "2":
                    return DragonTiger(form, a);
                case "3":
                    return Baccarat(form, a);
                case "5":
                    return WuKong(form, a);
                case "7":
                    return Sicbo(form, a);
            }
            Dictionary<string, string> r = Reply(form, a);
            r["error"] = "Unknown game";
            return r;
        }

        /// <summary>
        /// Keeps at most max entries; the newest goes to the end (read it back with Newest for
        /// newest-first lists).
        /// </summary>
        static void Add(List<string> history, string entry, int max)
        {
            history.Add(entry);
            while (history.Count > max)
            {
                history.RemoveAt(0);
            }
        }

        static string Newest(List<string> history)
        {
            List<string> copy = new List<string>(history);
            copy.Reverse();
            return string.Join(",", copy);
        }

        static bool Opening(NameValueCollection form)
        {
            string bets = form["betamt"];
            return bets == null || bets.IndexOf('_') < 0 && Number(bets) == 0;
        }

        static decimal Number(string s)
        {
            decimal v;
            if (decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            {
                return v;
            }
            return 0;
        }

        static decimal[] Numbers(string s, int count)
        {
            string[] p = (s ?? "").Split('_');
            decimal[] v = new decimal[Math.Max(count, p.Length)];
            for (int i = 0; i < p.Length; i++)
            {
                v[i] = Number(p[i]);
            }
            return v;
        }

        internal static Dictionary<string, string> Reply(NameValueCollection form, Account a)
        {
            Dictionary<string, string> r = new Dictionary<string, string>();
            r["die"] = "0";
            r["kick"] = "0";
            r["kickMsg"] = "";
            r["error"] = null;
            r["requestid"] = form["requestid"];
            r["playernewbalance"] = Server.Money(a.Balance);
            r["playernewcredit"] = Server.Money(a.Credit);
            return r;
        }

        internal static Dictionary<string, string> Settle(Dictionary<string, string> r, Account a, decimal win)
        {
            a.Balance += win;
            r["winamt"] = Server.Money(win);
            r["playernewbalance"] = Server.Money(a.Balance);
            r["playernewcredit"] = Server.Money(a.Credit);
            return r;
        }

        const string NoFunds = "Insufficient balance";

        // Baccarat: betamt/payrate "player_tie_banker"; result 1 player, 2 tie, 3 banker; a winning
        // area returns stake x (1 + rate); on a tie the player and banker stakes are returned.
        int BaccaratWinner()
        {
            int n = random.Next(1000);
            return n < 446 ? 1 : (n < 905 ? 3 : 2);
        }

        Dictionary<string, string> Baccarat(NameValueCollection form, Account a)
        {
            Dictionary<string, string> r = Reply(form, a);
            r["result"] = "";
            r["history"] = string.Join("|", baccarat);
            if (Opening(form))
            {
                return r;
            }
            decimal[] bets = Numbers(form["betamt"], 3);
            decimal[] rates = Numbers(form["payrate"], 3);
            decimal total = bets.Sum();
            if (!a.CanStake(total))
            {
                r["error"] = NoFunds;
                return r;
            }
            a.Stake(total);
            int winner = BaccaratWinner();
            decimal win = bets[winner - 1] * (1 + rates[winner - 1]);
            if (winner == 2)
            {
                win += bets[0] + bets[2];
            }
            Add(baccarat, winner.ToString(), 21);
            r["result"] = winner.ToString();
            r["history"] = string.Join("|", baccarat);
            return Settle(r, a, win);
        }

        // DragonTiger: betamt/payrate "tiger_tie_dragon"; result 1 tiger, 2 tie, 3 dragon; a winning
        // area returns stake x (1 + rate), the other areas lose. A refused stake still gets the
        // table's round with no win: the client shows every reply's result and winamt.
        int DragonTigerWinner()
        {
            int n = random.Next(100);
            return n < 46 ? 1 : (n < 92 ? 3 : 2);
        }

        Dictionary<string, string> DragonTiger(NameValueCollection form, Account a)
        {
            Dictionary<string, string> r = Reply(form, a);
            r["history"] = string.Join("|", dragonTiger);
            if (Opening(form))
            {
                return r;
            }
            decimal[] bets = Numbers(form["betamt"], 3);
            decimal[] rates = Numbers(form["payrate"], 3);
            decimal total = bets.Sum();
            bool refused = !a.CanStake(total);
            if (refused)
            {
                r["error"] = NoFunds;
            }
            else
            {
                a.Stake(total);
            }
            int winner = DragonTigerWinner();
            decimal win = refused ? 0 : bets[winner - 1] * (1 + rates[winner - 1]);
            Add(dragonTiger, winner.ToString(), 14);
            r["result"] = winner.ToString();
            r["history"] = string.Join("|", dragonTiger);
            return Settle(r, a, win);
        }

        // Monkey: 15 bets, one per pair in the order 1-2, 1-3, .. 1-6, 2-3, .. 5-6; result
        // "first_second_free" (free 0 = none); the pairs first-second, first-free and second-free win
        // stake x rate; eagle is a falling monkey outside those three (0 = none); jackpot, one race in
        // five, a whole extra rate paid again on the first-second pair (0 = none).
        int[] MonkeyRace()
        {
            List<int> lanes = new List<int> { 1, 2, 3, 4, 5, 6 };
            int[] race = new int[3];
            for (int i = 0; i < 3; i++)
            {
                int k = random.Next(lanes.Count);
                race[i] = lanes[k];
                lanes.RemoveAt(k);
            }
            if (random.Next(4) != 0)
            {
                race[2] = 0;
            }
            return race;
        }

        Dictionary<string, string> Monkey(NameValueCollection form, Account a)
        {
            Dictionary<string, string> r = Reply(form, a);
            r["result"] = "";
            r["history"] = Newest(monkey);
            if (Opening(form))
            {
                return r;
            }
            decimal[] bets = Numbers(form["betamt"], monkeyPairs.Count);
            decimal[] rates = Numbers(form["payrate"], monkeyPairs.Count);
            decimal total = bets.Sum();
            if (!a.CanStake(total))
            {
                r["error"] = NoFunds;
                return r;
            }
            a.Stake(total);
            int[] race = MonkeyRace();
            int jackpot = random.Next(5) == 0 ? random.Next(10, 51) : 0;
            decimal win = 0;
            for (int i = 0; i < monkeyPairs.Count; i++)
            {
                int[] p = monkeyPairs[i];
                bool first = p.Contains(race[0]);
                bool second = p.Contains(race[1]);
                bool free = race[2] != 0 && p.Contains(race[2]);
                if (first && second || first && free || second && free)
                {
                    win += bets[i] * rates[i];
                }
                if (first && second)
                {
                    win += bets[i] * jackpot;
                }
            }
            List<int> others = new List<int>();
            for (int m = 1; m <= 6; m++)
            {
                if (!race.Contains(m))
                {
                    others.Add(m);
                }
            }
            int eagle = random.Next(3) == 0 ? others[random.Next(others.Count)] : 0;
            string result = string.Join("_", race);
            Add(monkey, result, 10);
            r["result"] = result;
            r["eagle"] = eagle.ToString();
            r["jackpot"] = jackpot.ToString();
            r["history"] = Newest(monkey);
            return Settle(r, a, win);
        }

        // Sicbo: bettype codes and betamt joined by "_"; stakes come from the balance only (the
        // client shows and checks the balance alone); a winning code returns stake x (1 + rate).
        int[] SicboRoll()
        {
            return new int[] { random.Next(1, 7), random.Next(1, 7), random.Next(1, 7) };
        }

        static string SicboHistory(int[] dice)
        {
            int[] sorted = (int[])dice.Clone();
            Array.Sort(sorted);
            return string.Join("_", sorted);
        }

        /// <summary>
        /// Every winning area of a roll with its pay rate (winnings per 1 staked).
        /// </summary>
        static Dictionary<string, decimal> SicboWins(int[] dice)
        {
            Dictionary<string, decimal> w = new Dictionary<string, decimal>();
            int total = dice.Sum();
            bool triple = dice[0] == dice[1] && dice[1] == dice[2];
            if (!triple)
            {
                w[total <= 10 ? "s" : "b"] = 1;
            }
            else
            {
                w["at"] = 30;
            }
            if (total >= 4 && total <= 17)
            {
                int[] totalRates = { 60, 30, 17, 12, 8, 6, 6, 6, 6, 8, 12, 17, 30, 60 };
                w["tt" + total] = totalRates[total - 4];
            }
            for (int n = 1; n <= 6; n++)
            {
                int count = dice.Count(d => d == n);
                if (count >= 2)
                {
                    w["d" + n] = 10;
                }
                if (count == 3)
                {
                    w["t" + n] = 180;
                }
                if (count >= 1)
                {
                    w["aod" + n] = count;
                }
            }
            for (int x = 1; x <= 6; x++)
            {
                for (int y = x + 1; y <= 6; y++)
                {
                    if (dice.Contains(x) && dice.Contains(y))
                    {
                        w["atd" + x + y] = 5;
                    }
                }
            }
            return w;
        }

        Dictionary<string, string> Sicbo(NameValueCollection form, Account a)
        {
            Dictionary<string, string> r = Reply(form, a);
            r["result"] = "";
            r["history"] = Newest(sicbo);
            if (Opening(form))
            {
                return r;
            }
            string[] codes = (form["bettype"] ?? "").Split('_');
            decimal[] bets = Numbers(form["betamt"], codes.Length);
            decimal total = bets.Sum();
            if (total > a.Balance)
            {
                r["error"] = NoFunds;
                return r;
            }
            a.Balance -= total;
            int[] dice = SicboRoll();
            Dictionary<string, decimal> wins = SicboWins(dice);
            decimal win = 0;
            for (int i = 0; i < codes.Length; i++)
            {
                if (wins.ContainsKey(codes[i]))
                {
                    win += bets[i] * (1 + wins[codes[i]]);
                }
            }
            Add(sicbo, SicboHistory(dice), 10);
            r["result"] = string.Join("_", dice);
            r["winbettype"] = string.Join(",", wins.Keys);
            r["history"] = Newest(sicbo);
            return Settle(r, a, win);
        }

        // SunWuKong: 15 bets; button i < 12 is icon i / 3 with colour i % 3, buttons 12..14 are
        // PBT 0..2; result "icon#colour#pbt"; a matching button wins stake x rate; jackpot is the
        // jackpot reel's icon index 0..2 (nothing paid on it).
        int[] WuKongSpin()
        {
            return new int[] { random.Next(4), random.Next(3), random.Next(3) };
        }

        Dictionary<string, string> WuKong(NameValueCollection form, Account a)
        {
            Dictionary<string, string> r = Reply(form, a);
            r["result"] = "";
            r["history"] = Newest(wukong);
            if (Opening(form))
            {
                return r;
            }
            decimal[] bets = Numbers(form["betamt"], 15);
            decimal[] rates = Numbers(form["payrate"], 15);
            decimal total = bets.Sum();
            if (!a.CanStake(total))
            {
                r["error"] = NoFunds;
                return r;
            }
            a.Stake(total);
            int[] spin = WuKongSpin();
            decimal win = 0;
            for (int i = 0; i < bets.Length; i++)
            {
                bool hit = i < 12 ? (i / 3 == spin[0] && i % 3 == spin[1]) : (i - 12 == spin[2]);
                if (hit)
                {
                    win += bets[i] * rates[i];
                }
            }
            string result = string.Join("#", spin);
            Add(wukong, result, 8);
            r["result"] = result;
            r["jackpot"] = random.Next(3).ToString();
            r["history"] = Newest(wukong);
            return Settle(r, a, win);
        }
    }
}
