/*
 * Posts forms to the game server and hands the reply to one shared static callback. A single
 * instance is created on demand or registers itself in `Start`. Each request first sets the shared
 * `url` and then starts `PostWWW`, which reads it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineApiController : MonoBehaviour
{
	private static SlotMachineApiController instance;
	private static string url;

	/// <summary>
	/// Only one listener is held, and it gets either the response text or "connectionfail" plus the
	/// error.
	/// </summary>
	public static Callback myCallback;
	
	public static SlotMachineApiController Instance ()
    {
		if (instance == null) {
			// Created lazily so the static `ExitGame` can run a coroutine without an instance
			// placed in the scene.
			instance = new GameObject("SlotAPI").AddComponent<SlotMachineApiController>();	
		}
		
		return instance;
	}
	
	private void Start ()
	{
		instance = this;
	}

	/// <summary>
	/// The total bet is sent as text with a dot for decimals, whatever the device's culture.
	/// </summary>
	public void GetResult (string ssid, string playerid, int isdemoacc, string slotid, int isfreegame, string requestid, string gameid, int betlines, float totalbet)
	{
		WWWForm form = new WWWForm();
        form.AddField("ssid", ssid);
        form.AddField("playerid", playerid);
        form.AddField("isdemoacc", isdemoacc);
        form.AddField("slotid", slotid);
        form.AddField("isfreegame", isfreegame);
        form.AddField("requestid", requestid);
        form.AddField("gameid", gameid);
		form.AddField("betlines", betlines);
		form.AddField("totalbet", totalbet.ToString(CultureInfo.InvariantCulture));
		url = MainController.GetServerAdd() + "/remote/SlotArcade.php";

		// The coroutine runs up to its first yield at once, so the request is built with this
		// `url` before any later call can change it.
		StartCoroutine(PostWWW(form));
	}

	public void GetJackpot (string ssid)
    {
		WWWForm form = new WWWForm();
        form.AddField("ssid", ssid);     
		url = MainController.GetServerAdd() + "/remote/jackpot.php";
		
		StartCoroutine(PostWWW(form));
	}

	public static void ExitGame (string ssid, string username, int gameid)
    {
		WWWForm form = new WWWForm();
        form.AddField("ssid", ssid);
        form.AddField("username", username);        
		form.AddField("gameid", gameid);
		url = MainController.GetServerAdd() + "/remote/gameLoginOut.php";

		// Started by method name on the singleton, because this method is static and has no
		// instance of its own.
		Instance().StartCoroutine("PostWWW", form);
	}

    IEnumerator PostWWW(WWWForm form)
    {
		WWW www = new WWW(url, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            if (myCallback != null)
                myCallback("connectionfail" + www.error);
        }
        else
        {
            if (myCallback != null)
                myCallback(www.text);
        }

        www.Dispose();
    }

	public delegate void Callback (string fromserver);
}
