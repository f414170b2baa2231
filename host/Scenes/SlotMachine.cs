// The 777 slot scene (lobby game 4, "SlotMachine"): five reels, the 30 pay lines of paylines.txt, the bet controls, the effects and the pay table.
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class SlotMachineScene
    {
        /// <summary>The pay lines the server stand-in pays: one line per pay line, a row (0 = bottom .. 2 = top) per reel; read once.</summary>
        public static readonly string[][] PayLines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "paylines.txt"))
            .Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(p => p.Length == 5).ToArray();

        [Scene("SlotMachine")]
        public static void Build()
        {
            GameObject events = Kit.CameraAndEvents();

            // The pay lines come first: their Start must run before the game controller's.
            SlotMachinePayLineController payLines = PayLineObjects();
            SlotMachineLineManager lines = payLines.GetComponent<SlotMachineLineManager>();

            SlotMachineController slot = Kit.Add<SlotMachineController>("SlotMachine");
            Transform t = slot.transform;
            slot.gameObject.AddComponent<AudioSource>();
            slot.EventSystem = events;
            slot.LineManager = lines;
            slot.PayLineController = payLines;
            slot.InfoController = Kit.Add<InfoDisplayController>("Info", t);
            slot.InfoController.InfoText = Kit.Add<TextMeshProUGUI>("TextInfo", slot.InfoController.transform);
            slot.InfoController.InfoText.rectTransform.sizeDelta = new Vector2(600, 90);
            slot.TextBalance = Kit.Add<TextMeshProUGUI>("TextBalance", t);
            slot.TextBalance2 = Kit.Add<TextMeshProUGUI>("TextBalance2", t);
            slot.TextJackpot = Kit.Add<TextMeshProUGUI>("TextJackpot", t);
            slot.TextTotalLine = Kit.Add<TextMeshProUGUI>("TextTotalLine", t);
            slot.TextBet = Kit.Add<TextMeshProUGUI>("TextBet", t);
            slot.TextTotalBet = Kit.Add<TextMeshProUGUI>("TextTotalBet", t);
            slot.TextWin = Kit.Add<TextMeshProUGUI>("TextWin", t);
            slot.SourceSpin = Kit.Add<AudioSource>("SourceSpin", t);
            slot.MinBetPerLine = 0.5f;
            slot.MaxBetPerLine = 50f;
            slot.StopInterval = 0.2f;

            slot.ReelHolder = Kit.Obj("ReelHolder", t);
            slot.ReelPrefab = Kit.Prefab("Reel", Reel);

            slot.ButtonSpin = Kit.Button("ButtonSpin", t, slot.PlaceBet).gameObject;
            slot.ButtonFreeSpin = Kit.Button("ButtonFreeSpin", t, slot.PlaceBet).gameObject;
            slot.ButtonStopSpin = Kit.Button("ButtonStopSpin", t, slot.MiddlePressed).gameObject;
            slot.ButtonStopSpin.SetActive(false);
            slot.ButtonAutoSpin = Kit.Button("ButtonAutoSpin", t, slot.ToggleAutoSpin).gameObject;
            Controls(t, n => slot.AddLine(n), n => slot.AddBet(n * 0.5f), slot.MaxBet, () => slot.DisplayPayTable(true), slot.ExitGame);

            SlotMachineEffect effect = Kit.Add<SlotMachineEffect>("Effect");
            slot.EffectController = effect.gameObject;
            effect.GroupWin = Kit.Obj("GroupWin", effect.transform);
            effect.AnimationWinText = Kit.Add<TextMeshProUGUI>("AnimationWinText", effect.GroupWin.transform);
            effect.GroupWin.SetActive(false);
            effect.GroupFreeSpin = Kit.Add<Animator>("GroupFreeSpin", effect.transform).gameObject;
            effect.GroupFreeSpin.SetActive(false);
            effect.GroupAutoSpin = Kit.Add<Animator>("GroupAutoSpin", effect.transform).gameObject;
            effect.GroupAutoSpin.GetComponent<Animator>().enabled = false;

            slot.PayTable = PayTable(lines, () => slot.DisplayPayTable(false));
        }

        private static void Reel(GameObject reel)
        {
            reel.AddComponent<SlotMachineReelControllerv2>().IconHolder = IconHolder(reel.transform);
        }

        /// <summary>A reel's icons: five a hundred apart, rows -2..2, each showing one row of the symbol atlas.</summary>
        public static GameObject IconHolder(Transform reel)
        {
            GameObject holder = Kit.Obj("IconHolder", reel);
            for (int i = 0; i < 5; i++)
            {
                RawImage image = Kit.Add<RawImage>("Icon" + i, holder.transform);
                image.rectTransform.anchoredPosition = new Vector2(0, (i - 2) * 100);
                SlotMachineReelIconController icon = image.gameObject.AddComponent<SlotMachineReelIconController>();
                icon.MainSprite = image;
                icon.TotalFrame = 10;
                icon.FPS = 20;
            }
            return holder;
        }

        /// <summary>
        /// The pay lines object: the line manager with the 30 lines of paylines.txt (a number label each: 1-15 on the left,
        /// 16-30 on the right) and the pay line controller. Build it before the game controller, whose Start needs its Start done.
        /// </summary>
        public static SlotMachinePayLineController PayLineObjects()
        {
            SlotMachineLineManager lines = Kit.Add<SlotMachineLineManager>("PayLines");
            SlotMachinePayLineController payLines = lines.gameObject.AddComponent<SlotMachinePayLineController>();
            payLines.PayLine = Kit.Prefab("PayLine", go => go.AddComponent<LineRenderer>());
            payLines.Holder = Kit.Prefab("Holder", go => { });
            payLines.Size = new Vector2(100, 100);
            payLines.SideOffSetX = 40;
            string[][] rows = PayLines;
            for (int i = 0; i < rows.Length; i++)
            {
                TextMeshProUGUI number = Kit.Add<TextMeshProUGUI>((i + 1).ToString(), lines.transform);
                number.gameObject.AddComponent<LineNumbering>().Number = number;
                number.transform.localPosition = new Vector3(i < 15 ? -300 : 300, (7 - i % 15) * 13, 0);
                lines.SlotLine.Add(new SlotMachineLineManager.SlotMachineLine
                {
                    GameObjectNumber = number.gameObject,
                    ColourLine = new Color((i % 5) / 5f, (i / 5 % 3) / 3f, i / 15 * 0.5f),
                    PositionLine = string.Join(",", rows[i])
                });
            }
            return payLines;
        }

        /// <summary>
        /// The buttons every slot has: lines and bet per line up and down and max bet (tagged "ValueMod": the controls a free
        /// game hides), the pay table and exit.
        /// </summary>
        public static void Controls(Transform t, Action<int> addLine, Action<int> addBet, UnityEngine.Events.UnityAction maxBet,
            UnityEngine.Events.UnityAction payTable, UnityEngine.Events.UnityAction exit)
        {
            Kit.Button("LineUp", t, () => addLine(1)).tag = "ValueMod";
            Kit.Button("LineDown", t, () => addLine(-1)).tag = "ValueMod";
            Kit.Button("BetUp", t, () => addBet(1)).tag = "ValueMod";
            Kit.Button("BetDown", t, () => addBet(-1)).tag = "ValueMod";
            Kit.Button("ButtonMaxBet", t, maxBet).tag = "ValueMod";
            Kit.Button("ButtonPayTable", t, payTable);
            Kit.Button("ButtonExit", t, exit);
        }

        /// <summary>The pay table, hidden: the symbols' page, then the page that draws every pay line; Close calls close.</summary>
        public static GameObject PayTable(SlotMachineLineManager lines, UnityEngine.Events.UnityAction close)
        {
            SlotMachineGuideController guide = Kit.Add<SlotMachineGuideController>("PayTable");
            GuidePayLineController guideLines = Kit.Add<GuidePayLineController>("PageLines", guide.transform);
            guideLines.LineManager = lines;
            guideLines.PayLinePrefab = Kit.Prefab("GuideLine", GuideLine);
            guide.Page = new[] { Kit.Label("PageSymbols", guide.transform, "Symbols").gameObject, guideLines.gameObject };
            foreach (GameObject page in guide.Page)
            {
                page.SetActive(false);
            }
            guide.ButtonPrevious = Kit.Button("ButtonPrevious", guide.transform, () => guide.NextPage(-1)).gameObject;
            guide.ButtonNext = Kit.Button("ButtonNext", guide.transform, () => guide.NextPage(1)).gameObject;
            Kit.Button("ButtonClose", guide.transform, close);
            return guide.gameObject;
        }

        /// <summary>One line of the pay table: its label and a 5 x 3 grid, cell j*3+row+1.</summary>
        private static void GuideLine(GameObject line)
        {
            GuidePayLineDisplay d = line.AddComponent<GuidePayLineDisplay>();
            d.TextLine = Kit.Label("TextLine", line.transform);
            d.Grid = Kit.Obj("Grid", line.transform);
            for (int i = 1; i <= 15; i++)
            {
                Kit.Add<Image>(i.ToString(), d.Grid.transform);
            }
        }
    }
}
