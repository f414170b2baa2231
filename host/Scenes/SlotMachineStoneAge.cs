// The Stone Age slot scene (lobby game 6): 5 reels x 3 rows, 30 pay lines, bet and line buttons, free spins, auto spin, pay table.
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
            SlotMachinePayLineController payLines = SlotMachineScene.PayLineObjects();
            SlotMachineLineManager lineManager = payLines.GetComponent<SlotMachineLineManager>();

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
            game.TextBalance = Kit.Add<TextMeshProUGUI>("TextBalance", ui);
            game.TextBalance2 = Kit.Add<TextMeshProUGUI>("TextBalance2", ui);
            game.TextJackpot = Kit.Add<TextMeshProUGUI>("TextJackpot", ui);
            game.TextTotalLine = Kit.Add<TextMeshProUGUI>("TextTotalLine", ui);
            game.TextBet = Kit.Add<TextMeshProUGUI>("TextBet", ui);
            game.TextTotalBet = Kit.Add<TextMeshProUGUI>("TextTotalBet", ui);
            game.TextWin = Kit.Add<TextMeshProUGUI>("TextWin", ui);
            game.InfoController = Kit.Add<InfoDisplayController>("Info", ui);
            game.InfoController.InfoText = Kit.Add<TextMeshProUGUI>("InfoText", game.InfoController.transform);
            game.InfoController.InfoText.rectTransform.sizeDelta = new Vector2(600, 50);

            game.ReelHolder = Kit.Obj("Reels", ui);
            game.ReelPrefab = Kit.Prefab("Reel", reel => reel.AddComponent<SlotMachineStoneReelController>().IconHolder = SlotMachineScene.IconHolder(reel.transform));

            // The effect object stays active: the game sends it WinCredit without activating it first.
            SlotMachineStoneEffect effect = Kit.Add<SlotMachineStoneEffect>("Effect", ui);
            effect.gameObject.AddComponent<Animator>();
            effect.AnimationWinText = Kit.Add<TextMeshProUGUI>("AnimationWinText", effect.transform);
            effect.TextWinAmount = Kit.Add<TextMeshProUGUI>("TextWinAmount", effect.transform);
            effect.TextBalance = game.TextBalance;
            game.EffectController = effect.gameObject;

            game.ButtonSpin = Kit.Button("ButtonSpin", ui, game.PlaceBet).gameObject;
            game.ButtonFreeSpin = Kit.Button("ButtonFreeSpin", ui, game.PlaceBet).gameObject;
            Kit.Button("Middle", ui, game.MiddlePressed);
            SlotMachineScene.Controls(ui, n => game.AddLine(n), n => game.AddBet(n), game.MaxBet, () => game.DisplayPayTable(true), game.ExitGame);
            // A click on the auto-spin button hands the game its toggle, which the game sets to the flag (ToggleAutoSpin on the
            // toggle's own onValueChanged would call itself without end once the pay table has cleared the flag under a ticked toggle).
            Button autoButton = Kit.Button("AutoSpin", ui, null);
            Toggle autoOn = Kit.Toggle("AutoSpinOn", autoButton.transform, null);
            autoOn.interactable = false;
            autoButton.onClick.AddListener(() => game.ToggleAutoSpin(autoOn));

            game.PayTable = SlotMachineScene.PayTable(lineManager, () => game.DisplayPayTable(false));
        }
    }
}
