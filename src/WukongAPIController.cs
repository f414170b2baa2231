/*
 * Posts form requests to the game server from a lazily created singleton and hands each reply, or
 * an error string, to a single static callback.
 */
using UnityEngine;
using System.Collections;

public class WukongAPIController : MonoBehaviour {
	public delegate void Callback(string fromserver);
	public static Callback myCallback;

	private static WukongAPIController instance;
	/// <summary>
	/// Shared by both requests; the coroutine reads it before its first yield, so each request uses
	/// the URL set just before it started.
	/// </summary>
	private static string url;
	private int currentRetry;
	private int totalRetry = 2;
	
	public static WukongAPIController Instance () {
		if (instance == null) {
			instance = new GameObject("SunWuKong API").AddComponent<WukongAPIController>();
		}
		return instance;
	}

	public static void GetResult (string ssid, string playerid, int isdemoacc, int gameid, int isfreegame, string requestid, string payrate, string betamt) {
		WWWForm form = new WWWForm();
		form.AddField ("ssid", ssid);
		form.AddField ("playerid", playerid);
		form.AddField ("isdemoacc", isdemoacc);
		form.AddField ("gameid", gameid);
		form.AddField ("isfreegame", isfreegame);
		form.AddField ("requestid", requestid);
		form.AddField ("payrate", payrate);
		form.AddField ("betamt", betamt);
		url = MainController.GetServerAdd() + "/remote/SlotArcade.php";
		// Runs the coroutine by name on the singleton, which is created on first use.
		Instance().StartCoroutine("PostWWW", form);
	}
	public static void ExitGame (string ssid, string username, int gameid) {
		WWWForm form = new WWWForm();
		form.AddField ("ssid", ssid);
		form.AddField ("username", username);
		form.AddField ("gameid", gameid);
		url = MainController.GetServerAdd() + "/remote/gameLoginOut.php";
		Instance().StartCoroutine("PostWWW", form);
	}
	
	IEnumerator PostWWW (WWWForm form) {
		WWW www = new WWW(url, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			// Failures reach the same callback with "connectionfail" and the error text prefixed,
			// so callers must check for that prefix.
			if (myCallback != null)
				myCallback( "connectionfail" + www.error );
		}
		else if (myCallback != null) 
			myCallback(www.text);
		www.Dispose();
	}
}
