// The lobby scene (Unity's "GameContent_" + Project): balances, log out, the three game rings and the lobby's small effects.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class LobbyScene
    {
        public static readonly string[] GameNames = { "MonkeyThunderbolt", "DragonTiger", "Baccarat", "SlotMachine", "SunWuKong", "SlotMachineStoneAge", "Sicbo" };

        /// <summary>Unity's "Ignore Raycast" layer: the rings' triggers never block a tap's raycast.</summary>
        private const int IgnoreRaycast = 2;

        [Scene("GameContent_" + MainController.Project)]
        public static void Build()
        {
            GameObject events = Kit.CameraAndEvents();
            GameSelectionScript lobby = Kit.Add<GameSelectionScript>("Lobby");
            lobby.EventSystem = events;
            lobby.TextBalance = Kit.Label("TextBalance", lobby.transform);
            lobby.TextBalance2 = Kit.Label("TextBalance2", lobby.transform);
            lobby.TextUsername = Kit.Label("TextUsername", lobby.transform);
            lobby.BGM = Kit.Prefab("BGM", go => go.AddComponent<AudioSource>().enabled = false);
            Effects(lobby.transform);

            // Ring C: the icons turn with their parent; only the front one takes a tap.
            ContentSwipe ring = Kit.Add<ContentSwipe>("Ring");
            ring.Range = 3;
            for (int i = 0; i < GameNames.Length; i++)
            {
                GameObject icon = Kit.Obj(GameNames[i], ring.transform);
                icon.AddComponent<BoxCollider2D>();
                Kit.Add<SpriteRenderer>("Sprite", icon.transform);
                GameIcon g = icon.AddComponent<GameIcon>();
                g.GameID = i + 1;
                g.p = ring;
                g.Game = lobby;
                g.MaxDrag = 10;
            }
            SwipeDetector swipe = Kit.Add<SwipeDetector>("SwipeArea");
            swipe.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(8, 2);
            swipe.p = ring;
            swipe.MaxDrag = 10;
            Kit.Button("TurnLeft", lobby.transform, () => ring.TurnButton(-1));
            Kit.Button("TurnRight", lobby.transform, () => ring.TurnButton(1));

            // Ring A (at y -1.5, where ContentRotation puts it) and ring B (raised by its starting tilt), both in front of the camera.
            RingA();
            RingB(lobby.transform);
        }

        /// <summary>The title (by language, scaled with the screen), the log-out button (its sprites by language), the glow and the backdrop.</summary>
        private static void Effects(Transform lobby)
        {
            Text title = Kit.Label("Title", lobby);
            LocaleChanger titleLocale = title.gameObject.AddComponent<LocaleChanger>();
            titleLocale.Text = new[] { "Game Lobby", "游戏大厅" };
            title.gameObject.AddComponent<fontFollowResolution>().text = title;

            Button logOut = Kit.Button("LogOut", lobby, lobby.GetComponent<GameSelectionScript>().LogOut);
            logOut.transition = Selectable.Transition.SpriteSwap;
            LocaleChanger logOutLocale = logOut.gameObject.AddComponent<LocaleChanger>();
            logOutLocale.CurrentSource = LocaleChanger.SourceType.Image;
            logOutLocale.Image = Kit.Sprites("LogOut", 2);
            logOutLocale.ImagePress = Kit.Sprites("LogOutPressed", 2);
            logOutLocale.press = true;

            Kit.Add<Image>("Glow", lobby).gameObject.AddComponent<AlphaPingPongEffect>();

            SpriteRenderer backdrop = Kit.Add<SpriteRenderer>("Backdrop");
            backdrop.sharedMaterials = new[] { new Material(new Shader { name = "Sprites/Default" }) };
            backdrop.gameObject.AddComponent<ApplyShader>();
        }

        /// <summary>
        /// A ring's stage: the ring (a kinematic body, so its tiles' triggers and mouse events reach it) with one tile per game
        /// (prefix-named, each with a box collider and an Icon sprite), and beside it the FrontCollider at the ring's front slot
        /// and the SpriteCollider across its back, out of the raycast.
        /// </summary>
        private static T Stage<T>(string prefix, Vector3 front, string[] games) where T : MonoBehaviour
        {
            GameObject stage = Kit.Obj(prefix + "Stage");
            stage.AddComponent<AudioSource>();
            T ring = Kit.Add<T>(prefix + "Ring", stage.transform);
            ring.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            foreach (string game in games)
            {
                GameObject tile = Kit.Obj(prefix + game, ring.transform);
                tile.AddComponent<BoxCollider>();
                Kit.Add<SpriteRenderer>("Icon", tile.transform);
            }
            Trigger("FrontCollider", stage.transform, front, new Vector3(1, 1, 1));
            Trigger("SpriteCollider", stage.transform, front + new Vector3(0, 0, 4), new Vector3(7, 1, 1));
            return ring;
        }

        private static void Trigger(string name, Transform stage, Vector3 position, Vector3 size)
        {
            BoxCollider box = Kit.Add<BoxCollider>(name, stage);
            box.isTrigger = true;
            box.size = size;
            box.transform.position = position;
            box.gameObject.layer = IgnoreRaycast;
        }

        /// <summary>Ring A: ContentRotation with ContentScript tiles; each tile has a Platform and a highlight image that show while it is in front.</summary>
        private static void RingA()
        {
            ContentRotation ring = Stage<ContentRotation>("A-", new Vector3(0, -1.5f, -2), GameNames);
            ring.audioSource = ring.transform.parent.GetComponent<AudioSource>();
            for (int i = 0; i < GameNames.Length; i++)
            {
                GameObject tile = ring.transform.GetChild(i).gameObject;
                Kit.Add<SpriteRenderer>("Platform", tile.transform).gameObject.SetActive(false);
                ContentScript content = tile.AddComponent<ContentScript>();
                content.gameID = i + 1;
                content.highlightedSprite = Kit.Add<Image>("A-Highlight-" + GameNames[i], ring.transform.parent).gameObject;
                content.highlightedSprite.AddComponent<ResetPosition>();
                content.highlightedSprite.SetActive(false);
            }
        }

        /// <summary>
        /// Ring B: ContentRotationAIO with ContentScriptAIO tiles (the games in the other order, so the two rings' first front
        /// tiles differ) and its two turn buttons. Tilted up 20 degrees, it sits 10 units from the camera along that tilt:
        /// centre (0, 3.42, -0.6), front slot 2 units nearer.
        /// </summary>
        private static void RingB(Transform lobby)
        {
            string[] games = GameNames.Reverse().ToArray();
            ContentRotationAIO ring = Stage<ContentRotationAIO>("B-", new Vector3(0, 3.42f, -2.6f), games);
            ring.transform.rotation = Quaternion.Euler(-20, 0, 0);
            ring.audioSource = ring.transform.parent.GetComponent<AudioSource>();
            for (int i = 0; i < games.Length; i++)
            {
                ring.transform.GetChild(i).gameObject.AddComponent<ContentScriptAIO>().gameID = System.Array.IndexOf(GameNames, games[i]) + 1;
            }
            Kit.Button("B-TweenLeft", lobby, ring.TweenLeft);
            Kit.Button("B-TweenRight", lobby, ring.TweenRight);
        }
    }
}
