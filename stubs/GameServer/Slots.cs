// Stand-in for the game server's slot reels (the requests with a slotid) behind /remote/SlotArcade.php.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GameServer
{
    /// <summary>
    /// 5 reels x 3 rows. Pay lines come from paylines.txt: one line per pay line, 5 row indexes
    /// (one per reel) in the clients' PositionLine convention, 0 = bottom row, 2 = top row.
    /// </summary>
    public class Slots
    {
        private static readonly string[] Symbols = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "Wild", "Scatter" };
        private static readonly int[] Weights = { 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 4, 5 };
        // Line bet multiples for 3, 4 and 5 of a kind from the left, A to J.
        private static readonly int[][] Pays =
        {
            new int[] { 50, 200, 750 }, new int[] { 40, 150, 600 }, new int[] { 30, 125, 500 }, new int[] { 25, 100, 400 },
            new int[] { 20, 75, 300 }, new int[] { 15, 60, 250 }, new int[] { 15, 50, 200 }, new int[] { 10, 40, 150 },
            new int[] { 10, 30, 125 }, new int[] { 10, 25, 100 }
        };
        private const int FreeSpinAward = 10;

        private class FreeGames
        {
            public int Left;
            public int Lines;
            public decimal LineBet;
        }

        private Random random;
        private List<int[]> lines = new List<int[]>();
        private Dictionary<string, decimal> jackpots = new Dictionary<string, decimal>();
        private Dictionary<string, FreeGames> free = new Dictionary<string, FreeGames>();

        public Slots(Random random, string paylinesPath)
        {
            this.random = random;
            foreach (string line in File.ReadAllLines(paylinesPath))
            {
                string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 5)
                {
                    lines.Add(p.Select(int.Parse).ToArray());
                }
            }
        }

        public Dictionary<string, string> Spin(NameValueCollection form, Account a, string ssid)
        {
            string slotid = form["slotid"];
            if (!jackpots.ContainsKey(slotid))
            {
                jackpots[slotid] = 10000m;
            }
            string key = ssid + "/" + slotid;
            if (!free.ContainsKey(key))
            {
                free[key] = new FreeGames();
            }
            FreeGames state = free[key];
            int betlines;
            int.TryParse(form["betlines"], out betlines);
            decimal totalbet;
            decimal.TryParse(form["totalbet"], NumberStyles.Float, CultureInfo.InvariantCulture, out totalbet);

            Dictionary<string, string> r = Tables.Reply(form, a);
            r["displayresult"] = null;
            r["winamt"] = "0.00";
            r["winrow"] = "";
            r["freespin"] = state.Left.ToString();
            r["betlines"] = (state.Left > 0 ? state.Lines : betlines).ToString();

            bool isFree = form["isfreegame"] == "1" && state.Left > 0;
            if (betlines <= 0 && !isFree)
            {
                return Finish(r, slotid);
            }
            decimal lineBet;
            if (isFree)
            {
                betlines = state.Lines;
                lineBet = state.LineBet;
                state.Left--;
            }
            else
            {
                if (!a.CanStake(totalbet))
                {
                    r["error"] = "Insufficient balance";
                    return Finish(r, slotid);
                }
                a.Stake(totalbet);
                jackpots[slotid] += totalbet / 100;
                lineBet = totalbet / betlines;
            }
            betlines = Math.Min(betlines, lines.Count);

            // grid[row][reel], row 0 = top row.
            string[][] grid = new string[3][];
            for (int row = 0; row < 3; row++)
            {
                grid[row] = new string[5];
                for (int reel = 0; reel < 5; reel++)
                {
                    grid[row][reel] = Draw();
                }
            }

            decimal win = 0;
            List<string> winrow = new List<string>();
            for (int n = 0; n < betlines; n++)
            {
                string[] symbols = new string[5];
                for (int reel = 0; reel < 5; reel++)
                {
                    symbols[reel] = grid[2 - lines[n][reel]][reel];
                }
                decimal lineWin = LineWin(symbols) * lineBet;
                if (lineWin > 0)
                {
                    win += lineWin;
                    winrow.Add((n + 1).ToString());
                }
            }
            int scatters = grid.Sum(row => row.Count(s => s == "Scatter"));
            if (scatters >= 3)
            {
                state.Left += FreeSpinAward;
                state.Lines = betlines;
                state.LineBet = lineBet;
            }
            Tables.Settle(r, a, Math.Round(win, 2));
            r["displayresult"] = string.Join(",", grid.SelectMany(row => row));
            r["winrow"] = string.Join(",", winrow);
            r["freespin"] = state.Left.ToString();
            r["betlines"] = betlines.ToString();
            return Finish(r, slotid);
        }

        Dictionary<string, string> Finish(Dictionary<string, string> r, string slotid)
        {
            r["jackpot"] = Server.Money(jackpots[slotid]);
            return r;
        }

        string Draw()
        {
            int n = random.Next(Weights.Sum());
            for (int i = 0; i < Weights.Length; i++)
            {
                if (n < Weights[i])
                {
                    return Symbols[i];
                }
                n -= Weights[i];
            }
            return Symbols[0];
        }

        /// <summary>
        /// Line bet multiple for a run of one symbol from the leftmost reel; Wild stands for any
        /// symbol but Scatter, and a run of Wilds alone pays as A.
        /// </summary>
        static int LineWin(string[] symbols)
        {
            string target = null;
            int count = 0;
            foreach (string s in symbols)
            {
                if (s == "Wild")
                {
                    count++;
                }
                else if (s == "Scatter")
                {
                    break;
                }
                else if (target == null || s == target)
                {
                    target = s;
                    count++;
                }
                else
                {
                    break;
                }
            }
            if (count < 3)
            {
                return 0;
            }
            int index = target == null ? 0 : Array.IndexOf(Symbols, target);
            return Pays[index][count - 3];
        }
    }
}
