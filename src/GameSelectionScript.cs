/*
 * Shows the player's balances and name from MainController, keeps one persistent background-music
 * object alive, and turns game taps into a server-checked scene load. A tap goes to SelectGame,
 * which records the id and calls LoadGame only on a repeat tap while the load flag is set.
 * LoadGame maps the id to an asset link and scene name and starts the LoginGame coroutine.
 * LoginGame posts the session details to the server, and Authenticate parses the reply and writes
 * the game id and balances into MainController. An empty error string lets DownloadGame either
 * stream the scene from a bundle or load it directly; on that path the loading overlay is not
 * hidden here.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameSelectionScript : MonoBehaviour
{
    public GameObject EventSystem;
    public Text TextBalance;
    public Text TextBalance2;
    public Text TextUsername;
    public GameObject PlayButton;
    public GameObject BGM;

    public int gameId;
    public bool load;

    private void Start()
    {
        // The overlay is hidden only when Instance() yields a live object, so entering this scene
        // without a LoadingController does not fail here.
        if(LoadingController.Instance())
        {
            LoadingController.Instance().HideLoading();
        }

        // The "f2" format gives two decimals, so a balance of 12.5 shows as "12.50", using the
        // current culture's decimal separator.
        TextBalance.text = MainController.Instance().balance.ToString("f2");
        TextBalance2.text = MainController.Instance().balance2.ToString("f2");
        TextUsername.text = MainController.Instance().username;

        // The copy is named "BGM" and kept across scene changes by DontDestroyOnLoad, so coming
        // back to this scene finds it by name and does not start a second music object.
        if(!GameObject.Find("BGM"))
        {
            GameObject go = Instantiate(BGM);
            go.name = "BGM";
            go.GetComponent<AudioSource>().enabled = true;
            DontDestroyOnLoad(go);
        }
    }

    private void Update()
    {
        // On Android the back button arrives as Escape, so back on this screen returns to login;
        // other platforms ignore the key.
        if(Application.platform == RuntimePlatform.Android)
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                LogOut();
            }
        }
    }

    public void LogOut()
    {
        // The login scene name is built from the project suffix, so a Project of "A" loads
        // "Login_A".
        Application.LoadLevelAsync("Login_" + MainController.Project);
    }

    /// <summary>
    /// Selected and LoadThisGame only set the flag that SelectGame reads on the next tap of an
    /// already recorded id.
    /// </summary>
    public void Selected(bool selected)
    {
        load = selected;
    }

    public void LoadThisGame()
    {
        load = true;
    }

    /// <summary>
    /// The first tap on an id, or a tap on a different id, only records it. A later tap on the same
    /// id loads the game only while load is true, then clears the flag. For example, taps on 3 then
    /// 3 with load false do nothing the second time; with load true the second tap loads game 3.
    /// </summary>
    public void SelectGame (int id)
    {
        if(gameId == 0 || gameId != id)
        {
            gameId = id;
        }
        else if (gameId == id && load)
        {        
            LoadGame();
            load = false;
        }
    }

    /// <summary>
    /// Ids outside 1 to 7 leave both strings empty, and the request is still sent with them.
    /// </summary>
    public void LoadGame()
    {
        string gameAssetsLink = string.Empty;
        string sceneName = string.Empty;

        switch(gameId)
        {
            case 1:
                gameAssetsLink = "monkeythunderbolt";
                sceneName = "MonkeyThunderbolt";
                break;
            case 2:
                gameAssetsLink = "dragontiger";
                sceneName = "DragonTiger";
                break;
            case 3:
                gameAssetsLink = "baccarat";
                sceneName = "Baccarat";
                break;
            case 4:
                gameAssetsLink = "slot777";
                sceneName = "SlotMachine";
                break;
            case 5:
                gameAssetsLink = "sunwukong";
                sceneName = "SunWuKong";
                break;
            case 6:
                gameAssetsLink = "slotstoneage";
                sceneName = "SlotMachineStoneAge";
                break;
            case 7:
                gameAssetsLink = "Sicbo";
                sceneName = "Sicbo";
                break;
        }

        StartCoroutine(LoginGame(gameAssetsLink, sceneName, gameId));
    }

    /// <summary>
    /// Deactivating the EventSystem blocks further taps while the request is in flight, so a second
    /// login cannot start. It is reactivated as soon as the reply arrives, before the result is
    /// handled.
    /// </summary>
    IEnumerator LoginGame(string link, string sceneName, int id)
    {
        LoadingController.Instance().ShowLoading();
        EventSystem.SetActive(false);
        WWWForm form = new WWWForm();
        form.AddField("gameid", id);
        form.AddField("ssid", MainController.Instance().ssid);
        form.AddField("playerid", MainController.Instance().playerid);
        form.AddField("username", MainController.Instance().username);
        WWW login = new WWW(MainController.GetServerAdd() + "/remote/gameAuth.php", form);
        yield return login;
        EventSystem.SetActive(true);
        // The loading overlay is hidden before either error is shown.
        if(!string.IsNullOrEmpty(login.error))
        {
            Debug.Log(login.error);
            LoadingController.Instance().HideLoading();
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
        }
        else
        {
            print (login.text);
            // An empty string from Authenticate means success; the id is stored as previous_game
            // before the scene download starts.
            string errorMsg = Authenticate(login.text, id);
            if(errorMsg == string.Empty)
            {
                MainController.Instance().previous_game = id;
                DownloadGame(link, sceneName);
            }
            else
            {
                LoadingController.Instance().HideLoading();
                ErrorNoticeController.Instance.DisplayError(errorMsg);
            }
        }
    }

    /// <summary>
    /// Expects a JSON object whose "gameAuth" value is itself JSON with string values. The checks
    /// run in order: kick, die, error, then gameid, balance and credit. The first check that fails
    /// returns its message. Values already written to MainController stay written when a later
    /// check fails.
    /// </summary>
    private string Authenticate(string reply, int gid)
    {
        Dictionary<string, object> data = JsonConvert.DeserializeObject<Dictionary<string, object>>(reply);
        if(data.ContainsKey("gameAuth"))
        {
            print (data["gameAuth"]);
            Dictionary<string, string> gameData = JsonConvert.DeserializeObject<Dictionary<string, string>>(data["gameAuth"].ToString());
            // A kick loads the login scene and returns its message, so the caller shows it and loads
            // no game.
            if(gameData["kick"] != null && gameData["kick"].Length > 0 && int.Parse(gameData["kick"]) == 1)
            {
                Application.LoadLevelAsync("Login_" + MainController.Project);
                if(gameData["kick"] == null)
                {
                    return "You have been kicked, kick reason not specify.";
                }
                else
                {
                    if(gameData["kickMsg"] == string.Empty)
                    {
                        return "You have been kicked, kick reason not specify.";
                    }
                    else
                    {
                        print (gameData["kickMsg"]);
                        return gameData["kickMsg"];
                    }
                }
            }
            // Only a "die" value that parses to 1 marks the game offline; an empty value skips the
            // check.
            if(gameData["die"] !=null && gameData["die"].Length > 0 && int.Parse(gameData["die"]) == 1)
            {
                print ("The game is offline!");
                return "The game is offline.";
            }
            
            if(gameData["error"] != null && gameData["error"].Length > 0)
            {
                print (gameData["error"]);
                return gameData["error"];
            }
            if(gameData["gameid"] == null)
            {
                print ("Game id not found!");
                return "Server error, please contact admin";
            }
            if(gameData["gameid"].Length > 0)
            {
                // The server must confirm the same game that was requested; any other id is
                // treated as a server error.
                if(int.Parse(gameData["gameid"]) != gid)
                {
                    print ("Different game id");
                    return "Server error, please contact admin";
                }
                MainController.Instance().gameid  = gameData["gameid"];
            }
            else
            {
                print ("Game id length is 0!");
                return "Server error, please contact admin";
            }
            if(gameData["balance"] == null)
            {
                print ("balance not found!");
                return "Server error, please contact admin";
            }
            if(gameData["balance"].Length > 0)
            {
                // Invariant culture makes "12.50" parse the same on any device locale; credit is
                // parsed the same way into balance2.
                MainController.Instance().balance = float.Parse(gameData["balance"], CultureInfo.InvariantCulture);
            }
            else
            {
                print ("balance length is 0!");
                return "Server error, please contact admin";
            }
            if(gameData["credit"] == null)
            {
                print ("credit not found!");
                return "Server error, please contact admin";
            }
            if(gameData["credit"].Length > 0)
            {
                MainController.Instance().balance2 = float.Parse(gameData["credit"], CultureInfo.InvariantCulture);
            }
            else
            {
                print ("credit length is 0!");
                return "Server error, please contact admin";
            }
            return string.Empty;
        }
        else
        {
            return "Server error, please contact admin";
        }
    }

    /// <summary>
    /// A scene that is not in the build is loaded by BundleManager from the link, otherwise the
    /// built scene loads directly. In both cases the lobby music object is destroyed so it does not
    /// play into the game.
    /// </summary>
    private void DownloadGame(string link, string sceneName)
    {
        if(!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            StartCoroutine(BundleManager.Instance.LoadScene(link, sceneName));
            if(GameObject.Find("BGM"))
            {
                Destroy(GameObject.Find("BGM"));
            }
        }
        else
        {
            if(GameObject.Find("BGM"))
            {
                Destroy(GameObject.Find("BGM"));
            }
            Application.LoadLevelAsync(sceneName);
        }
    }
}
