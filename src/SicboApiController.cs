using UnityEngine;
using System.Collections;

/// <summary>
/// Lazily created singleton that posts forms to the game server. A failed request is retried up to
/// totalRetry (2) times, so it makes 3 attempts in all.
/// </summary>
public class SicboApiController : MonoBehaviour
{
    static SicboApiController instance = null;
    int currentRetry = 0;
    int totalRetry = 2;
    public delegate void Callback(string fromserver);

    static string url;

    public static SicboApiController.Callback myCallback;

    public static SicboApiController Instance()
    {
        if (instance == null)
        {
            instance = new GameObject("Sicbo API Controller").AddComponent<SicboApiController>();
        }

        return instance;
    }

    public static void GetResult(string ssid, string playerid, int gameid, int isfreegame, string requestid, string bettype, string betamt)
    {
        WWWForm form = new WWWForm();
        form.AddField("ssid", ssid);
        form.AddField("playerid", playerid);
        form.AddField("gameid", gameid);
        form.AddField("isfreegame", isfreegame);
        form.AddField("requestid", requestid);
        form.AddField("bettype", bettype);
        form.AddField("betamt", betamt);

        // url is static and shared, so a new request replaces it; a pending retry puts back its
        // own request's address.
        url = MainController.GetServerAdd()+"/remote/SlotArcade.php";
        Instance().StartCoroutine("PostWWW", form);
    }

    public static void ExitGame(string ssid, string username, int gameid)
    {
        WWWForm form = new WWWForm();
        form.AddField("ssid", ssid);
        form.AddField("username", username);
        form.AddField("gameid", gameid);
        url = MainController.GetServerAdd() + "/remote/gameLoginOut.php";
        Instance().StartCoroutine("PostWWW", form);
    }
    IEnumerator PostWWW(WWWForm form)
    {
        string address = url;
        WWW www = new WWW(address, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            // retry connection before connection fail
            if (currentRetry < totalRetry)
            {
                currentRetry++;
                print("Fail, retrying " + currentRetry + " time.");
                // The retry reuses the same form and address. currentRetry resets only after the
                // final failure or a success.
                www.Dispose();
                url = address;
                StartCoroutine("PostWWW", form);
            }
            else
            {
                // After the retries run out, the failure goes through the callback with a
                // "connectionfail" prefix.
                myCallback("connectionfail" + www.error);
                currentRetry = 0;
                www.Dispose();
            }
        }
        else
        {
            
            // With no callback set, a successful reply is dropped.
            if (myCallback != null)
            {
                myCallback(www.text);
            }
            currentRetry = 0;
            www.Dispose();
        }
    }
}
