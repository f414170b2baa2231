// The Dragon Tiger scene (lobby game 2): chips, the three bet areas, the two cards, the history panel, the guide and the table's buttons.
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class DragonTigerScene
    {
        [Scene("DragonTiger")]
        public static void Build()
        {
            // The EventSystem object is created before main so it can be handed to
            // main.EventSystem.
            GameObject events = Kit.CameraAndEvents();
            DragonTigerMain main = Kit.Add<DragonTigerMain>("DragonTiger");
            Transform t = main.transform;
            main.EventSystem = events;
            main.MaxBet = 1000;
            // Six chip values drive six sprites, six toggles and six reference points, all by the
            // same index.
            main.ChipValue = new float[] { 1, 5, 10, 50, 100, 500 };
            main.Audio = main.gameObject.AddComponent<AudioSource>();
            main.TextCredit = Kit.Label("TextCredit", t);
            main.TextCredit2 = Kit.Label("TextCredit2", t);
            main.TextTotalBet = Kit.Label("TextTotalBet", t);
            main.TextTotalWin = Kit.Label("TextTotalWin", t);
            main.TextWinner = Kit.Label("TextWinner", t);
            // TextWin starts out holding "WIN", so it shows on the screen while its object is
            // active.
            main.TextWin = Kit.Label("TextWin", t, "WIN");

            main.CancelButton = Kit.Button("Cancel", t, main.CancelBet).gameObject;
            main.RebetButton = Kit.Button("Rebet", t, main.Rebet).gameObject;
            main.DealButton = Kit.Button("Deal", t, main.Deal).gameObject;
            // NextMatch and Exit are wired to main but not stored on it. Naming this "NextMatch"
            // leaves "Next" to the guide's button in this scene.
            Kit.Button("NextMatch", t, main.NextMatch);
            Kit.Button("Exit", t, main.ExitGame);

            // The chip prefab: a sprite per chip value and a trigger that finds the bet area under it.
            Sprite[] chipSprites = Kit.Sprites("Chip", main.ChipValue.Length);
            GameObject chip = Kit.Prefab("Chip", go =>
            {
                go.AddComponent<SpriteRenderer>();
                // As in the chip prefab of the Baccarat scene, the trigger and kinematic body let
                // the chip's overlaps be reported without the chip falling.
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                go.AddComponent<Rigidbody2D>().isKinematic = true;
                go.AddComponent<DragonTigerChip>().ChipSprite = chipSprites;
            });

            // The chip toggles along the bottom, one group; each is also the spot its placed chips fly from.
            GameObject chips = Kit.Obj("Chips", t);
            // Here the toggle group sits on a separate Chips object that parents the toggles.
            ToggleGroup group = chips.AddComponent<ToggleGroup>();
            main.ChipReferencePoint = new Transform[main.ChipValue.Length];
            for (int i = 0; i < main.ChipValue.Length; i++)
            {
                int index = i;
                Toggle toggle = Kit.Toggle("Chip" + i, chips.transform, null);
                // The toggles sit at x = -5 + 2i, so the six chips run from -5 to 5 at y -4.
                toggle.transform.position = new Vector3(-5 + 2 * i, -4, 0);
                toggle.isOn = i == 0;
                toggle.group = group;
                // The listener runs on every change of the toggle, off as well as on, passing that
                // toggle's index either way.
                toggle.onValueChanged.AddListener(on => main.ChangeChipValue(index));
                DragonTigerDragChip drag = toggle.gameObject.AddComponent<DragonTigerDragChip>();
                drag.ChipPrefab = chip;
                drag.ChipIndex = i;
                main.ChipReferencePoint[i] = toggle.transform;
            }

            // The table is a canvas at 1/100 scale: the areas' sizes and chip spreads are in its units.
            Transform table = Kit.Obj("Table", t).transform;
            // At 1/100 scale, an area at local x -400 sits at world x -4, and its 300 × 200
            // collider covers 3 × 2 world units. MaxWidth and MaxHeight are in table units too.
            table.localScale = new Vector3(0.01f, 0.01f, 1);
            main.BetDragonArea = Area("Dragon", 0, 1, -400, table, chip, main);
            main.BetTieArea = Area("Tie", 1, 8, 0, table, chip, main);
            main.BetTigerArea = Area("Tiger", 2, 1, 400, table, chip, main);
            main.DragonImage = Animated("DragonImage", t);
            main.TieImage = Animated("TieImage", t);
            main.TigerImage = Animated("TigerImage", t);
            main.BlinkingBG = Animated("BlinkingBG", t);

            main.DragonCard = Card("DragonCard", -2, -1, t);
            main.TigerCard = Card("TigerCard", 2, 1, t);

            DragonTigerHistoryController history = Kit.Add<DragonTigerHistoryController>("HistoryPanel", t);
            // The anchored position of 300 is the same value as initHistoryAnchorPosY.
            history.gameObject.AddComponent<RectTransform>().anchoredPosition = new Vector2(0, 300);
            history.initHistoryAnchorPosY = 300;
            history.HistorySheet = Kit.Obj("HistorySheet", history.transform);
            history.SlotPrefab = Kit.Prefab("Slot", go => go.AddComponent<Image>());
            // The icons are named in the order Tiger, Tie, Dragon, Empty, the reverse of the bet
            // indices for the first three.
            history.ResultIcon = new[] { new Sprite { name = "TigerIcon" }, new Sprite { name = "TieIcon" }, new Sprite { name = "DragonIcon" }, new Sprite { name = "EmptyIcon" } };
            main.historyController = history;
            Kit.Button("HistoryButton", t, history.ShowHistory);

            DragonTigerGameGuideController guide = Kit.Add<DragonTigerGameGuideController>("GameGuide", t);
            main.GameGuide = guide.gameObject;
            guide.Page = new GameObject[3];
            for (int i = 0; i < guide.Page.Length; i++)
            {
                // Each page has its own eng and chi labels; since the names repeat, a command
                // reaches one of them by path, e.g. "Page1/eng".
                guide.Page[i] = Kit.Obj("Page" + i, guide.transform);
                Kit.Label("eng", guide.Page[i].transform, "Rules page " + (i + 1));
                Kit.Label("chi", guide.Page[i].transform, "规则 第" + (i + 1) + "页");
            }
            // Next and Previous step the page by +1 and -1 through the same NextPage method.
            guide.ButtonNext = Kit.Button("Next", guide.transform, () => guide.NextPage(1)).gameObject;
            guide.ButtonPrevious = Kit.Button("Previous", guide.transform, () => guide.NextPage(-1)).gameObject;
            Kit.Button("English", guide.transform, () => guide.ChangeLanguage("English"));
            Kit.Button("Chinese", guide.transform, () => guide.ChangeLanguage("Chinese"));
            Kit.Button("CloseGuide", guide.transform, main.CloseGameGuide);
            Button guideButton = Kit.Button("GuideButton", t, main.DisplayGuide);
            // The guide button now has two listeners, run in the order added: main.DisplayGuide
            // first, then guide.Open.
            guideButton.onClick.AddListener(guide.Open);
        }

        /// <summary>A bet area: a button (tap to bet) with a collider the dragged chip's trigger finds; its pay rate label sits outside it.</summary>
        private static DragonTigerBetButton Area(string name, int bet, float rate, float x, Transform table, GameObject chip, DragonTigerMain main)
        {
            // Kit.Add is used rather than Kit.Button, so the area gets no Image. The Button added
            // below carries the bet, and the collider is what a dragged chip's trigger finds.
            DragonTigerBetButton area = Kit.Add<DragonTigerBetButton>(name, table);
            area.transform.localPosition = new Vector3(x, 0, 0);
            area.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(300, 200);
            area.gameObject.AddComponent<Button>().onClick.AddListener(() => main.PlaceBet(bet));
            area.Bet = bet;
            area.PayRate = rate;
            area.MaxWidth = 200;
            area.MaxHeight = 120;
            area.ChipPrefab = chip;
            // The pay-rate label is made under the table, not the area, and is left at the table's
            // local origin.
            area.TextPayRate = Kit.Label(name + "PayRate", table);
            return area;
        }

        private static Image Animated(string name, Transform parent)
        {
            Image image = Kit.Add<Image>(name, parent);
            image.gameObject.AddComponent<Animator>();
            return image;
        }

        private static DragonTigerCard Card(string name, float x, int direction, Transform parent)
        {
            DragonTigerCard card = Kit.Add<DragonTigerCard>(name, parent);
            // The card's own position field is set, not its transform; Direction is -1 for the
            // dragon card and 1 for the tiger card.
            card.position = new Vector3(x, 2.6f, 0);
            card.Direction = direction;
            card.gameObject.AddComponent<AudioSource>();
            // The Back and Front mesh children are created but not assigned to any of the card's
            // fields here.
            Kit.Add<MeshRenderer>("Back", card.transform);
            Kit.Add<MeshRenderer>("Front", card.transform);
            return card;
        }
    }
}
