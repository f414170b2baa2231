using UnityEngine;
using System.Collections;

/// <summary>
/// Posts the Monkey race's forms to the server and hands the reply, or the failure text, to the
/// shared static callback. A failed post is tried again twice before the failure is reported.
/// </summary>
public class MonkeyApiController : MonoBehaviour {

	public delegate void Callback(string fromserver);
	public static Callback myCallback;

	private static MonkeyApiController instance;

	private int totalRetry = 2;

	/// <summary>
	/// Created on first use; the posts run as coroutines on this hidden object.
	/// </summary>
	public static MonkeyApiController Instance() {
		if (instance == null) {
			instance = new GameObject("Monkey API Controller").AddComponent<MonkeyApiController>();
		}
		return instance;
	}

	/// <summary>
	/// One round (or, with "0" payrate and bet, only the table's history and balances). payrate
	/// and betamt list one value per bet button, joined by "_", in the same button order.
	/// </summary>
	public static void GetResult(string ssid, string playerid, int isdemoacc, int gameid, int isfreegame, string requestid, string payrate, string betamt) {
		WWWForm form = new WWWForm();
		form.AddField("ssid", ssid);
		form.AddField("playerid", playerid);
		form.AddField("isdemoacc", isdemoacc);
		form.AddField("gameid", gameid);
		form.AddField("isfreegame", isfreegame);
		form.AddField("requestid", requestid);
		form.AddField("payrate", payrate);
		form.AddField("betamt", betamt);
		string url = MainController.GetServerAdd() + "/remote/SlotArcade.php";
		Instance().StartCoroutine(Instance().PostWWW(url, form));
	}

	public static void ExitGame(string ssid, string username, int gameid) {
		WWWForm form = new WWWForm();
		form.AddField("ssid", ssid);
		form.AddField("username", username);
		form.AddField("gameid", gameid);
		string url = MainController.GetServerAdd() + "/remote/gameLoginOut.php";
		Instance().StartCoroutine(Instance().PostWWW(url, form));
	}

	/// <summary>
	/// Each request keeps its own address, so a retry never goes to another request's address.
	/// The callback is called exactly once: with the reply, or with "connectionfail" followed by
	/// the last error.
	/// </summary>
	IEnumerator PostWWW(string url, WWWForm form) {
		int retry = 0;
		while (true) {
			WWW www = new WWW(url, form);
			yield return www;

			if (string.IsNullOrEmpty(www.error)) {
				string text = www.text;
				www.Dispose();
				if (myCallback != null) {
					myCallback(text);
				}
				yield break;
			}

			if (retry < totalRetry) {
				retry++;
				print("Fail, retrying " + retry + " time.");
				www.Dispose();
				continue;
			}

			string error = www.error;
			www.Dispose();
			if (myCallback != null) {
				myCallback("connectionfail" + error);
			}
			yield break;
		}
	}
}
