/*
 * Runs one slot machine screen: it builds the reels, tracks lines and bet per line, and asks
 * SlotMachineApiController for each spin's outcome, which arrives in ServerResult. A normal spin
 * goes PlaceBet, then the server reply, then Spin, StopSpin, ManualStop and CheckWin, ending in
 * AfterEffect, which places the next bet again while auto-spin is on. The reply also sets the
 * balances in MainController, the free-spin count, the win amount and the winning lines. Those
 * lines are then shown one by one through ShowWinLine and CheckWinRow, which read each reel's
 * result. The spinning flag stops a new bet while a spin is in progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using TMPro;

public class SlotMachineController : MonoBehaviour
{

	/// <summary>
	/// Sent as the slot id in every GetResult request; GameID is sent only when leaving through
	/// ExitGame.
	/// </summary>
	public const string SLOTID = "17";
	public const int GameID = 4;

	/// <summary>
	/// Set in Start so SlotMachineEffect can call AfterEffect without a reference.
	/// </summary>
	public static SlotMachineController instance;
	public GameObject EventSystem;
	public GameObject EffectController;
	public SlotMachineLineManager LineManager;
	public SlotMachinePayLineController PayLineController;
	public InfoDisplayController InfoController;

	public TextMeshProUGUI TextTotalBet;
	public TextMeshProUGUI TextTotalLine;
	public TextMeshProUGUI TextBet;
	public TextMeshProUGUI TextBalance;
	public TextMeshProUGUI TextBalance2;
	public TextMeshProUGUI TextCash;
	public TextMeshProUGUI TextRegister;
	public TextMeshProUGUI TextWin;
	public TextMeshProUGUI TextChipWin;
	public TextMeshProUGUI TextCashWin;
	public TextMeshProUGUI TextRegisterWin;
	public TextMeshProUGUI TextInfo;
	public TextMeshProUGUI TextJackpot;
	public TextMeshProUGUI TextTotalFreeSpin;

	public GameObject ButtonSpin;
	public GameObject ButtonStopSpin;
	public GameObject ButtonFreeSpin;
	public GameObject ButtonAutoSpin;
	public GameObject PayTable;


	public AudioClip AddLineClip;
	public AudioClip RemoveLineClip;
	public AudioClip AddBetClip;
	public AudioClip RemoveBetClip;
	public AudioClip SpinningClip;
	public AudioClip ViewPayClip;
	public AudioClip WinClip;
	public AudioClip WinFreeSpinClip;
	public AudioClip JackpotClip;
	public AudioClip[] WinSequenceClip;

	public AudioSource SourceSpin;
	public RectTransform BackgroundCanvas;

	/// <summary>
	/// Upper and lower bounds that AddBet clamps currentBet to; MinBetPerLine is also the starting
	/// bet.
	/// </summary>
	public float MaxBetPerLine;
	public float MinBetPerLine;
	/// <summary>
	/// Seconds between stopping one reel and the next in ManualStop.
	/// </summary>
	public float StopInterval;

	/// <summary>
	/// Seconds the reels spin before ManualStop starts stopping them.
	/// </summary>
	public float StopSpinTimer = 1.5f;



	public int TotalReel = 5;
	public int TotalRow = 3;
	public int MaxLine = 30;
	public float MaxReelSpinSpeed = -1000f;
	public float AnimationInterval = 0.5f;

	public GameObject ReelHolder;
	public GameObject ReelPrefab;

	List<GameObject> ReelList;
	GameObject[] valueMods;

	bool spinning;
	bool stopping;

	int freeSpin;

	/// <summary>
	/// Active pay lines, kept between 1 and MaxLine by AddLine; total stake is currentLine *
	/// currentBet.
	/// </summary>
	int currentLine;
	float currentBet;

	/// <summary>
	/// Comma-separated symbol codes from the server's displayresult, laid out row by row across all
	/// reels.
	/// </summary>
	string result;
	float winAmount;
	float chipWinAmount;
	float registerWinAmount;
	float cashWinAmount;
	/// <summary>
	/// Comma-separated, 1-based pay line numbers that won, as sent by the server.
	/// </summary>
	string winRow;


	bool autoSpin;

	bool middleEnable;



	List<GameObject> reels;
	/// <summary>
	/// Split form of winRow, with currentLineIndex pointing at the line ShowWinLine draws next.
	/// </summary>
	string[] lineResult;
	int currentLineIndex;

	// Use this for initialization
	void Start ()
	{
		// The EventSystem stays off, so the UI ignores input, until a reply takes the history path
		// in ServerResult and turns it back on.
		instance = this;
		PayTable.SetActive(false);
		EventSystem.SetActive(false);
		InitReel();
		InitValue();

		// This first request has 0 lines and 0 stake; a reply whose displayresult is missing or
		// null restores free-spin state instead of spinning.
		SlotMachineApiController.myCallback += ServerResult;
		SlotMachineApiController.Instance().GetResult(
			MainController.Instance().ssid,
			MainController.Instance().playerid,
			0,
			SLOTID,
			(freeSpin>0?1:0),
			MainController.GenerateRequestID(),
			MainController.Instance().gameid,
			0,0);

	}

	/// <summary>
	/// Shows the welcome text, fills the balance fields and starts at MaxLine lines with the
	/// minimum bet per line.
	/// </summary>
	void InitValue()
	{
		if(MainController.Instance().CurrentLanguage == MainController.Language.English)
		{
			InfoController.ChangeText("~Welcome~");
		}
		else
		{
			InfoController.ChangeText("~欢迎~");
		}

		// Every object tagged ValueMod; FreeSpinMode hides or shows them together.
		valueMods = GameObject.FindGameObjectsWithTag("ValueMod");
		

		TextBalance.text = MainController.Instance().balance.ToString("f2");
		TextBalance2.text = MainController.Instance().balance2.ToString("f2");
		TextWin.text = "0.00";

		currentLine = MaxLine;
		currentBet = MinBetPerLine;

		ComputeTotalBet();

		PayLineController.HideBetLine();
		

	}

	/// <summary>
	/// Ignored while a spin is in progress. It shows the stake taken from the balances right away,
	/// then asks the server for the outcome; the real balances come later in ServerResult.
	/// </summary>
	public void PlaceBet()
	{
		if(spinning) return;

		if(EffectController!=null)
		{
			EffectController.SendMessage("AnimateBalanceEnd");
			TextBalance.text = MainController.Instance().balance.ToString("f2");
			TextBalance2.text = MainController.Instance().balance2.ToString("f2");
			TextWin.text = "0.00";
		}

		if(MainController.Instance().balance+MainController.Instance().balance2<currentLine*currentBet)
		{
			if(MainController.Instance().CurrentLanguage == MainController.Language.English)
			{
				InfoController.ChangeText("You don't have enough balance to bet.");
			}
			else
			{
				InfoController.ChangeText("你没有足够的余额下注。");	
			}
			
		}


		// The preview takes the stake from balance2 first and the rest from balance. Example:
		// balance2 3, balance 20, 30 lines at 0.5 is 15, so balance2 shows 0.00 and balance shows
		// 20 - (15 - 3) = 8.00. Free spins take nothing.
		if(freeSpin==0)
		{
			if(MainController.Instance().balance2<currentLine*currentBet)
			{
				print("not enough balance2");
				TextBalance2.text = 0.ToString("f2");
				TextBalance.text = (MainController.Instance().balance-(currentLine*currentBet-MainController.Instance().balance2)).ToString("f2");
			}
			else
			{
				print("enough balance");
				TextBalance2.text = (MainController.Instance().balance2-currentLine*currentBet).ToString("f2");
			}
			
		}

		spinning = true;

		middleEnable = false;


		// ServerResult removes itself from the callback after each reply, so it is added again
		// before every request.
		SlotMachineApiController.myCallback += ServerResult;
		SlotMachineApiController.Instance().GetResult(
			MainController.Instance().ssid,
			MainController.Instance().playerid,
			0,
			SLOTID,
			(freeSpin>0?1:0),
			MainController.GenerateRequestID(),
			MainController.Instance().gameid,
			currentLine,
			(currentLine*currentBet));
	}

	/// <summary>
	/// Changes only the alpha of TextChipWin and keeps its colour.
	/// </summary>
	void UpdateWinTransparent(float value)
	{
		TextChipWin.color = new Color(
			TextChipWin.color.r,
			TextChipWin.color.g,
			TextChipWin.color.b,
			value);
	}

	/// <summary>
	/// Turning auto-spin on places a bet at once, and AfterEffect keeps placing bets until it is
	/// turned off here or by DisplayPayTable.
	/// </summary>
	public void ToggleAutoSpin()
	{

		autoSpin = !autoSpin;

		if(autoSpin)
		{
			if(EffectController!=null)
			{
				EffectController.SendMessage("ToggleAutoSpin",true);
			}

			PlaceBet();

		}
		else
		{
			if(EffectController!=null)
			{
				EffectController.SendMessage("ToggleAutoSpin",false);
			}
		}

	}

	public void MiddlePressed()
	{
	}

	/// <summary>
	/// Called from ServerResult once a spin reply has its result, winAmount and winRow stored. It
	/// clears the last win display, gives each reel its symbols and starts the timed stop.
	/// </summary>
	public void Spin()
	{
		
		if(EffectController!=null)
		{
			EffectController.SendMessage("HideInfo",true);
		}

        // Stops the repeating win-line display from the last spin so it does not draw over the new
        // reels.
        if (IsInvoking("ShowWinLine"))
			CancelInvoke("ShowWinLine");

		for(int j=0;j<TotalReel;j++)
		{
			reels[j].SendMessage("StopAnimation");
		}

		
		if(freeSpin>0)
		{
			
			if(MainController.Instance().CurrentLanguage == MainController.Language.English)
			{
				InfoController.ChangeText(freeSpin+" Free Spin remaining.");
			}
			else
			{
				InfoController.ChangeText("免费回合剩 "+freeSpin+" 轮");
			}
		}
		else
		{
			if(MainController.Instance().CurrentLanguage == MainController.Language.English)
			{
				InfoController.ChangeText("~Good Luck~");
			}
			else
			{
				InfoController.ChangeText("~祝您好运~");
			}
		}

		if(SourceSpin!=null)
		{
			SourceSpin.volume = 1f;
			SourceSpin.Play();
		}

		

		if(!ButtonFreeSpin.activeSelf)
		{
			TextFadeIn();
		}

		if(freeSpin==0){
			FreeSpinMode(false);
		}

		PayLineController.ShowBetLine(currentLine);
		PayLineController.HideBetLine();

		// split result by ','
		string[] resultList = result.Split(',');

		// Reel i takes codes i, i+TotalReel, i+2*TotalReel, and so on. With 5 reels and 3 rows,
		// reel 1 reads indexes 1, 6 and 11. Insert(0) puts the last row first, so its list is
		// [code 11, code 6, code 1]. The result string needs at least TotalReel*TotalRow entries.
		for(int i=0;i<TotalReel; i++)
		{
			List<int> singleResult = new List<int>();

			for(int x=0;x<TotalRow;x++)
			{
				int n = i + (TotalReel*x);
				singleResult.Insert(0,ConvertToNum(resultList[n]));
			}

			reels[i].GetComponent<SlotMachineReelControllerv2>().AssignResult(i,singleResult);


		}

		spinning = true;

		StartCoroutine("StopSpin");

		

	}

	/// <summary>
	/// Started by name in Spin, so the running coroutine can be found by that name.
	/// </summary>
	IEnumerator StopSpin()
	{
		yield return new WaitForSeconds(StopSpinTimer);
		StartCoroutine(ManualStop());
	}


	/// <summary>
	/// Fades the spin sound out while the reels stop one at a time from left to right, then waits
	/// half a second before CheckWin.
	/// </summary>
	IEnumerator ManualStop()
	{

		

		middleEnable = false;
		ButtonStopSpin.SetActive(false);

		// Takes SourceSpin's volume to 0; Spin sets it back to 1 before playing again.
		iTween.AudioTo(gameObject,iTween.Hash(
			"audiosource",SourceSpin,
			"volume",0,
			"easetype","linear"));

		for(int i=0;i<TotalReel;i++)
		{

			reels[i].GetComponent<SlotMachineReelControllerv2>().StopReelSpin();
			yield return new WaitForSeconds(StopInterval);

		}

		yield return new WaitForSeconds(0.5f);
		StartCoroutine(CheckWin());
	}

	/// <summary>
	/// Handles both a cash win and a newly given free spin, then always unlocks spinning and calls
	/// AfterEffect.
	/// </summary>
	IEnumerator CheckWin()
	{
		yield return new WaitForSeconds(0.25f);

		// Free spins are new if freeSpin is positive and the free-spin button is not yet showing;
		// either case needs the list of winning lines.
		if(winAmount>0||(freeSpin>0&&!ButtonFreeSpin.activeSelf))
		{
			lineResult = winRow.Split(',');

			PayLineController.HideBetLineWithNumber();

			currentLineIndex = 0;

		}

		if(winAmount>0)
		{
			print ("Win "+winAmount);

			if(EffectController!=null)
			{
				// The count-up lasts 0.8 seconds per winning line, so 3 lines give 2.4 seconds.
				EffectController.SendMessage("WinCredit",new object[]{winAmount,lineResult.Length*0.8f});
			}

			yield return new WaitForSeconds(0.1f);

			print ("win amount : "+winAmount);
			TextWin.text = winAmount.ToString("f2");

			currentLineIndex = 0;


			// Cycles through the winning lines every AnimationInterval seconds until Spin or
			// AddLine cancels it.
			InvokeRepeating("ShowWinLine",0f,AnimationInterval);

			yield return new WaitForSeconds(0.5f);


		}
		else if(freeSpin>0&&!ButtonFreeSpin.activeSelf)
		{
			// Shows the free-spin button and effect for 2 seconds, then hides the effect.
			print ("win free spin");
			FreeSpinMode(true);
			if(WinFreeSpinClip!=null)
				GetComponent<AudioSource>().PlayOneShot(WinFreeSpinClip);

			if(EffectController!=null)
			{
				
				EffectController.SetActive(true);
				EffectController.SendMessage("WinFreeSpin");
			}

			yield return new WaitForSeconds(2f);

			if(EffectController!=null)
			{
				EffectController.SendMessage("HideFreeSpin");
			}

		}
		

		// Clearing spinning here is what allows PlaceBet to take the next bet.
		spinning = false;

		middleEnable = true;

		AfterEffect();

		if(EffectController!=null)
		{
			EffectController.SendMessage("HideInfo",false);
		}


	}

	/// <summary>
	/// Shows the win summary, restores the spin buttons and the balances from MainController.
	/// SlotMachineEffect also calls it through instance.
	/// </summary>
	public void AfterEffect()
	{
		
		string info = string.Empty;
		if(winAmount>0)
		{
			if(MainController.Instance().CurrentLanguage == MainController.Language.English)
			{
				info = info + "Win Line : "+winRow +". \n Win Amount : "+winAmount+" .";
			}
			else
			{
				info = info + "赢 ： "+winRow +". \n总额 ： "+winAmount+" .";
			}
		}

		if(freeSpin>0&&!ButtonFreeSpin.activeSelf)
		{
			FreeSpinMode(true);
		}

		InfoController.ChangeText(info);


		ButtonSpin.SetActive(true);
		ButtonStopSpin.SetActive(false);

		TextBalance.text = MainController.Instance().balance.ToString("f2");
		TextBalance2.text = MainController.Instance().balance2.ToString("f2");


		// Auto-spin loop: each finished spin places the next bet.
		if(autoSpin)
		{
			PlaceBet();
		}
	}

	/// <summary>
	/// Tweens 0 to 1 in 0.2 s and then TextFadeOut tweens 1 to 0 in 0.5 s after a 2 s delay,
	/// passing each value to TextAlpha.
	/// </summary>
	void TextFadeIn()
	{
		iTween.ValueTo(gameObject,iTween.Hash(
			"from",0,
			"to",1,
			"time",0.2f,
			"easetype","linear",
			"onupdate","TextAlpha",
			"oncomplete","TextFadeOut")
		);
	}

	void TextFadeOut()
	{
		iTween.ValueTo(gameObject,iTween.Hash(
			"delay",2,
			"from",1,
			"to",0,
			"time",0.5f,
			"easetype","linear",
			"onupdate","TextAlpha")
		);
	}

	void TextAlpha(float v)
	{
	}

	void GotWin()
	{

	}


	/// <summary>
	/// Wraps back to the first winning line after the last, so the lines repeat in order.
	/// CheckWinRow expects the 1-based number.
	/// </summary>
	void ShowWinLine()
	{
		if(currentLineIndex==lineResult.Length)
			currentLineIndex = 0;
		
		PayLineController.ShowWinLine(int.Parse(lineResult[currentLineIndex]));
		CheckWinRow(int.Parse(lineResult[currentLineIndex]));
		currentLineIndex++;
	}

	public void ManualStopTest()
	{
	}


	/// <summary>
	/// On Android, the Escape key leaves the game through ExitGame.
	/// </summary>
	void Update () {

		if(Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				ExitGame();
			}
		}
		
	}

	/// <summary>
	/// ExitResult handles the reply, removes its callback and loads the game content scene.
	/// </summary>
	public void ExitGame()
	{
		
		if(LoadingController.Instance())
		{
			LoadingController.Instance().ShowLoading();
		}
		SlotMachineApiController.myCallback += ExitResult;
		SlotMachineApiController.ExitGame(MainController.Instance().ssid,MainController.Instance().username,GameID);
	}

	public void DisplayPayTable(bool open)
	{
		PayTable.SetActive(open);
			

		if(open)
		{
			PayTable.SendMessage("Open");

			// Opening the pay table ends auto-spin, and tells EffectController to stop its
			// auto-spin animation.
			if(autoSpin)
			{
				ToggleAutoSpin();

			}
		}
	}

	/// <summary>
	/// Ignored during auto-spin. A positive step plays the add sound and zero or less plays the
	/// remove sound.
	/// </summary>
	public void AddLine(int i)
	{
		if(autoSpin)
			return;

		
		if(IsInvoking("ShowWinLine"))
			CancelInvoke("ShowWinLine");


		if(i>0)
		{
			if(AddLineClip!=null)
			{
				GetComponent<AudioSource>().PlayOneShot(AddLineClip);
			}
		}
		else
		{
			if(RemoveLineClip!=null)
			{
				GetComponent<AudioSource>().PlayOneShot(RemoveLineClip);
			}
		}


		// The result is clamped to 1..MaxLine. Examples: 28 + 5 gives 30 when MaxLine is 30, and 2
		// - 5 gives 1.
		if(currentLine+i>=MaxLine)
		{
			currentLine = MaxLine;
		}
		else if(currentLine+i<=1)
		{
			currentLine = 1;
		}
		else
		{
			currentLine+=i;
		}

		ComputeTotalBet();
	}

	/// <summary>
	/// Same pattern as AddLine, for the bet per line within MinBetPerLine..MaxBetPerLine.
	/// </summary>
	public void AddBet(float i)
	{
		if(autoSpin)
			return;

		if(i>0)
		{
			if(AddBetClip!=null)
			{
				GetComponent<AudioSource>().PlayOneShot(AddBetClip);
			}
		}
		else
		{
			if(RemoveBetClip!=null)
			{
				GetComponent<AudioSource>().PlayOneShot(RemoveBetClip);
			}
		}


		// With bounds 0.1 to 5, 4.8 + 0.5 gives 5 and 0.3 - 0.5 gives 0.1.
		if(currentBet+i>=MaxBetPerLine)
		{
			currentBet = MaxBetPerLine;
		}
		else if(currentBet+i<=MinBetPerLine)
		{
			currentBet = MinBetPerLine;
		}
		else
		{
			currentBet+=i;
		}

		ComputeTotalBet();
	}

	/// <summary>
	/// Sets both the maximum lines and the maximum bet per line, except during auto-spin or while
	/// free spins remain.
	/// </summary>
	public void MaxBet()
	{
		if(autoSpin)
			return;

		if(freeSpin==0)
		{
			currentBet = MaxBetPerLine;
			currentLine = MaxLine;

			ComputeTotalBet();
		}
	}

	/// <summary>
	/// Handles every GetResult reply. The order matters: a connection failure, a dead game or a
	/// kick ends handling early; the balances, free spins and jackpot are then updated; and the
	/// reply either restores state or starts Spin.
	/// </summary>
	public void ServerResult(string reply)
	{
		if(LoadingController.Instance())
		{
			LoadingController.Instance().HideLoading();
		}
		
		// Done before any return, so a later request does not also fire this handler for the wrong
		// reply.
		SlotMachineApiController.myCallback -= ServerResult;
		
		// Transport failure: the spin state and the balances shown are reset so the player can try
		// again.
		if(reply.IndexOf("connectionfail")>-1)
		{
			spinning = false;
			middleEnable = true;
			TextBalance.text = MainController.Instance().balance.ToString("f2");
			TextBalance2.text = MainController.Instance().balance2.ToString("f2");
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}
		
		bool success = true;
		bool isHistory = false;
		
		Dictionary<string, object> dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(reply);
		
		if(dict.ContainsKey("slotArcadeResult"))
		{
			print(dict["slotArcadeResult"]);
			
			// The slotArcadeResult value is itself JSON, so it is parsed again into string pairs.
			Dictionary<string,string> resultDict = 
				Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>
					(dict["slotArcadeResult"].ToString());
			
			// A die value of 1 shows an error and leaves for the game content scene.
			if(resultDict["die"]!=null)
			{
				if(int.Parse(resultDict["die"])==1)
				{
					print("the game is dead!");
					ErrorNoticeController.Instance.DisplayError("Game is offline.");
					UnityEngine.Application.LoadLevelAsync("GameContent_"+MainController.Project);
					
					return;
				}
			}
			
			
			if(resultDict.ContainsKey("error"))
			{
				if(resultDict["error"]!=null)
				{
					print(resultDict["error"]);
					ErrorNoticeController.Instance.DisplayError(resultDict["error"]);
					spinning = false;
					TextBalance.text = MainController.Instance().balance.ToString("f2");
					TextBalance2.text = MainController.Instance().balance2.ToString("f2");
					
					success = false;
				}
			}
			
			// A kick value of 1 shows kickMsg, or a default text if kickMsg is empty, and returns
			// to the login scene.
			if(resultDict["kick"]!=null)
			{
				if(int.Parse(resultDict["kick"])==1)
				{
					print("Kick!");
					if(resultDict["kickMsg"]!=null)
					{
						if(resultDict["kickMsg"].Length==0)
						{
							ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
						}
						else
						{
							ErrorNoticeController.Instance.DisplayError(resultDict["kickMsg"]);
						}
						
					}
					
					UnityEngine.Application.LoadLevelAsync("Login_"+MainController.Project);
					
					return;
				}
			}
			
			// A reply without a displayresult value is treated as a state restore, not a spin.
			if(resultDict.ContainsKey("displayresult"))
			{
				if(resultDict["displayresult"]!=null)
				{
					result = resultDict["displayresult"];
				}
				else
				{
					isHistory = true;
				}
			}
			else
			{
				isHistory = true;
				
				print("result not found!");
			}
			
			if(resultDict.ContainsKey("freespin"))
			{
				if(resultDict["freespin"]!=null)
				{
					freeSpin = int.Parse(resultDict["freespin"]);
				}
				else
				{
					freeSpin = 0;
				}
			}
			else
			{
				print("freespin not found!");
				freeSpin = 0;
			}
			
			// InvariantCulture makes the parse read a dot as the decimal point on every device
			// locale.
			if(resultDict["playernewbalance"]!=null)
			{
				MainController.Instance().balance = double.Parse(resultDict["playernewbalance"], CultureInfo.InvariantCulture);
			}
			else
			{
				print("playernewbalance not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
			}
			if(resultDict["playernewcredit"]!=null)
			{
				MainController.Instance().balance2 = double.Parse(resultDict["playernewcredit"], CultureInfo.InvariantCulture);
			}
			else
			{
				print("playernewcredit not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
			}
			
			// A differing request id is only logged; the reply is still used.
			if(resultDict["requestid"]!=null)
			{
				if(!MainController.IsSameRequestID(resultDict["requestid"]))
				{
					print("different request id");
				}
			}
			
			if(resultDict["jackpot"]!=null)
			{
				TextJackpot.text = resultDict["jackpot"];
			}
			else
			{
				print("jackpot not found!");
				TextJackpot.text = "0";
			}
			// Restore path: if free spins remain, the server's bet lines are restored and
			// free-spin mode is shown; then input is re-enabled.
			if(isHistory)
			{
				EventSystem.SetActive(true);
				if(freeSpin>0)
				{
					if(resultDict["betlines"]!=null)
					{
						currentLine = int.Parse(resultDict["betlines"]);
						ComputeTotalBet();
					}
					else
					{
						print ("betlines not found!");
						ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
					}
					
					
					if(MainController.Instance().CurrentLanguage == MainController.Language.English)
					{
						InfoController.ChangeText("You have "+freeSpin+" Free Spin remaining.");
					}
					else
					{
						InfoController.ChangeText("您还剩下 "+freeSpin+" 轮免费回合");
					}
					
					
					FreeSpinMode(true);
					TextBalance.text = MainController.Instance().balance.ToString("f2");
					TextBalance2.text = MainController.Instance().balance2.ToString("f2");
				}
				else
				{
					FreeSpinMode(false);
				}
				
				print ("get history completed");
				
				if(LoadingController.Instance())
				{
					LoadingController.Instance().HideLoading();
				}
				
				if(EffectController!=null)
				{
					EffectController.SendMessage("HideInfo",false);
				}

				middleEnable = true;
			}
			else
			{
				// Spin path: the win amount and winning lines must be stored before Spin and
				// CheckWin read them.
				if(resultDict["winamt"]!=null)
				{
					winAmount = float.Parse(resultDict["winamt"], CultureInfo.InvariantCulture);
				}
				else
				{
					print("winamt not found!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
				}
				if(resultDict["winrow"]!=null)
				{
					winRow = resultDict["winrow"];
				}
				else
				{
					print("winrow not found!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
				}
				
				Spin();
			}
		}
	}

	/// <summary>
	/// Free-spin mode swaps the spin button for the free-spin button and hides all ValueMod
	/// objects; normal mode does the reverse.
	/// </summary>
	void FreeSpinMode(bool free)
	{
		if(free)
		{
			ButtonSpin.SetActive(false);
			ButtonFreeSpin.SetActive(true);

			foreach(GameObject valueMod in valueMods)
			{
				valueMod.SetActive(false);
			}

		}
		else
		{
			ButtonSpin.SetActive(true);
			ButtonFreeSpin.SetActive(false);

			foreach(GameObject valueMod in valueMods)
			{
				valueMod.SetActive(true);
			}
		}
	}

	IEnumerator DelayStopAfterSpin()
	{
		yield return new WaitForSeconds(2.5f);
		DisplayResult();

	}

	public void DisplayResult()
	{

	}

	/// <summary>
	/// The bet shows one decimal place and the total two, so 0.5 on 30 lines shows 0.5 and 15.00.
	/// </summary>
	void ComputeTotalBet()
	{
		PayLineController.ShowBetLine(currentLine);
		TextTotalLine.text = currentLine.ToString();
		TextBet.text = currentBet.ToString("f1");
		TextTotalBet.text = (currentBet*currentLine).ToString("f2");
	}

	/// <summary>
	/// Unsubscribes before loading the scene so this handler does not run on a later reply.
	/// </summary>
	public void ExitResult(string s)
	{
		SlotMachineApiController.myCallback -= ExitResult;

		UnityEngine.Application.LoadLevelAsync("GameContent_"+MainController.Project);
	}

	/// <summary>
	/// Creates TotalReel reels under ReelHolder in order; index i in reels is reel i in the result
	/// layout.
	/// </summary>
	void InitReel()
	{
		reels = new List<GameObject>();
		for(int i=0;i<TotalReel;i++)
		{
			reels.Add(GameObject.Instantiate(ReelPrefab));
			reels[i].transform.SetParent(ReelHolder.transform);
			// SetParent keeps the world transform, which can change local scale, so it is set back
			// to 1.
			reels[i].transform.localScale = new Vector3(1,1,1);
		}
	}
	
	/// <summary>
	/// Turns a server symbol code into the icon index the reels use: the letters give 0 to 9,
	/// Scatter gives 10, Wild gives 11, and anything else gives -1.
	/// </summary>
	public int ConvertToNum(string s)
	{
		int result = -1;
		switch(s)
		{
		case "E":
			result = 7;
			break;
		case "F":
			result = 2;
			break;
		case "I":
			result = 5;
			break;
		case "J":
			result = 0;
			break;
		case "C":
			result = 8;
			break;
		case "D":
			result = 3;
			break;
		case "G":
			result = 6;
			break;
		case "H":
			result = 1;
			break;
		case "A":
			result = 9;
			break;
		case "B":
			result = 4;
			break;
		case "Scatter":
			result = 10;
			break;
		case "Wild":
			result = 11;
			break;
		}
		return result;
	}
	
	/// <summary>
	/// Inverse of ConvertToNum; an index outside 0 to 11 gives an empty string.
	/// </summary>
	public string ConvertToString(int i)
	{
		string result = string.Empty;
		switch(i)
		{
		case 0:
			result = "J";
			break;
		case 1:
			result = "H";
			break;
		case 2:
			result = "F";
			break;
		case 3:
			result = "D";
			break;
		case 4:
			result = "B";
			break;
		case 5:
			result = "I";
			break;
		case 6:
			result = "G";
			break;
		case 7:
			result = "E";
			break;
		case 8:
			result = "C";
			break;
		case 9:
			result = "A";
			break;
		case 10:
			result = "Scatter";
			break;
		case 11:
			result = "Wild";
			break;
			
		}
		return result;
	}
	
	/// <summary>
	/// Smallest count of a symbol, wilds included, that CheckWinRow treats as a win. Indexes 0, 4
	/// and 8 need 2, the others up to 10 need 3, and any other index gives -1.
	/// </summary>
	public int MinIconToWin (int i)
	{
		int result = -1;
		switch(i)
		{
		case 0:
			result = 2;
			break;
		case 1:
			result = 3;
			break;
		case 2:
			result = 3;
			break;
		case 3:
			result = 3;
			break;
		case 4:
			result = 2;
			break;
		case 5:
			result = 3;
			break;
		case 6:
			result = 3;
			break;
		case 7:
			result = 3;
			break;
		case 8:
			result = 2;
			break;
		case 9:
			result = 3;
			break;
		case 10:
			result = 3;
			break;
		
		}
		return result;
	}
	
	/// <summary>
	/// Animates the icons of one winning line. It counts each symbol on the line, adds the wild
	/// count to every symbol, and animates symbols that reach MinIconToWin.
	/// </summary>
	void CheckWinRow(int i)
	{
		// Win line numbers are 1-based, while SlotLine is 0-based.
		i--;
		Dictionary<int,int> iconCount = new Dictionary<int, int>();
		int wildcount = 0;
		// PositionLine gives one row index per reel, left to right, into each reel's result list.
		string[] line = LineManager.SlotLine[i].PositionLine.Split(',');
		for(int x=0;x<line.Length;x++)
		{
			int iconResult = reels[x].GetComponent<SlotMachineReelControllerv2>().result[int.Parse(line[x])];
			if(iconCount.ContainsKey(iconResult))
			{
				iconCount[iconResult] = iconCount[iconResult]+1;
				
			}
			else
			{
				iconCount[iconResult] = 1;	
			}
			
			// Wild is icon 11; each wild counts toward every symbol on the line.
			if(iconResult == 11)
			{
				wildcount++;
			}
			
			reels[x].GetComponent<SlotMachineReelControllerv2>().StopAnimation();
			
		}
		
		
		// Example: icons [3, 11, 3, 5, 7] give one wild. Icon 3 has 2 + 1 = 3, which meets
		// MinIconToWin(3) = 3. Icon 5 has 1 + 1 = 2, which is short of 3.
		foreach(KeyValuePair<int,int> entry in iconCount)
		{
			if(MinIconToWin(entry.Key)<=(entry.Value+wildcount))
			{
				// Animates from the leftmost reel and stops at the first icon that is neither this
				// symbol nor wild; in the example, reels 0 to 2 animate.
				for(int x=0;x<line.Length;x++)
				{
					if(reels[x].GetComponent<SlotMachineReelControllerv2>().result[int.Parse(line[x])]==entry.Key||
					   reels[x].GetComponent<SlotMachineReelControllerv2>().result[int.Parse(line[x])]==11)
					{
						// ReelIconRef is indexed one position ahead of the result list.
						reels[x].GetComponent<SlotMachineReelControllerv2>().ReelIconRef[int.Parse(line[x])+1].GetComponent<SlotMachineReelIconController>().PlayAnimation();
					}
					else
					{
						break;
					}
					
				}
				
				
			}
			
		}
	}

}
