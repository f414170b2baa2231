// The older slot of SlotMachineMainController (no lobby id opens it: the host's "load SlotMachineMain"): five v1 reels, 15 lines, the centre start/stop button, the 3KD effects and the pay table.
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class SlotMachineMainScene
    {
        [Scene("SlotMachineMain")]
        public static void Build()
        {
            Kit.CameraAndEvents();

            // The game controller comes first: its Awake must run before the line controller's.
            SlotMachineMainController slot = Kit.Add<SlotMachineMainController>("SlotMachineMain");
            Transform t = slot.transform;
            slot.gameObject.AddComponent<AudioSource>();
            slot.GameID = 5; // the id Slot3KD, its later version, sends on exit
            // Negative: the reels roll downwards, the way their icons wrap and land.
            slot.MaxReelSpinSpeed = -1000f;
            slot.TextTotalBet = Kit.Label("TextTotalBet", t);
            slot.TextTotalLine = Kit.Label("TextTotalLine", t);
            slot.TextBet = Kit.Label("TextBet", t);
            slot.TextBalance = Kit.Label("TextBalance", t);
            slot.TextWin = Kit.Label("TextWin", t);
            slot.TextInfo = Kit.Label("TextInfo", t);
            slot.TextJackpot = Kit.Label("TextJackpot", t);

            RectTransform holder = Kit.Add<RectTransform>("ReelHolder", t);
            holder.sizeDelta = new Vector2(500, 300);
            slot.ReelHolder = holder.gameObject;
            slot.ReelPrefab = Kit.Prefab("Reel", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<SlotMachineReelController>();
            });
            slot.ReelIconPrefab = Kit.Prefab("ReelIcon", go =>
            {
                go.AddComponent<RawImage>();
                go.AddComponent<SlotMachineReelIcon>();
            });

            // The centre button: its faces show start, stop or free spin.
            Button center = Kit.Button("ButtonCenter", t, slot.ButtonCenterPressed);
            slot.ButtonCenter = center.gameObject;
            slot.ButtonSpin = Kit.Label("ButtonSpin", center.transform, "SPIN").gameObject;
            slot.ButtonSpin.AddComponent<Animator>();
            slot.ButtonStopSpin = Kit.Label("ButtonStopSpin", center.transform, "STOP").gameObject;
            slot.ButtonFreeSpin = Kit.Label("ButtonFreeSpin", center.transform, "FREE SPIN").gameObject;
            slot.ButtonFreeSpin.AddComponent<Animator>();
            Button auto = Kit.Button("ButtonAutoSpin", t, () => slot.SetAutoSpin(true));
            auto.gameObject.AddComponent<Animator>();
            Kit.Add<RectTransform>("Background", auto.transform);
            slot.ButtonAutoSpin = auto.gameObject;
            SlotMachineScene.Controls(t, n => slot.AddLine(n), n => slot.AddBet(n), slot.MaxBet, () => slot.DisplayPayTable(true), slot.ExitGame);

            SlotMachine3KDParticleController effect = Kit.Add<SlotMachine3KDParticleController>("Effect");
            slot.EffectController = effect.gameObject;
            effect.WinParticle = new[] { Kit.Add<ParticleSystem>("WinParticle", effect.transform) };
            effect.FreeSpinAnimation = Kit.Label("FreeSpinAnimation", effect.transform, "FREE SPINS!").gameObject;
            effect.FreeSpinAnimation.AddComponent<Animator>();
            effect.ButtonAutoSpin = auto.gameObject;
            effect.ButtonNormalSpin = slot.ButtonSpin;
            effect.ButtonFreeSpin = slot.ButtonFreeSpin;

            // Each line's number and its drawn line (here its rows, 0 = bottom, from the pay lines the server pays).
            SlotMachineLineController lines = Kit.Add<SlotMachineLineController>("Lines");
            slot.LineController = lines;
            lines.LineNumber = Kit.Obj("LineNumber", lines.transform);
            lines.LineIndicator = Kit.Obj("LineIndicator", lines.transform);
            string[][] rows = SlotMachineScene.PayLines;
            for (int i = 1; i <= slot.MaxLine; i++)
            {
                Kit.Label(i.ToString(), lines.LineNumber.transform, i.ToString());
                Kit.Label(i.ToString(), lines.LineIndicator.transform, "rows " + string.Join(" ", rows[i - 1]));
            }

            SlotMachineGuideController guide = Kit.Add<SlotMachineGuideController>("PayTable");
            slot.PayTable = guide.gameObject;
            // Three pages, so that one has a page before and a page after it.
            guide.Page = new[] { Kit.Label("PageSymbols", guide.transform, "Symbols").gameObject, Kit.Label("PageFreeSpins", guide.transform, "Free spins").gameObject,
                Kit.Label("PageLines", guide.transform, "Lines").gameObject };
            guide.ButtonPrevious = Kit.Button("ButtonPrevious", guide.transform, () => guide.NextPage(-1)).gameObject;
            guide.ButtonNext = Kit.Button("ButtonNext", guide.transform, () => guide.NextPage(1)).gameObject;
            Kit.Button("ButtonClose", guide.transform, () => slot.DisplayPayTable(false));
        }
    }
}
