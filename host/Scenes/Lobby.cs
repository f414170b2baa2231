// The lobby scene (Unity's "GameContent_" + Project): balances, the game ring, log out.
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class LobbyScene
    {
        public static readonly string[] GameNames = { "MonkeyThunderbolt", "DragonTiger", "Baccarat", "SlotMachine", "SunWuKong", "SlotMachineStoneAge", "Sicbo" };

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
            Kit.Button("LogOut", lobby.transform, lobby.LogOut);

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
        }
    }
}
