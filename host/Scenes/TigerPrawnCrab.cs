// The Tiger Prawn Crab scene (no lobby id opens it: the host's "load TigerPrawnCrab"): chips and six bet areas.
using UnityEngine;

namespace GameHost
{
    public static class TigerPrawnCrabScene
    {
        /// <summary>
        /// An area's index here is what its bet button passes to PlaceBet, so Tiger is 0 and
        /// Rooster is 5.
        /// </summary>
        public static readonly string[] Areas = { "Tiger", "Prawn", "Crab", "Fish", "Gourd", "Rooster" };

        [Scene("TigerPrawnCrab")]
        public static void Build()
        {
            Kit.CameraAndEvents();
            TigerPrawnCrabMain main = Kit.Add<TigerPrawnCrabMain>("TigerPrawnCrab");
            main.TextBalance = Kit.Label("TextBalance", main.transform);
            main.TextTotalBet = Kit.Label("TextTotalBet", main.transform);
            main.TextTotalWin = Kit.Label("TextTotalWin", main.transform);
            main.MaxBet = 500;
            main.ChipValue = new[] { 10, 50, 100 };
            main.TotalDice = 3;
            main.BetButtons = new GameObject[Areas.Length];
            for (int i = 0; i < Areas.Length; i++)
            {
                // Each lambda needs its own copy of the index. Closing over i would share the one
                // loop variable, and every button would pass 6 once the loop ends.
                int area = i;
                main.BetButtons[i] = Kit.Button("Bet" + Areas[i], main.transform, () => main.PlaceBet(area)).gameObject;
                main.BetButtons[i].AddComponent<TigerPrawnCrabBetButton>();
            }
            for (int i = 0; i < main.ChipValue.Length; i++)
            {
                // The button passes the chip's index, not its value: Chip50 passes 1.
                int chip = i;
                Kit.Button("Chip" + main.ChipValue[i], main.transform, () => main.ChangeChipValue(chip));
            }
        }
    }
}
