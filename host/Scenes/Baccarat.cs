// The Baccarat scene (lobby game 3): credits, chip selector, the three bet areas on the table, the cards, the squeeze group, history and guide.
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class BaccaratScene
    {
        [Scene("Baccarat")]
        public static void Build()
        {
            // The camera and EventSystem come first, so the EventSystem object exists to hand to
            // main.EventSystem.
            GameObject events = Kit.CameraAndEvents();
            BaccaratMain main = Kit.Add<BaccaratMain>("Baccarat");
            // The AudioSource and the BendScript share the main script's object; the BendScript is
            // wired in the squeeze part below.
            main.gameObject.AddComponent<AudioSource>();
            BendScript bend = main.gameObject.AddComponent<BendScript>();
            Transform ui = main.transform;
            main.EventSystem = events;
            main.TextCredit = Kit.Label("TextCredit", ui);
            main.TextCredit2 = Kit.Label("TextCredit2", ui);
            main.TextTotalBet = Kit.Label("TextTotalBet", ui);
            main.TextTotalWin = Kit.Label("TextTotalWin", ui);
            main.TextWinner = Kit.Label("TextWinner", ui);
            // Cancel, Deal, Rebet and Next are given to main as objects; Exit and GuideButton are
            // only wired to their handlers.
            main.CancelButton = Kit.Button("Cancel", ui, main.CancelBet).gameObject;
            main.DealButton = Kit.Button("Deal", ui, main.Deal).gameObject;
            main.RebetButton = Kit.Button("Rebet", ui, main.Rebet).gameObject;
            main.NextButton = Kit.Button("Next", ui, main.NextMatch).gameObject;
            Kit.Button("Exit", ui, main.ExitGame);
            Kit.Button("GuideButton", ui, main.ShowGuide);
            main.Guide = Kit.Label("Guide", ui, "Player pays 1:1, Tie 8:1, Banker 0.95:1. Player and Banker exclude each other.").gameObject;
            // The chip sprites and the selector toggles are both sized from this array, so index i
            // lines up across them: toggle Chip2, sprite Chip2, value 50.
            main.ChipValue = new double[] { 1, 10, 50, 100, 500 };

            // The card prefab gets Front and Back mesh children, which fill the card's fields of
            // the same names.
            main.CardPrefab = Kit.Prefab("Card", go =>
            {
                BaccaratCard card = go.AddComponent<BaccaratCard>();
                card.Front = Kit.Add<MeshRenderer>("Front", go.transform).gameObject;
                card.Back = Kit.Add<MeshRenderer>("Back", go.transform).gameObject;
            });

            // The chip placed on an area and the chip dragged from the selector; its trigger tells when it is over the table.
            Sprite[] chipSprites = Kit.Sprites("Chip", main.ChipValue.Length);
            GameObject chipPrefab = Kit.Prefab("Chip", go =>
            {
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<BaccaratChip>().ChipSprite = chipSprites;
                // A trigger with a kinematic Rigidbody2D lets Unity report the chip's overlaps
                // with the table's collider without the chip falling under gravity.
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                go.AddComponent<Rigidbody2D>().isKinematic = true;
            });

            // The table (x -4.5..4.5, y -2.25..0.25) holding player, tie and banker at y -1.
            BoxCollider2D table = Kit.Add<BoxCollider2D>("BetTable");
            table.transform.position = new Vector3(0, -1, 0);
            table.size = new Vector2(9, 2.5f);
            // The bet indices 0, 1 and 2 are both stored on each area and passed to PlaceBet. The
            // rates match the guide text, and the x values -3, 0 and 3 lie within the table's
            // width.
            main.BetPlayerArea = Area("BetPlayer", 0, 1f, -3, table.transform, main, chipPrefab);
            main.BetTieArea = Area("BetTie", 1, 8f, 0, table.transform, main, chipPrefab);
            main.BetBankerArea = Area("BetBanker", 2, 0.95f, 3, table.transform, main, chipPrefab);

            // The chip selector at y -4, one toggle per chip value, one on at a time (a toggle group); chips fly from it to the table.
            ToggleGroup group = ui.gameObject.AddComponent<ToggleGroup>();
            main.ChipReferencePoint = new Transform[main.ChipValue.Length];
            for (int i = 0; i < main.ChipValue.Length; i++)
            {
                // A copy of i is captured, so each listener reports its own index rather than the
                // loop's final value.
                int index = i;
                Toggle chip = Kit.Toggle("Chip" + i, ui, null);
                // Only Chip0 starts on, matching the group's one-on rule.
                chip.isOn = i == 0;
                chip.group = group;
                // The toggles sit at x = -4 + 2i, so the five chips run -4, -2, 0, 2, 4.
                chip.transform.position = new Vector3(-4 + 2 * i, -4, 0);
                chip.onValueChanged.AddListener(on =>
                {
                    // Only the toggle turning on calls ChangeChipValue, so moving from Chip0 to
                    // Chip2 reports 2 once and nothing for Chip0.
                    if (on)
                    {
                        main.ChangeChipValue(index);
                    }
                });
                BaccaratDragChip drag = chip.gameObject.AddComponent<BaccaratDragChip>();
                drag.ChipIndex = i;
                drag.ChipPrefab = chipPrefab;
                // Each toggle's transform is also the point from which its value's chips start.
                main.ChipReferencePoint[i] = chip.transform;
            }

            // The history panel: open at y +3, closed at y -3.
            BaccaratHistoryController history = Kit.Add<BaccaratHistoryController>("History", ui);
            main.historyController = history;
            main.History = history.gameObject;
            history.HistorySheet = Kit.Add<RectTransform>("HistorySheet", history.transform).gameObject;
            history.SlotPrefab = Kit.Prefab("Slot", go => go.AddComponent<Image>());
            history.ResultIcon = Kit.Sprites("ResultIcon", 4);
            // This start value of 3 is the panel's open position given above.
            history.initHistoryAnchorPosY = 3;
            Kit.Button("HistoryButton", ui, history.ShowHistory);

            // The squeeze: the larger stake's card lies face down at MaxVertical and is dragged up to 0 to reveal it.
            main.BendCardGroup = Kit.Obj("BendCardGroup");
            bend.Card = Mesh("SqueezeCard", main.BendCardGroup.transform);
            // The 3D BoxCollider, 3 by 4 units, makes the card tappable and draggable by the
            // host's mouse-message path. With no rigid body attached, those messages go to the
            // card itself.
            bend.Card.AddComponent<BoxCollider>().size = new Vector3(3, 4, 1);
            // The event script on the card is given the BendScript that sits on the main object.
            bend.Card.AddComponent<BaccaratBendCardEvent>().Bend = bend;
            bend.MaxVertical = -3;
            bend.MaxHorizontal = -2;
            bend.BendWarp = Kit.Obj("BendWarp", main.BendCardGroup.transform);
            bend.BendWarpVertical = 2;
            bend.BendWarpHorizontal = 1.5f;
            bend.NumberHolder = Kit.Obj("NumberHolder", main.BendCardGroup.transform);
            bend.NumberRef = new GameObject[] { Mesh("NumberTop", bend.NumberHolder.transform), Mesh("NumberBottom", bend.NumberHolder.transform) };
            // The Rotate button lives under the squeeze group and calls the BendScript directly.
            Kit.Button("Rotate", main.BendCardGroup.transform, bend.Rotate);
        }

        static BaccaratBetButton Area(string name, int bet, float rate, float x, Transform table, BaccaratMain main, GameObject chipPrefab)
        {
            // The lambda captures this call's bet, so each area bets its own index when clicked.
            Button button = Kit.Button(name, table, () => main.PlaceBet(bet));
            button.tag = "BetButton";
            // The position is set in world space, so every area sits at y -1, the table's centre
            // line, whatever the table's own transform.
            button.transform.position = new Vector3(x, -1, 0);
            // The area has a Button and an Image but no collider. It is reached with "click",
            // while a dragged chip's trigger meets the table's collider.
            BaccaratBetButton area = button.gameObject.AddComponent<BaccaratBetButton>();
            area.Bet = bet;
            area.PayRate = rate;
            area.MaxWidth = 1;
            area.MaxHeight = 1;
            area.ChipPrefab = chipPrefab;
            return area;
        }

        static GameObject Mesh(string name, Transform parent)
        {
            MeshRenderer mesh = Kit.Add<MeshRenderer>(name, parent);
            // Each mesh gets its own material, built on the shader found by name.
            mesh.material = new Material(Shader.Find("Unlit/Transparent"));
            return mesh.gameObject;
        }
    }
}
