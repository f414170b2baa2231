// The Monkey race scene (lobby game 1, "MonkeyThunderbolt"): credits, chips and the 15 pair buttons, the race of six monkeys on their bamboo poles, the result and free-monkey/jackpot panels, the history drawer and the guide.
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// Builds the whole race scene in one pass, with MonkeyMain at the centre: it gets every label,
    /// screen, button and prefab that the later blocks create, so a new object must be assigned to
    /// it to be reached.
    /// </summary>
    public static class MonkeyThunderboltScene
    {
        /// <summary>
        /// Drives the pair loops, the number sprites and the animator controllers. Six monkeys give
        /// 6*5/2 = 15 unordered pairs, which is why BetButtons below holds 15.
        /// </summary>
        private const int Monkeys = 6;
        /// <summary>
        /// Each value becomes a chip button. The first one, 1, is the stake MonkeyMain starts with.
        /// </summary>
        private static readonly int[] Chips = { 1, 10, 100, 500 };
        /// <summary>
        /// Each state name is registered on the monkey prefab's animator with a length of 1.
        /// </summary>
        private static readonly string[] MonkeyStates = { "monkey_idle", "monkey_ready", "monkey_climb", "monkey_fall" };

        [Scene("MonkeyThunderbolt")]
        public static void Build()
        {
            // The event object returned here is handed to MonkeyMain as its EventSystem.
            GameObject events = Kit.CameraAndEvents(0);
            MonkeyMain main = Kit.Add<MonkeyMain>("MonkeyMain");
            main.gameObject.AddComponent<AudioSource>();
            main.EventSystem = events;
            // Set from the same constant as the prefab's six number sprites and six animator
            // controllers, so the count stays consistent across them.
            main.TotalMonkey = Monkeys;
            main.Distance = 30;
            main.AverageTime = 12;
            main.BetAmount = Chips[0];
            // The login form MonkeyMain declares but never uses stays hidden.
            main.LoginScreen = Kit.Obj("LoginScreen", main.transform);
            main.UsernameInputField = Kit.Add<InputField>("Username", main.LoginScreen.transform);
            main.PasswordInputField = Kit.Add<InputField>("Password", main.LoginScreen.transform);
            main.Remember = Kit.Toggle("Remember", main.LoginScreen.transform, null);
            main.LoginScreen.SetActive(false);

            // Wukong flies in on the camera while a free monkey or jackpot is drawn.
            Animator wukong = Kit.Add<Animator>("Wukong", Camera.main.transform);
            // The state length is set before the object is deactivated, so it is already in place
            // when Wukong is shown later.
            wukong.stateLengths["Wukong"] = 2;
            wukong.gameObject.SetActive(false);
            main.Wukong = wukong.gameObject;

            // Parent of the labels, the bet screen, the result screen and the guide. The history
            // drawer is deliberately kept off it and built under its own root below.
            Transform canvas = Kit.Obj("Canvas").transform;
            main.CreditText = Kit.Label("CreditText", canvas);
            main.Credit2Text = Kit.Label("Credit2Text", canvas);
            main.WinText = Kit.Label("WinText", canvas);
            Kit.Button("GuideButton", canvas, main.DisplayGuide);
            Kit.Button("ExitButton", canvas, main.ExitGame);

            Image race = Kit.Add<Image>("RaceBackground", canvas);
            race.gameObject.AddComponent<AudioSource>();
            main.MonkeyRaceBackground = race.gameObject;

            GameObject bet = Kit.Obj("BetScreen", canvas);
            bet.AddComponent<AudioSource>();
            main.BetScreen = bet;
            // The foreach variable is new on each pass, so each chip's lambda keeps its own value:
            // "Chip 10" calls ChangeBetAmount(10).
            foreach (int chip in Chips)
            {
                Kit.Button("Chip " + chip, bet.transform, () => main.ChangeBetAmount(chip));
            }
            // The size must equal Monkeys*(Monkeys-1)/2, the number of buttons the nested loops
            // fill through n.
            main.BetButtons = new GameObject[15];
            int n = 0;
            for (int a = 1; a <= Monkeys; a++)
            {
                // b starts at a+1, so each pair appears once and no monkey is paired with itself.
                // The order runs 1-2..1-6, 2-3..2-6, and ends at 5-6 as index 14.
                for (int b = a + 1; b <= Monkeys; b++)
                {
                    string pair = a + "-" + b;
                    // The button is created with no action because AddBet belongs to the
                    // MonkeyBetButton added on the same line. The listener can only be attached
                    // once that component exists.
                    MonkeyBetButton button = Kit.Button("Bet " + pair, bet.transform, null).gameObject.AddComponent<MonkeyBetButton>();
                    button.GetComponent<Button>().onClick.AddListener(button.AddBet);
                    // The payout and stake labels are children of their own button, named by pair,
                    // for example "Payout 3-5".
                    button.PayoutText = Kit.Label("Payout " + pair, button.transform);
                    button.BetText = Kit.Label("Stake " + pair, button.transform);
                    button.ButtonImage = button.GetComponent<Image>();
                    button.Sprites = Kit.Sprites("Pair", 2);
                    main.BetButtons[n++] = button.gameObject;
                }
            }
            // Only StartRaceButton, ClearBetButton and SkipButton get a MonkeyMain action here.
            // UndoButton gets no click action, only a MonkeyUndoController.
            main.StartRaceButton = Kit.Button("StartRaceButton", bet.transform, main.PlaceBet).gameObject;
            main.UndoButton = Kit.Button("UndoButton", bet.transform, null).gameObject;
            main.UndoButton.AddComponent<MonkeyUndoController>();
            main.ClearBetButton = Kit.Button("ClearBetButton", bet.transform, main.ClearAllBet).gameObject;
            main.SkipButton = Kit.Button("SkipButton", bet.transform, main.SkipToBetScreen).gameObject;
            main.BetLabel = Kit.Label("BetLabel", bet.transform, "Pick a pair").gameObject;

            MonkeyResultController result = Kit.Add<MonkeyResultController>("ResultScreen", canvas);
            result.Result = Kit.Label("Result", result.transform);
            result.Payrate = Kit.Label("Payrate", result.transform);
            // Each text sits as a child of its sprite's object: the free-monkey count under
            // FreeMonkeySprite and the jackpot under JackpotSprite.
            result.FreeMonkeySprite = Kit.Add<Image>("FreeMonkeySprite", result.transform);
            result.FreeMonkeyText = Kit.Label("FreeMonkey", result.FreeMonkeySprite.transform);
            result.JackpotSprite = Kit.Add<Image>("JackpotSprite", result.transform);
            result.Jackpot = Kit.Label("Jackpot", result.JackpotSprite.transform);
            main.ResultScreen = result.gameObject;

            MonkeyGameGuideController guide = Kit.Add<MonkeyGameGuideController>("GameGuide", canvas);
            // Three pages, each a label named GuidePage1..GuidePage3. ButtonNext and
            // ButtonPrevious step through them by +1 and -1.
            guide.Page = new GameObject[3];
            for (int i = 0; i < guide.Page.Length; i++)
            {
                guide.Page[i] = Kit.Label("GuidePage" + (i + 1), guide.transform, "Guide page " + (i + 1)).gameObject;
            }
            guide.ButtonNext = Kit.Button("ButtonNext", guide.transform, () => guide.NextPage(1)).gameObject;
            guide.ButtonPrevious = Kit.Button("ButtonPrevious", guide.transform, () => guide.NextPage(-1)).gameObject;
            Kit.Button("CloseGuide", guide.transform, main.CloseGameGuide);
            main.GameGuide = guide.gameObject;

            // The history drawer is its own root: MonkeyMain hides HistoryScreen.transform.root during a race.
            Transform top = Kit.Obj("HistoryCanvas").transform;
            MonkeyHistoryPanelController history = Kit.Add<MonkeyHistoryPanelController>("HistoryPanel", top);
            history.gameObject.AddComponent<RectTransform>();
            history.Holder = Kit.Obj("Rows", history.transform).transform;
            // The drawer keeps at most 10 rows, each built from RowPrefab with a Pair label and a
            // Free label.
            history.MaxHistory = 10;
            history.HiddenPosY = -400;
            history.RowPrefab = Kit.Prefab("HistoryRow", go =>
            {
                MonkeyHistoryPanel row = go.AddComponent<MonkeyHistoryPanel>();
                row.PairText = Kit.Label("Pair", go.transform);
                row.FreeText = Kit.Label("Free", go.transform);
            });
            Kit.Button("HistoryButton", top, history.ShowHistory);
            main.HistoryScreen = history;

            // One prefab serves all six monkeys. Its sprite controller holds six number sprites
            // and six animator controllers, where index i belongs to monkey i+1.
            main.MonkeyPrefab = Kit.Prefab("Monkey", go =>
            {
                go.AddComponent<MonkeySpeedController>();
                MonkeySpriteController sprite = go.AddComponent<MonkeySpriteController>();
                sprite.IsMonkey = true;
                sprite.Numbers = Kit.Sprites("Number", Monkeys);
                sprite.MonkeyAnimator = new RuntimeAnimatorController[Monkeys];
                for (int i = 0; i < Monkeys; i++)
                {
                    // Index 0 gets "Monkey1" and index 5 gets "Monkey6".
                    sprite.MonkeyAnimator[i] = new RuntimeAnimatorController { name = "Monkey" + (i + 1) };
                }
                Animator animator = go.AddComponent<Animator>();
                foreach (string state in MonkeyStates)
                {
                    animator.stateLengths[state] = 1;
                }
                Kit.Add<SpriteRenderer>("Number", go.transform);
                // The monkey carries a 2D collider and a 2D body, while each pole's Brick is a 2D
                // trigger.
                go.AddComponent<BoxCollider2D>();
                go.AddComponent<Rigidbody2D>();
            });
            // Each pole holds its own bamboo segment prefab, a Brick trigger child and a Cloud
            // child.
            main.StickPrefab = Kit.Prefab("Stick", go =>
            {
                MonkeyBambooGenerator pole = go.AddComponent<MonkeyBambooGenerator>();
                pole.SegmentPrefab = Kit.Prefab("Bamboo", s => s.AddComponent<SpriteRenderer>());
                pole.Brick = Kit.Add<BoxCollider2D>("Brick", go.transform).gameObject;
                pole.Brick.GetComponent<BoxCollider2D>().isTrigger = true;
                pole.Cloud = Kit.Obj("Cloud", go.transform);
            });
        }
    }
}
