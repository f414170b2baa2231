// The Sicbo scene (lobby game 7): the bet board, the chip strip, the bowl with three dice, the shake and reveal effects, the history drawer, the pay-rate guide and the dice test panel.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// Builds the Sicbo scene in one pass. The controller, effect, board, history and guide are
    /// created here, and their references are wired into SicboController and SicboEffect.
    /// </summary>
    public static class SicboScene
    {
        /// <summary>
        /// The same array sets the number of chip sprites, the asset manager's ValueInterval, the
        /// controller's BetValue and the ChipHolder width, so all four stay aligned.
        /// </summary>
        public static readonly int[] Chips = { 1, 5, 10, 50, 100 };

        /// <summary>The pay rates of the totals 4..17 (winnings per 1 staked), as the guide shows them.</summary>
        public static readonly int[] TotalRates = { 60, 30, 17, 12, 8, 6, 6, 6, 6, 8, 12, 17, 30, 60 };

        [Scene("Sicbo")]
        public static void Build()
        {
            GameObject events = Kit.CameraAndEvents();

            SicboAssetManager assets = Kit.Add<SicboAssetManager>("Assets");
            // Six sprites per die colour.
            assets.NormalDie = Kit.Sprites("NormalDie", 6);
            assets.RedDie = Kit.Sprites("RedDie", 6);
            assets.Chips = Kit.Sprites("Chip", Chips.Length);
            assets.ValueInterval = Chips;
            assets.ChipBoardPrefab = Kit.Prefab("ChipBoard", go => go.AddComponent<Image>());

            SicboAudioController audio = Kit.Add<SicboAudioController>("Audio");
            audio.SourceEffect = audio.gameObject.AddComponent<AudioSource>();
            audio.SmallBig = Kit.Clips("SmallBig", 2);
            audio.DiceNumber = Kit.Clips("DiceNumber", 6);
            audio.DiceCollisionClip = Kit.Clips("DiceCollision", 3);

            SicboController sc = Kit.Add<SicboController>("Sicbo");
            sc.EventSystem = events;
            sc.GravityForce = -20;
            sc.BetValue = Chips;
            sc.OverallTotalBet = 2000;
            // These two buttons step through BetValue by -1 and +1.
            Kit.Button("ChipDown", sc.transform, () => sc.ChangeBetValue(-1));
            Kit.Button("ChipUp", sc.transform, () => sc.ChangeBetValue(1));
            Kit.Button("ClearBet", sc.transform, sc.ClearBet);
            Kit.Button("Roll", sc.transform, sc.ConfirmBet);
            Kit.Button("Exit", sc.transform, sc.Exit);

            SicboEffect effect = Kit.Add<SicboEffect>("Effect");
            sc.EffectController = effect.gameObject;
            effect.TextBalance = Kit.Add<TextMeshProUGUI>("TextBalance", effect.transform);
            effect.TextTotalBet = Kit.Add<TextMeshProUGUI>("TextTotalBet", effect.transform);
            effect.TextWinAmount = Kit.Add<TextMeshProUGUI>("TextWinAmount", effect.transform);
            effect.TextBigWin = Kit.Add<TextMeshProUGUI>("TextBigWin", effect.transform);
            effect.TextBigWin.gameObject.SetActive(false);
            effect.ChipHolder = Kit.Add<RectTransform>("ChipHolder", effect.transform);
            // One 100-wide slot per chip: five chips give 500 x 100.
            effect.ChipHolder.sizeDelta = new Vector2(100 * Chips.Length, 100);
            // Range(1, 3) yields 1, 2 and 3, which creates ResultDie1..ResultDie3.
            effect.ResultDice = Enumerable.Range(1, 3).Select(i => Kit.Add<Image>("ResultDie" + i, effect.transform)).ToArray();
            effect.CameraParticle = Kit.Obj("CameraParticle");
            effect.CameraInit = new Vector3(0, 8, -8);
            effect.CameraReveal = new Vector3(0, 5, -1);
            effect.Shaker = Bowl();
            // The cap is a child of the shaker, so deactivating the shaker on the next line hides
            // the cap as well.
            effect.HolderCap = Kit.Add<MeshRenderer>("Cap", effect.Shaker.transform);
            effect.Shaker.SetActive(false);
            // GetComponent still finds the controller even though the shaker was just deactivated.
            sc.ShakeController = effect.Shaker.GetComponent<SicboShakeController>();

            // The controller is passed in so that each board area's click can call sc.PlaceBet
            // with that area.
            sc.Board = Board(sc);

            SicboHistoryController history = Kit.Add<RectTransform>("History").gameObject.AddComponent<SicboHistoryController>();
            // Each history panel is 40 high and at most 10 are kept, so the drawer's rows span up
            // to 400.
            history.PrefabHeight = 40;
            history.MaxHistory = 10;
            history.TweenSpeed = 400;
            history.PrefabHistory = Kit.Prefab("HistoryPanel", go =>
            {
                SicboHistoryPanel panel = go.AddComponent<SicboHistoryPanel>();
                panel.Dice = Enumerable.Range(1, 3).Select(i => Kit.Add<Image>("Die" + i, go.transform)).ToArray();
                panel.TextTotal = Kit.Add<TextMeshProUGUI>("TextTotal", go.transform);
            });
            sc.HistoryController = history;
            Kit.Button("HistoryButton", sc.transform, history.ShowHistory);

            SicboGuideController guide = Kit.Add<SicboGuideController>("Guide");
            guide.PayRate = Kit.Obj("PayRate", guide.transform);
            // The total rates are generated from TotalRates, producing "Total 4 60:1, 5 30:1, ...,
            // 17 60:1". The other rates are written by hand and must be kept in step with the Area
            // calls in Board.
            Kit.Label("PayRateText", guide.PayRate.transform, "Small/Big 1:1, Double 10:1, Triple 180:1, Any triple 30:1, Two dice 5:1, Single number 1:1 per die; Total "
                + string.Join(", ", TotalRates.Select((r, i) => (i + 4) + " " + r + ":1")));
            Kit.Button("ClosePayRate", guide.PayRate.transform, () => guide.ShowPayRate(false));
            // The pay-rate panel starts hidden. PayRateButton opens it and ClosePayRate hides it
            // again.
            guide.PayRate.SetActive(false);
            Kit.Button("PayRateButton", guide.transform, () => guide.ShowPayRate(true));

            DiceTest test = Kit.Add<DiceTest>("DiceTest");
            test.Dice = Kit.Obj("TestDice", test.transform);
            for (int n = 1; n <= 6; n++)
            {
                // The for-loop's n is a single variable shared by every lambda, and it ends at 7.
                // Copying it into face gives "TestDie3" its own 3.
                int face = n;
                Kit.Button("TestDie" + n, test.Dice.transform, () => test.AssignNumber(face));
            }
            test.Dice.SetActive(false);
            Kit.Button("OpenTest", test.transform, test.OpenTest);
        }

        /// <summary>
        /// The bowl at the world origin: three dice resting on its floor (apart, so none is stacked), the stack
        /// trigger above them, and the pose that shows each face on top (1 up, 6 down, 2 front, 5 back, 3 right, 4 left).
        /// </summary>
        private static GameObject Bowl()
        {
            SicboShakeController shaker = Kit.Add<SicboShakeController>("Shaker");
            shaker.ShakeForce = 300;
            // A 4 x 0.2 x 4 floor under the shaker that the dice rest on.
            Kit.Add<BoxCollider>("Floor", shaker.transform).size = new Vector3(4, 0.2f, 4);
            shaker.Dice = Enumerable.Range(0, 3).Select(i =>
            {
                Rigidbody die = Kit.Add<Rigidbody>("Dice" + (i + 1), shaker.transform);
                die.gameObject.tag = "Dice";
                // x = 1.2*(i-1) places the dice at -1.2, 0 and 1.2, centred on the shaker, at
                // height 0.5.
                die.transform.localPosition = new Vector3(1.2f * (i - 1), 0.5f, 0);
                die.gameObject.AddComponent<BoxCollider>();
                die.gameObject.AddComponent<DiceCollision>();
                return die;
            }).ToArray();
            // Entry i is the rotation for face i+1, stored as Face1..Face6 in diceNumber.
            Vector3[] poses = { new Vector3(0, -1, 0), new Vector3(90, -1, 0), new Vector3(0, -1, 90), new Vector3(0, -1, -90), new Vector3(-90, -1, 0), new Vector3(180, -1, 0) };
            shaker.diceNumber = poses.Select((p, i) =>
            {
                DiceRotation face = Kit.Add<DiceRotation>("Face" + (i + 1), shaker.transform);
                face.Rotation = p;
                return face;
            }).ToArray();
            BoxCollider stack = Kit.Add<BoxCollider>("StackChecker", shaker.transform);
            stack.isTrigger = true;
            // Placed at 1.6, above the three dice resting at 0.5.
            stack.transform.localPosition = new Vector3(0, 1.6f, 0);
            shaker.Checker = stack.gameObject.AddComponent<DiceStackChecker>();
            // The game object is returned rather than the controller. The caller adds the cap and
            // then fetches SicboShakeController back from it.
            return shaker.gameObject;
        }

        /// <summary>Every area of the board: a tagged button with its bet type, value digits, pay rate, animator and chip holder.</summary>
        private static SicboBetBoard Board(SicboController sc)
        {
            SicboBetBoard board = Kit.Add<SicboBetBoard>("Board");
            // Each area is a button tagged "BetButton" with an Animator, a "Holder" child, its bet
            // type, its pay rate and the values it covers. Small, Big and AnyTriple pass no
            // values.
            SicboBetButton Area(string name, SicboBetButton.BetType type, int rate, params int[] value)
            {
                Button b = Kit.Button(name, board.transform, null);
                b.gameObject.tag = "BetButton";
                b.gameObject.AddComponent<Animator>();
                Kit.Obj("Holder", b.transform);
                SicboBetButton area = b.gameObject.AddComponent<SicboBetButton>();
                area.CurrentBetType = type;
                area.PayRate = rate;
                area.Value = value;
                // area is local to this call, so each button's click places a bet on its own area.
                b.onClick.AddListener(() => sc.PlaceBet(area));
                return area;
            }
            int[] faces = Enumerable.Range(1, 6).ToArray();
            board.SmallBig = new[] { Area("Small", SicboBetButton.BetType.Small, 1), Area("Big", SicboBetButton.BetType.Big, 1) };
            board.Double = faces.Select(n => Area("Double" + n, SicboBetButton.BetType.Double, 10, n)).ToArray();
            board.Triple = faces.Select(n => Area("Triple" + n, SicboBetButton.BetType.Triple, 180, n)).ToArray();
            board.AnyTriple = new[] { Area("AnyTriple", SicboBetButton.BetType.AnyTriple, 30) };
            // Index 0 becomes Total4 with value 4 and rate 60, and index 13 becomes Total17 with
            // rate 60.
            board.Total = TotalRates.Select((r, i) => Area("Total" + (i + 4), SicboBetButton.BetType.Total, r, i + 4)).ToArray();
            // Only pairs with b > a are made: 15 areas from AnyTwo12 to AnyTwo56, each covering
            // the two values {a, b}.
            board.AnyTwo = faces.SelectMany(a => faces.Where(b => b > a).Select(b => Area("AnyTwo" + a + b, SicboBetButton.BetType.AnyTwo, 5, a, b))).ToArray();
            board.AnyOne = faces.Select(n =>
            {
                SicboBetButton area = Area("AnyOne" + n, SicboBetButton.BetType.AnyOne, 1, n);
                // Each single-number area also gets a die image whose BoardDieController holds
                // that number.
                Kit.Add<Image>("Die", area.transform).gameObject.AddComponent<BoardDieController>().Value = n;
                return area;
            }).ToArray();
            return board;
        }
    }
}
