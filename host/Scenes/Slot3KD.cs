// The 3KD slot scene ("Slot3KD", opened by name: no lobby id reaches it): five reels, the 30 pay lines, the bet controls, the info panel, win and free-spin effects, the pay table.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class Slot3KDScene
    {
        [Scene("Slot3KD")]
        public static void Build()
        {
            GameObject events = Kit.CameraAndEvents();

            // The pay lines come first: their Start must run before the game controller's.
            SlotMachinePayLineController payLines = SlotMachineScene.PayLineObjects();
            SlotMachineLineManager lines = payLines.GetComponent<SlotMachineLineManager>();

            Slot3KDController slot = Kit.Add<Slot3KDController>("Slot3KD");
            Transform t = slot.transform;
            slot.gameObject.AddComponent<AudioSource>();
            slot.EventSystem = events;
            slot.LineManager = lines;
            slot.PayLineController = payLines;
            // The info panel fades in and out behind the info text.
            Image panel = Kit.Add<Image>("InfoPanel", t);
            slot.InfoController = Kit.Add<InfoDisplayController>("Info", panel.transform);
            slot.InfoController.InfoText = Kit.Add<TextMeshProUGUI>("InfoText", slot.InfoController.transform);
            slot.InfoController.InfoText.rectTransform.sizeDelta = new Vector2(600, 90);
            slot.TextBalance = Kit.Add<TextMeshProUGUI>("TextBalance", t);
            slot.TextJackpot = Kit.Add<TextMeshProUGUI>("TextJackpot", t);
            slot.TextTotalLine = Kit.Add<TextMeshProUGUI>("TextTotalLine", t);
            slot.TextBet = Kit.Add<TextMeshProUGUI>("TextBet", t);
            slot.TextTotalBet = Kit.Add<TextMeshProUGUI>("TextTotalBet", t);
            slot.TextWin = Kit.Add<TextMeshProUGUI>("TextWin", t);
            slot.SourceSpin = Kit.Add<AudioSource>("SourceSpin", t);
            slot.MinBetPerLine = 1;
            slot.MaxBetPerLine = 5;
            slot.StopInterval = 0.2f;

            slot.ReelHolder = Kit.Obj("ReelHolder", t);
            slot.ReelPrefab = Kit.Prefab("Reel", reel => reel.AddComponent<Slot3KDReelController>().IconHolder = SlotMachineScene.IconHolder(reel.transform));

            slot.ButtonSpin = Kit.Button("ButtonSpin", t, slot.PlaceBet).gameObject;
            slot.ButtonFreeSpin = Kit.Button("ButtonFreeSpin", t, slot.PlaceBet).gameObject;
            slot.ButtonStopSpin = Kit.Button("ButtonStopSpin", t, slot.MiddlePressed).gameObject;
            slot.ButtonStopSpin.SetActive(false);
            slot.ButtonAutoSpin = Kit.Button("ButtonAutoSpin", t, slot.ToggleAutoSpin).gameObject;
            SlotMachineScene.Controls(t, n => slot.AddLine(n), n => slot.AddBet(n), slot.MaxBet, () => slot.DisplayPayTable(true), slot.ExitGame);

            Slot3KDEffectController effect = Kit.Add<Slot3KDEffectController>("Effect");
            slot.EffectController = effect.gameObject;
            effect.GOInfo = panel;
            effect.WinAnimation = Kit.Add<Animator>("WinAnimation", effect.transform).gameObject;
            effect.TextWin = Kit.Add<TextMeshProUGUI>("TextWinCredit", effect.WinAnimation.transform);
            effect.ParticleCoins = Kit.Add<ParticleSystem>("ParticleCoins", effect.WinAnimation.transform);
            effect.WinAnimation.SetActive(false);
            effect.FreeSpinAnimation = Kit.Add<Animator>("FreeSpinAnimation", effect.transform).gameObject;
            effect.FreeSpinAnimation.SetActive(false);
            // The balance counts up on the controller's own text, by the win the controller has just shown.
            effect.TextBalance = slot.TextBalance;
            effect.TextTotalWin = slot.TextWin;

            slot.PayTable = SlotMachineScene.PayTable(lines, () => slot.DisplayPayTable(false));
        }
    }
}
