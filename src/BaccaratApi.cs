/*
 * Posts forms to two server scripts and passes the reply text to one static callback. GetResult
 * and ExitGame each build a WWWForm, set the shared url and start PostWWW on a singleton component
 * that is created on first use. PostWWW reposts a failed form up to totalRetry more times. It then
 * hands myCallback either the response text or "connectionfail" followed by the error.
 */
using UnityEngine;
using System.Collections;

public class BaccaratApi : MonoBehaviour
{
    public delegate void Callback(string fromserver);
    
    /// <summary>
    /// One listener serves every response. Assigning a new one replaces the earlier one, and while
    /// it is null, replies are dropped.
    /// </summary>
    public static Callback myCallback;
    private static BaccaratApi instance;
    /// <summary>
    /// Shared static, so a second request may overwrite it; a retry puts back its own request's
    /// address before it reposts.
    /// </summary>
    private static string url;
   
    /// <summary>
    /// With 2, a form is tried at most three times. currentRetry lives on the one shared instance,
    /// so overlapping requests draw on the same count.
    /// </summary>
    private int totalRetry = 2;
    private int currentRetry;

    public static BaccaratApi Instance()
    {
        if (instance == null)
        {
            instance = new GameObject("Baccarat API Controller").AddComponent<BaccaratApi>();
        }
        return instance;
    }

    public static void GetResult(string ssid, string playerid, int gameid, int isfreegame, string requestid, string payrate, string betamt)
    {
        WWWForm form = new WWWForm();
        form.AddField("ssid", ssid);
        form.AddField("playerid", playerid);
        form.AddField("gameid", gameid);
        form.AddField("isfreegame", isfreegame);
        form.AddField("requestid", requestid);
        form.AddField("payrate", payrate);
        form.AddField("betamt", betamt);
        url = MainController.GetServerAdd() + "/remote/SlotArcade.php";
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
            // Copied before the first yield so that a later request's write to url can't redirect
            // this one.
            string address = url;
            WWW www = new WWW(address, form);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                if (currentRetry < totalRetry)
                {
                    currentRetry++;
                    print("Fail, retrying " + currentRetry + " time.");
                    www.Dispose();
                    url = address;
                    StartCoroutine("PostWWW", form);
                }
                else
                {
                    if (myCallback != null)
                    {
                        myCallback("connectionfail" + www.error);
                    }
                    // Cleared on both final outcomes so the next request starts with a full set of
                    // retries.
                    currentRetry = 0;
                    www.Dispose();
                }
                
            }
            else
            {
                if (myCallback != null)
                {
                    myCallback(www.text);
                }
                currentRetry = 0;
                www.Dispose();
            }
    }
}
