// The Stone Age slot scene (lobby game 6): 5 reels x 3 rows, 30 pay lines, bet and line buttons, free spins, auto spin, pay table.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class SlotMachineStoneAgeScene
    {
        [Scene("SlotMachineStoneAge")]
        public static void Build()
        {
            GameObject events = Kit.CameraAndEvents();

            // The pay-line controller comes first so that its Start (HolderLine) runs before the game's Start draws lines.
            SlotMachinePayLineController payLines = Kit.Add<SlotMachinePayLineController>("PayLines");
            SlotMachineLineManager lineManager = payLines.gameObject.AddComponent<SlotMachineLineManager>();
            payLines.PayLine = Kit.Prefab("PayLine", go => go.AddComponent<LineRenderer>());
            payLines.Holder = Kit.Prefab("Holder", go => { });
            payLines.Size = new Vector2(100, 100);
            payLines.SideOffSetX = 50;
            Transform numbers = Kit.Obj("LineNumbers").transform;
            foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "paylines.txt")))
            {
                lineManager.SlotLine.Add(new SlotMachineLineManager.SlotMachineLine
                {
                    GameObjectNumber = Kit.Obj((lineManager.SlotLine.Count + 1).ToString(), numbers),
                    PositionLine = string.Join(",", line.Split(' ', StringSplitOptions.RemoveEmptyEntries)),
                });
            }

            SlotMachineStoneAgeController game = Kit.Add<SlotMachineStoneAgeController>("StoneAge");
            game.gameObject.AddComponent<AudioSource>();
            game.EventSystem = events;
            game.PayLineController = payLines;
            game.LineManager = lineManager;
            game.MinBetPerLine = 1;
            game.MaxBetPerLine = 5;
            game.StopInterval = 0.2f;
            Transform ui = game.transform;
            // The unused LineController field is empty in the scene (its Awake needs the older slot's controller): an inactive
            // object keeps the kit's placeholder from waking.
            GameObject noLines = Kit.Obj("LineController", ui);
            noLines.SetActive(false);
            game.LineController = noLines.AddComponent<SlotMachineLineController>();
            game.TextBalance = Tmp("TextBalance", ui);
            game.TextBalance2 = Tmp("TextBalance2", ui);
            game.TextJackpot = Tmp("TextJackpot", ui);
            game.TextTotalLine = Tmp("TextTotalLine", ui);
            game.TextBet = Tmp("TextBet", ui);
            game.TextTotalBet = Tmp("TextTotalBet", ui);
            game.TextWin = Tmp("TextWin", ui);
            game.InfoController = Kit.Add<InfoDisplayController>("Info", ui);
            game.InfoController.InfoText = Tmp("InfoText", game.InfoController.transform);
            game.InfoController.InfoText.rectTransform.sizeDelta = new Vector2(600, 50);

            game.ReelHolder = Kit.Obj("Reels", ui);
            game.ReelPrefab = Kit.Prefab("Reel", reel =>
            {
                SlotMachineStoneReelController r = reel.AddComponent<SlotMachineStoneReelController>();
                r.IconHolder = Kit.Obj("IconHolder", reel.transform);
                // Five icons stacked from the bottom, one icon height apart: rows -2..2, of which -1..1 show.
                for (int i = 0; i < 5; i++)
                {
                    RawImage image = Kit.Add<RawImage>("Icon" + i, r.IconHolder.transform);
                    image.rectTransform.anchoredPosition = new Vector2(0, (i - 2) * 100);
                    SlotMachineReelIconController icon = image.gameObject.AddComponent<SlotMachineReelIconController>();
                    icon.MainSprite = image;
                    icon.TotalFrame = 10;
                    icon.FPS = 20;
                }
            });

            // The effect object stays active: the game sends it WinCredit without activating it first.
            SlotMachineStoneEffect effect = Kit.Add<SlotMachineStoneEffect>("Effect", ui);
            effect.gameObject.AddComponent<Animator>();
            effect.AnimationWinText = Tmp("AnimationWinText", effect.transform);
            effect.TextWinAmount = Tmp("TextWinAmount", effect.transform);
            effect.TextBalance = game.TextBalance;
            game.EffectController = effect.gameObject;

            game.ButtonSpin = Kit.Button("ButtonSpin", ui, game.PlaceBet).gameObject;
            game.ButtonFreeSpin = Kit.Button("ButtonFreeSpin", ui, game.PlaceBet).gameObject;
            Kit.Button("Middle", ui, game.MiddlePressed);
            ValueMod(Kit.Button("LineUp", ui, () => game.AddLine(1)));
            ValueMod(Kit.Button("LineDown", ui, () => game.AddLine(-1)));
            ValueMod(Kit.Button("BetUp", ui, () => game.AddBet(1)));
            ValueMod(Kit.Button("BetDown", ui, () => game.AddBet(-1)));
            ValueMod(Kit.Button("MaxBet", ui, game.MaxBet));
            // A click on the auto-spin button hands the game its toggle, which the game sets to the flag (ToggleAutoSpin on the
            // toggle's own onValueChanged would call itself without end once the pay table has cleared the flag under a ticked toggle).
            Button autoButton = Kit.Button("AutoSpin", ui, null);
            Toggle autoOn = Kit.Toggle("AutoSpinOn", autoButton.transform, null);
            autoOn.interactable = false;
            autoButton.onClick.AddListener(() => game.ToggleAutoSpin(autoOn));
            Kit.Button("ButtonPayTable", ui, () => game.DisplayPayTable(true));
            Kit.Button("ButtonExit", ui, game.ExitGame);

            SlotMachineGuideController guide = Kit.Add<SlotMachineGuideController>("PayTable", ui);
            game.PayTable = guide.gameObject;
            // Two pages (the guide sets its buttons at the first and last page only): the symbols, then every pay line as a 5 x 3 grid.
            guide.Page = new GameObject[] { Kit.Label("PageSymbols", guide.transform, "Symbols").gameObject, Kit.Label("PageLines", guide.transform, "Pay lines").gameObject };
            GuidePayLineController guideLines = guide.Page[1].AddComponent<GuidePayLineController>();
            guideLines.LineManager = lineManager;
            guideLines.PayLinePrefab = Kit.Prefab("GuideLine", go =>
            {
                GuidePayLineDisplay d = go.AddComponent<GuidePayLineDisplay>();
                d.TextLine = Kit.Label("TextLine", go.transform);
                d.Grid = Kit.Obj("Grid", go.transform);
                for (int cell = 1; cell <= 15; cell++)
                {
                    Kit.Add<Image>(cell.ToString(), d.Grid.transform);
                }
            });
            guide.ButtonNext = Kit.Button("ButtonNext", guide.transform, () => guide.NextPage(1)).gameObject;
            guide.ButtonPrevious = Kit.Button("ButtonPrevious", guide.transform, () => guide.NextPage(-1)).gameObject;
            Kit.Button("ButtonClose", guide.transform, () => game.DisplayPayTable(false));
        }

        private static TextMeshProUGUI Tmp(string name, Transform parent)
        {
            return Kit.Add<TextMeshProUGUI>(name, parent);
        }

        /// <summary>The bet and line buttons carry the tag the game hides in free spins.</summary>
        private static void ValueMod(Button b)
        {
            b.gameObject.tag = "ValueMod";
        }
    }
}
