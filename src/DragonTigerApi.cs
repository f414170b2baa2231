/*
 * Posts form data to the game server and hands the reply text to one shared static callback.
 * GetResult and ExitGame each build a WWWForm, set the static url and start PostWWW on a singleton
 * component that is created on first use. PostWWW waits for the request and retries on error up to
 * totalRetry times. It then passes either the body or "connectionfail" plus the error to
 * myCallback. The retry counter lives on the singleton, so overlapping requests share it.
 */
using UnityEngine;
using System.Collections;

public class DragonTigerApi : MonoBehaviour {

public delegate void  Callback(string fromserver);


	private static DragonTigerApi instance;

    /// <summary>
    /// The static url is shared by every request, so a later call may overwrite it; a retry puts
    /// back its own request's address before it reposts.
    /// </summary>
    private static string url ;

	private int currentRetry = 0;
	private int totalRetry = 2;

	public static Callback myCallback;

	public static DragonTigerApi Instance ()
	{
		if (instance == null) {
			// Creates a new GameObject holding the component on first use; later calls return that
			// same instance unless it has been destroyed.
			instance = new GameObject ("Monkey API Controller").AddComponent<DragonTigerApi> ();
		}
		
		return instance;
	}

	public static void GetResult(string ssid , string playerid ,int  gameid , int isfreegame ,string requestid, string payrate,string betamt){
		WWWForm sendform = new WWWForm ();
		sendform.AddField ("ssid", ssid);
		sendform.AddField ("playerid", playerid);
		sendform.AddField ("gameid", gameid);
		sendform.AddField ("isfreegame", isfreegame);
		sendform.AddField ("requestid", requestid);
		sendform.AddField ("payrate", payrate);
		sendform.AddField ("betamt", betamt);		
		url = MainController.GetServerAdd () + "/remote/SlotArcade.php";
		Instance().StartCoroutine("PostWWW",sendform);
	}

	public static void ExitGame(string ssid, string username,int gameid){

		WWWForm sendform = new WWWForm ();
		sendform.AddField ("ssid", ssid);
		sendform.AddField ("username", username);
		sendform.AddField ("gameid", gameid);

		url = MainController.GetServerAdd () + "/remote/gameLoginOut.php";
		Instance().StartCoroutine("PostWWW",sendform);


	}


	IEnumerator PostWWW (WWWForm form)
	{
				// Read before the first yield, so another request that sets url while this one
				// waits cannot redirect it.
				string address = url;
				WWW www = new WWW (address, form);
				yield return www;
		        if (!(string.IsNullOrEmpty(www.error)))
				{   
					
					// With totalRetry at 2, a failing request is sent three times in all: the
					// first try plus two retries. After that the callback gets the failure and the
					// counter goes back to 0.
					if(currentRetry < totalRetry)  
					{
                        currentRetry ++;
						print("Fail, retrying " + currentRetry + " time.");
						www.Dispose();
						url = address;
						StartCoroutine("PostWWW",form);
					}
					else 
					{
				      if (myCallback != null)
				      {
				      myCallback("connectionfail" + www.error);
				      }
					  currentRetry = 0 ;
					  www.Dispose();
					}
				
				}

				else
				{
				          if (myCallback != null)
				          {
			              myCallback(www.text);
				          }
					      currentRetry = 0 ;
					      www.Dispose();
				}

	}
}
