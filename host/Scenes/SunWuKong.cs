// The Sun WuKong scene (lobby game 5): the table's bet buttons, chip, ring, jackpot reel, history strip, win badge and parallax background.
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class SunWuKongScene
    {
        [Scene("SunWuKong")]
        public static void Build()
        {
            // The same events object is handed to the table controller below as its EventSystem.
            GameObject events = Kit.CameraAndEvents();

            GameObject table = Kit.Obj("WuKong");
            table.AddComponent<AudioSource>();
            // Everything built below hangs under this object's transform t, apart from the
            // parallax background and its two pieces, which have no parent here.
            WukongMainController main = table.AddComponent<WukongMainController>();
            Transform t = table.transform;
            main.EventSystem = events;
            main.Icons = Kit.Sprites("Icon", 4);
            main.PBTIcons = Kit.Sprites("PBT", 3);
            main.BetTextBackground = Kit.Sprites("BetText", 3);
            main.ColorBackground = Kit.Sprites("Colour", 3);
            main.CircleBackground = Kit.Sprites("Circle", 3);
            main.SpinCircleWinBackground = Kit.Sprites("WinCircle", 3);
            main.MaxBetPerSlot = 200;
            main.MaximumBet = 1000;

            // The server's order: Bet<icon><colour> for icons 0..3 by colours 0..2, then BetPBT0..2.
            main.BetButtons = new WuKongBetButton[15];
            for (int i = 0; i < 15; i++)
            {
                bool pbt = i >= 12;
                // The name is joined left to right as a string, so the digits are appended, not
                // added: i = 7 gives "Bet" + 2 + 1 = "Bet21", and i = 13 gives "BetPBT1".
                string name = pbt ? "BetPBT" + (i - 12) : "Bet" + i / 3 + i % 3;
                Button button = Kit.Button(name, t, null);
                WuKongBetButton b = button.gameObject.AddComponent<WuKongBetButton>();
                button.onClick.AddListener(b.AddBet);
                b.IsPBT = pbt;
                // For the twelve icon buttons Type is i / 3 and Colour is i % 3. For the three PBT
                // buttons Type is i - 12, and Colour, i % 3, comes out equal to it: 12, 13 and 14
                // give 0, 1 and 2.
                b.Type = pbt ? i - 12 : i / 3;
                b.Colour = i % 3;
                // Only icon buttons randomise their pay rate. PBT buttons get a range of 2 to 25,
                // against 5 to 25 for the others.
                b.RandomizePayRate = !pbt;
                b.PayrateMin = pbt ? 2 : 5;
                b.PayrateMax = 25;
                // Each button owns two child labels named after it, for example Bet21Rate and
                // Bet21Stake.
                b.PayRate = Kit.Label(name + "Rate", b.transform);
                b.Bet = Kit.Label(name + "Stake", b.transform);
                main.BetButtons[i] = b;
            }

            // The ring: position k shows icon k % 4 on colour k % 3, so each pair appears once.
            main.SpinIcons = new WuKongSpinIcon[12];
            for (int k = 0; k < 12; k++)
            {
                // Because 4 and 3 share no factor, k % 4 and k % 3 run through all twelve
                // icon-colour pairs within k = 0..11. For example, k = 5 gives icon 1 on colour 2.
                main.SpinIcons[k] = SpinIcon("Ring" + k, t, k % 4, k % 3);
            }
            // The PBT ring icon carries icon 0 and colour 0, and it is marked as PBT only after
            // SpinIcon has built it.
            main.PBTSpinIcon = SpinIcon("PBTSpin", t, 0, 0);
            main.PBTSpinIcon.IsPBT = true;

            // The jackpot reel: a container with exactly three icons on one sprite array.
            main.JackpotReel = Kit.Obj("JackpotReel", t).AddComponent<RectTransform>().gameObject.AddComponent<WukongJackpotReelController>();
            main.JackpotReel.InitSpeed = -1000;
            Sprite[] jackpots = Kit.Sprites("Jackpot", 3);
            for (int k = 0; k < 3; k++)
            {
                Image image = Kit.Add<Image>("Jackpot" + k, main.JackpotReel.transform);
                // All three icons hold the same array instance, so a sprite replaced in it is seen
                // by each of them.
                image.gameObject.AddComponent<WukongJackpotIcon>().Icon = jackpots;
            }

            main.HistoryController = Kit.Add<WukongHistoryController>("History", t);
            main.HistoryController.Holder = Kit.Obj("HistoryHolder", main.HistoryController.transform);
            main.HistoryController.HistoryMicro = Kit.Prefab("HistoryMicro", go => go.AddComponent<WuKongHistoryMicro>());
            main.WinBadge = Kit.Add<WuKongHistoryMicro>("WinBadge", t);
            main.WinBadge.PayRate = new[] { Kit.Label("WinRate", main.WinBadge.transform) };

            main.EffectController = Kit.Add<WuKongEffectController>("Effects", t);
            main.EffectController.TextBalance = Kit.Label("TextCredit", t);
            ParallaxBackgroundController parallax = Kit.Add<ParallaxBackgroundController>("Background");
            parallax.Speed = 1;
            // Two background pieces, each with its own sprite renderer, are registered in order as
            // Background[0] and Background[1].
            parallax.Background = new BackgroundProperties[2];
            for (int k = 0; k < 2; k++)
            {
                GameObject piece = Kit.Obj("Background" + k, parallax.transform);
                piece.AddComponent<SpriteRenderer>().sprite = new Sprite();
                parallax.Background[k] = piece.AddComponent<BackgroundProperties>();
            }
            main.EffectController.BackgroundController = parallax;

            main.TextCredit2 = Kit.Label("TextCredit2", t);
            main.TextTotalBet = Kit.Label("TextTotalBet", t, "0");
            main.TextWin = Kit.Label("TextWin", t);

            Button chip = Kit.Button("Chip", t, null);
            WuKongBetAmountController amount = chip.gameObject.AddComponent<WuKongBetAmountController>();
            chip.onClick.AddListener(amount.ChangeBetAmount);
            // There are five chip amounts, from 1 to 100. The listener is bound before BetAmount
            // is set, which is harmless because it only runs on a click.
            amount.BetAmount = new float[] { 1, 5, 10, 50, 100 };
            amount.TextAmount = Kit.Label("ChipValue", chip.transform);

            Kit.Button("Spin", t, main.Spin);
            Kit.Button("Clear", t, main.ClearBet);
            Kit.Button("Rebet", t, main.Rebet);
            Kit.Button("Exit", t, main.ExitGame);
        }

        /// <summary>A ring icon whose highlight mask starts hidden.</summary>
        private static WuKongSpinIcon SpinIcon(string name, Transform parent, int icon, int colour)
        {
            WuKongSpinIcon s = Kit.Add<WuKongSpinIcon>(name, parent);
            s.Icon = icon;
            s.ColorType = colour;
            s.RefMask = Kit.Add<Image>("Mask", s.transform);
            s.RefMask.gameObject.SetActive(false);
            return s;
        }
    }
}
