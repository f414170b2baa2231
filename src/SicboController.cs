using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using TMPro;

public class SicboController : MonoBehaviour {
    public const int GAME_ID = 7;
	public static SicboController Instance;
	public float GravityForce;
	public int[] BetValue;
	public GameObject EffectController;
	public GameObject EventSystem;
	public SicboBetBoard Board;
	public SicboHistoryController HistoryController;
	public SicboShakeController ShakeController;

	public int OverallTotalBet;

	private int currentBet = 0;
	private bool canBet = false;
	private float balance;
	private int totalWin;
	private int chipIndex = 0;
	private int[] result;
	private string history;
	private string wintype = string.Empty;

	// Use this for initialization
	void Start () {
		EventSystem.SetActive(false);
        if (LoadingController.Instance())
        {
            LoadingController.Instance().HideLoading();
        }
        SicboApiController.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, GAME_ID, 0, "0", "0", "0");
        SicboApiController.myCallback += this.BetResult;
		result = new int[3];

		Physics.gravity = new Vector3(0, GravityForce ,0);

		Instance = this;
		history = string.Empty;
	}

	public bool GetCanBet()
	{
		return canBet;
	}

	void Reset()
	{
		EventSystem.SetActive(true);
		balance = (float)MainController.Instance().balance;
		totalWin = 0;
		canBet = true;
		currentBet = 0;
		Board.ClearBet();
		Board.StartBetting(false);

		EffectController.SendMessage("SetBalance", balance);
		EffectController.SendMessage("SetWinAmount", 0f);
		EffectController.SendMessage("SetTotalBet", currentBet);
	}

	public void PlaceYourBet()
	{
		canBet = true;

		SicboAudioController.Instance.SicboPlaceBet();
		Board.StartBetting(true);
	}

	public void PlaceBet(SicboBetButton b)
	{
		if(balance - BetValue[chipIndex] >= 0 && currentBet < OverallTotalBet)
		{
			int addBet = 0;
			if(currentBet + BetValue[chipIndex] > OverallTotalBet)
			{
				addBet = OverallTotalBet - currentBet;
			}
			else
			{
				addBet = BetValue[chipIndex];
			}
			currentBet += addBet;
			b.AddBet(addBet);
			balance -= addBet;
			EffectController.GetComponent<SicboEffect>().SetBalance(balance);
			EffectController.GetComponent<SicboEffect>().SetTotalBet(currentBet);
			SicboAudioController.Instance.SicboBetPlaced();
		}
	}

	public void ConfirmBet()
	{
		if(currentBet <= 0)
			return;
		if(!canBet)
			return;

		canBet = false;
		SicboAudioController.Instance.SicboNoMoreBet();
		Board.NoMoreBet();
		string[] betsData = Board.GetBetsData();
		string betTypes = betsData[0];
		string betAmounts = betsData[1];
		print(betTypes);
		print(betAmounts);

		EventSystem.SetActive(false);
		HistoryController.CloseHistory();
        SicboApiController.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, GAME_ID, 0, "0", betsData[0], betsData[1]);
        SicboApiController.myCallback += this.BetResult;
	}

	public void ClearBet()
	{
		balance += currentBet;
		currentBet = 0;
		SicboAudioController.Instance.SicboButtonPressed();
		EffectController.GetComponent<SicboEffect>().SetBalance(balance);
		EffectController.GetComponent<SicboEffect>().SetTotalBet(currentBet);
		Board.ClearBet();
	}

	public void ChangeBetValue(int step)
	{
		if(chipIndex + step >= 0 && chipIndex + step <= BetValue.Length - 1)
		{
			chipIndex += step;
			SicboAudioController.Instance.SicboButtonPressed();
			EffectController.SendMessage("ChangeChip", chipIndex);
		}
	}

	public void Exit()
	{
		EventSystem.SetActive(false);
        if (LoadingController.Instance())
        {
            LoadingController.Instance().ShowLoading();
        }
        SicboApiController.myCallback += this.ExitResult;
        SicboApiController.ExitGame(MainController.Instance().ssid, MainController.Instance().username, GAME_ID);
	}

	private void GenerateResult()
	{
        EffectController.GetComponent<SicboEffect>().StartShakeDice(result);
	}

	public void DemoResult(List<int> r)
	{
		if(!canBet)
			return;

		canBet = false;
		Board.NoMoreBet();
		result = new int[3];
		for(int i = 0; i < r.Count; i++)
		{
			result[i] = r[i];
		}
		EffectController.GetComponent<SicboEffect>().StartShakeDice(result);
	}

	public void CheckResult()
	{
		Array.Sort(result);
		HistoryController.AddHistory(result);

		if(wintype == string.Empty)
		{
			print("win type not found");
            ErrorNoticeController.Instance.DisplayError("Win Bet Type not found.");
		}
		else
			Board.DisplayWin(wintype);

		if(totalWin > 0)
		{
			SicboAudioController.Instance.SicboWin();
			EffectController.GetComponent<SicboEffect>().AnimateWin(balance, totalWin);
			Invoke("Reset", 7);
		}
		else
		{	
			Invoke("Reset", 5);
		}
	}

	public void ExitResult(string result)
	{
		EventSystem.SetActive(true);
        LoadingController.Instance().ShowLoading();
        SicboApiController.myCallback -= this.ExitResult;
        
		if (result.IndexOf("connectionfail") > -1)
		{
		    Application.LoadLevelAsync ("GameContent_" + MainController.Project);
            
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");

			return;
		}

		Dictionary<string, object> info = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
		if (info.ContainsKey("auth"))
		{
			print(info["auth"]);
			Dictionary<string, string> auth = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(info["auth"].ToString());

			if (auth.ContainsKey("kick") && int.Parse(auth["kick"]) == 1)
			{
				if (auth["kickMsg"] == null || auth["kickMsg"] == string.Empty)
				{
					print("Kick reason not specify!");
					ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
				}
				else
				{
					print(auth["kickMsg"]);
					ErrorNoticeController.Instance.DisplayError(auth["kickMsg"]);
				}

			    Application.LoadLevelAsync ("Login_" + MainController.Project);

				return;
			}

			if (auth.ContainsKey("die") && auth["die"] != null && auth["die"] != string.Empty && int.Parse(auth["die"]) == 1)
			{
				print("Game is dead!");
                ErrorNoticeController.Instance.DisplayError("Game is offline");

			    Application.LoadLevelAsync ("GameContent_" + MainController.Project);
				return;
			}
			
			if (auth.ContainsKey("error") && auth["error"] != null && auth["error"] != string.Empty)
			{
				print(auth["error"]);
                ErrorNoticeController.Instance.DisplayError(auth["error"]);
			}
            if (auth.ContainsKey("playerid"))
            {
                MainController.Instance().playerid = auth["playerid"];
            }
            else
            {
                print("player id not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

            if (auth.ContainsKey("ucurrency"))
            {
                MainController.Instance().ucurrency = auth["ucurrency"];
            }
            else
            {
                print("currency not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
			
			if (auth.ContainsKey("username"))
			{
			    MainController.Instance().username = auth["username"];
			}
			else
			{
				print("username not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
		}			

        Application.LoadLevelAsync ("GameContent_" + MainController.Project);
    }

	public void BetResult(string result)
    {
		LoadingController.Instance().HideLoading();
        SicboApiController.myCallback -= this.BetResult;
        if (result.IndexOf("connectionfail") > -1)
        {
            EventSystem.SetActive(true);
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }
		print(result);
		Dictionary<string, object> info = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
		if (info.ContainsKey("slotArcadeResult"))
		{
			print(info["slotArcadeResult"]);
			Dictionary<string, string> slotArcadeResult = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(info["slotArcadeResult"].ToString());
			if (slotArcadeResult["error"] != null)
			{
				print(slotArcadeResult["error"]);
                ErrorNoticeController.Instance.DisplayError(slotArcadeResult["error"]);
            }

			if (slotArcadeResult.ContainsKey("kick") && int.Parse(slotArcadeResult["kick"]) == 1)
			{
				if (slotArcadeResult["kickMsg"] == string.Empty ||
				    slotArcadeResult["kickMsg"] == null)
				{
					print("Kick reason not specify!");
					ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
				}
				else
				{
					print(slotArcadeResult["kickMsg"]);
					ErrorNoticeController.Instance.DisplayError(slotArcadeResult["kickMsg"]);
				}

                Application.LoadLevelAsync ("Login_" + MainController.Project);
				return;
			}

			if (!slotArcadeResult.ContainsKey("history"))
			{
				print("There must be a history to tell!");
				history = string.Empty;
			}
			else
				history = slotArcadeResult["history"];

			bool freeMode = false;


            
			if (!slotArcadeResult.ContainsKey("result"))
			{
				freeMode = true;
			}
			else if (slotArcadeResult["result"] == string.Empty)
			{
				freeMode = true;
			}
			else
			{
				string[] diceValues = slotArcadeResult["result"].Split('_');
				for (int i = 0; i < diceValues.Length; i++)
				{
					this.result[i] = int.Parse(diceValues[i]);
				}
			}

			if (!freeMode)
			{
				if (!slotArcadeResult.ContainsKey("winamt"))
				{
					print("win amount not found");
					totalWin = 0;
                    ErrorNoticeController.Instance.DisplayError("Win amount not found! Please contact admin");
					return;
				}
				else
					totalWin = Mathf.FloorToInt(float.Parse(slotArcadeResult["winamt"]));




				if (!slotArcadeResult.ContainsKey("playernewbalance"))
				{
					print("balance not found");
                    ErrorNoticeController.Instance.DisplayError("Player balance not found! Please contact adming");
					return;
				}
				else
				{
					MainController.Instance().balance = float.Parse(slotArcadeResult["playernewbalance"]);
				}
					

				wintype = string.Empty;
				if(!slotArcadeResult.ContainsKey("winbettype"))
				{
					print("winbettype not found!");
				}
				else
				{
					wintype = slotArcadeResult["winbettype"].ToString();
				}
			}

			if (freeMode)
			{
				HistoryController.PreviosHistory(history);
				EffectController.SendMessage("SetBalance", balance);
				Reset();
			}
			else
				GenerateResult();
		}
		else
		{
			EventSystem.SetActive(true);
			ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
		}

    }

	// Update is called once per frame
	void Update () {
		#if UNITY_WEBGL
			
		#else
			if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown (KeyCode.Escape)) 
			{
				Exit();
			}
			#endif
	}


}
