/*
 * Runs one slot machine screen: it builds the reels, tracks lines and bet per line, sends spin
 * requests, and turns server replies into reel results, balance, free spins and win-line displays.
 * A spin goes from Spin to GetResultFromServer to ServerResult, which rolls the reels and starts
 * DelayStopAfterSpin. That coroutine, or ManualStopSpin, calls DisplayResult to give each reel its
 * column. SpinDone then starts ComputeResult, which shows wins, cycles win lines through
 * ShowWinLine and, in auto mode, spins again. The spinning flag, freeSpin, currentLine and
 * currentBet are shared by all these steps and gate the bet controls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine.UI;

public class SlotMachineMainController : MonoBehaviour {
	public int TotalReel = 5;
	public int TotalRow = 3;
	public int MaxIcon = 8;
	
	public int MaxLine = 15;
	public int MaxBetPerLine = 10;
	
	
	public float MaxReelSpinSpeed = 1000f;
	public float MinReelSpinSpeed = 300f;
	
	
	
	public const string SLOTID = "17";
	
	/// <summary>
	/// Set in Awake, so Instance() returns whichever controller woke last.
	/// </summary>
	private static SlotMachineMainController instance;
	
    public int GameID;
    public GameObject EffectController;
	public Text TextTotalBet;
	public Text TextTotalLine;
	public Text TextBet;
	public Text TextBalance;
	public Text TextWin;
	public Text TextInfo;
    public Text TextJackpot;
    public Text TextTotalFreeSpin;
	public GameObject ButtonSpin;
	public GameObject ButtonStopSpin;
	public GameObject ButtonFreeSpin;
	public GameObject ButtonAutoSpin;
	public GameObject ButtonCenter;
	public GameObject PayTable;
	public AudioClip BGM;
    public AudioClip AddLineClip;
    public AudioClip RemoveLineClip;
    public AudioClip AddBetClip;
    public AudioClip RemoveBetClip;
    public AudioClip SpinningClip;
    public AudioClip ViewPayClip;
    public AudioClip WinClip;
    public AudioClip WinFreeSpinClip;
    public AudioClip JackpotClip;
	
	
	public RectTransform BackgroundCanvas;
	public GameObject ReelHolder;
	public GameObject ReelPrefab;
	public GameObject ReelIconPrefab;
	
	public SlotMachineLineController LineController;
	
	/// <summary>
	/// One reel object per column, left to right, filled by AddReel.
	/// </summary>
	private List<GameObject> ReelList;
	/// <summary>
	/// Objects tagged ValueMod; they are hidden in free spin mode and shown again in normal mode.
	/// </summary>
	private GameObject[] valueMods;
	
	private bool spinning = false;
	
	private int freeSpin = 0;
	
	private int currentLine;
	private int currentBet;
	
	/// <summary>
	/// Comma-separated icon codes for the last spin, listed row by row; see DisplayResult.
	/// </summary>
	private string result;
	private float winAmount;
	/// <summary>
	/// Comma-separated winning line numbers; an empty string means no win.
	/// </summary>
	private string winRow;
	
	private bool autoSpin = false;
	
	private float jackpot;
	
	private AudioSource SpinAudioSource;
	
	/// <summary>
	/// Win line numbers parsed from winRow; currentLineIndex is the next one that ShowWinLine
	/// highlights.
	/// </summary>
	private string[] lineResult;
	private int currentLineIndex = 0;
	
	public static SlotMachineMainController Instance()
	{
		return instance;
	}

	private void Awake()
	{
		instance = this;
	}
	
	private void Start()
	{
		spinning = false;
		autoSpin = false;
		
		ReelList = new List<GameObject>();
		
		AddReel();
		// Starts at max lines and max bet per line.
		Reset();
		
		valueMods = GameObject.FindGameObjectsWithTag ("ValueMod");
		
		ButtonSpin.SetActive(true);
		ButtonStopSpin.SetActive(false);
		ButtonFreeSpin.SetActive(false);
		
        for(int i = 1; i <= MaxLine ; i++)
        {
            LineController.ShowLine(true,i);
        }
        // Passing false forces auto spin off and greys its button.
        SetAutoSpin(false);
		
		PayTable.SetActive(false);
		
		TextWin.text = "0";
		
		if(MainController.Instance().CurrentLanguage == MainController.Language.English)
		{
			TextInfo.text = "Welcome!";
		}
		else
		{
			TextInfo.text = "欢迎！";
		}
		
		// A separate source, so ManualStopSpin can fade the spin loop without touching the main
		// AudioSource.
		SpinAudioSource = new GameObject("SpinAudioSource").AddComponent<AudioSource>();
		
		SpinAudioSource.playOnAwake = false;
		SpinAudioSource.clip = SpinningClip;
		
		// This first request sends zero lines and zero stake. ServerResult treats a reply without
		// displayresult as restored state, such as unfinished free spins, rather than as a spin.
		SlotMachineApiController.myCallback += ServerResult;
		
		SlotMachineApiController.Instance().GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 0, SLOTID, ( freeSpin > 0 ? 1 : 0), MainController.GenerateRequestID(), MainController.Instance().gameid, 0, 0f);
	}
	
	public void ButtonCenterPressed()
	{
		// The center button spins when idle and stops the reels early while they spin.
		if(!spinning)
		{
			Spin();
		}
		else
		{
			ManualStopSpin();
		}
	}
	
	public void ExitGame()
	{
        if(LoadingController.Instance())
            LoadingController.Instance().ShowLoading();
        // The handler removes itself when the reply arrives.
        SlotMachineApiController.myCallback += ExitResult;
        SlotMachineApiController.ExitGame(MainController.Instance().ssid, MainController.Instance().username, GameID);
	}

	
	//reel control
	#region
	public void SetAutoSpin(bool auto)
	{
		// Passing true toggles the current state; false always turns auto spin off. Turning it on
		// also starts a spin at once.
		if(auto)
		{
			autoSpin = !autoSpin;
		}
		else
		{
			autoSpin = auto;
		}
		
		if(autoSpin)
		{
			Spin();
			
			if(ButtonAutoSpin.GetComponent<Image>())
				ButtonAutoSpin.GetComponent<Image>().color = new Color(1f,1f,1f);
			
			if(EffectController != null)
			{
				EffectController.SendMessage("AutoSpinAnimate",true);
			}
		}
		else
		{
			if(ButtonAutoSpin.GetComponent<Image>())
				ButtonAutoSpin.GetComponent<Image>().color = new Color(0.5f,0.5f,0.5f);
			
			if(EffectController != null)
			{
				EffectController.SendMessage("AutoSpinAnimate",false);
			}
		}
	}
	
	public void DisplayPayTable(bool open)
	{
		PayTable.SetActive(open);
		
		if(open)
		{	
			// Opening the pay table cancels auto spin.
			if(autoSpin)
			{
				SetAutoSpin(false);
				
			}
			GetComponent<AudioSource>().PlayOneShot(ViewPayClip);
			PayTable.GetComponent<SlotMachineGuideController>().Open();
		}
	}
	#endregion

	public void ExitResult(string reply)
	{
		SlotMachineApiController.myCallback -= ExitResult;
		// On a connection failure the player is still sent back to the game content scene.
		if(reply.IndexOf("connectionfail") > -1)//check if cannot connect
		{
			Application.LoadLevelAsync("GameContent_" + MainController.Project);
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}
		Dictionary<string,object> _Jsons = JsonConvert.DeserializeObject<Dictionary<string,object>>(reply);
		
		if(_Jsons.ContainsKey("auth"))
		{
			print(_Jsons["auth"]);
			var result = JsonConvert.DeserializeObject<Dictionary<string,string>>(_Jsons["auth"].ToString());
			
            // A kick sends the player to the login scene and skips the rest of this method.
            if(result.ContainsKey("kick") && int.Parse(result["kick"]) == 1)
            {
                if(result["kickMsg"] == null || result["kickMsg"] == string.Empty)
                {
                    print("Kick reason not specify!");
                    ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
                }
                else
                {
                    print(result["kickMsg"]);
                    ErrorNoticeController.Instance.DisplayError(result["kickMsg"]);
                }
                Application.LoadLevelAsync("Login_" + MainController.Project);
                return;
            }
			
			// die and error only show messages; the method goes on and still loads the game
			// content scene.
			if(result.ContainsKey("die") && result["die"] != null && result["die"] != string.Empty && int.Parse(result["die"]) == 1)
			{
				print("Game is dead!");
				ErrorNoticeController.Instance.DisplayError("Game is offline");
			}
			
			if(result.ContainsKey("error") && result["error"] != null )
			{
				print(result["error"]);
				ErrorNoticeController.Instance.DisplayError(result["error"]);
			}
			
			// Player id, currency and username from the reply are stored on MainController before
			// the scene changes.
			if(result.ContainsKey("playerid"))
			{
				MainController.Instance().playerid = result["playerid"];
			}
			else
			{
				print ("player id not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
			
            if(result.ContainsKey("ucurrency"))
            {
                MainController.Instance().ucurrency = result["ucurrency"];
            }
            else
            {
                print ("currency not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
            
            if(result.ContainsKey("username"))
            {
                MainController.Instance().username = result["username"];
            }
            else
            {
                print ("username not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
		}
		
		Application.LoadLevelAsync("GameContent_" + MainController.Project);
	}
	
	
	#region Setup
	public void AddLine(int i)
	{
		// Any change to lines stops the win-line cycle.
		if(IsInvoking("ShowWinLine"))
		{
			CancelInvoke("ShowWinLine");
		}
		
		if(spinning)
			return;
		
		// The new line count must stay in 1..MaxLine, and a raise must keep the total bet strictly
		// below the balance (e.g. a raise to bet 2, 10 lines, balance 20 is refused); a lowering
		// passes the balance test.
		if(currentLine + i > 0 && currentLine + i <= MaxLine && (i < 0 || (currentBet * (currentLine + i)) < MainController.Instance().balance) )
		{
			if(i > 0)
			{
				GetComponent<AudioSource>().PlayOneShot(AddLineClip);
			}
			else
			{
				GetComponent<AudioSource>().PlayOneShot(RemoveLineClip);
			}
			
			for(int c = 1; c <= MaxLine; c++)
			{
				if( c <= (currentLine + i))
				{
					LineController.ShowLine(true,c);
				}
				else
				{
					LineController.ShowLine(false,c);
				}
			}
			
			// Changing lines or bet turns auto spin off.
			if(autoSpin)
			{
				SetAutoSpin(false);
			}
			
			currentLine += i;
			
			ComputeTotalBet();
		}
	}
	
	public void AddBet(int i)
	{
		if(IsInvoking("ShowWinLine"))
		{
			CancelInvoke("ShowWinLine");
		}
		
		if(spinning)
			return;
		
		// Same rule as lines: bet per line in 1..MaxBetPerLine, and after a raise the total
		// strictly below the balance; a lowering passes the balance test.
		if(currentBet + i > 0 && currentBet + i <= MaxBetPerLine && (i < 0 || ((currentBet + i) * currentLine) < MainController.Instance().balance) )
		{
			currentBet += i;
			
			if(autoSpin)
			{
				SetAutoSpin(false);
			}
			
			if(i > 0)
			{
				GetComponent<AudioSource>().PlayOneShot(AddBetClip);
			}
			else
			{
				GetComponent<AudioSource>().PlayOneShot(RemoveBetClip);
			}
			
			ComputeTotalBet();
		}	
	}
	
	public void MaxBet()
	{
		if(IsInvoking("ShowWinLine"))
		{
			CancelInvoke("ShowWinLine");
		}
		
		if(spinning)
			return;
		
		// Unlike AddBet, equality passes here: 15 lines at 10 needs a balance of at least 150.
		if(MainController.Instance().balance - (MaxLine * MaxBetPerLine) < 0)
		{
			return;
		}
		
		for(int c = 1; c <= MaxLine; c++)
		{
			LineController.ShowLine(true,c);
		}
		
		currentBet = MaxBetPerLine;
		currentLine = MaxLine;
		
		ComputeTotalBet();
	}
	#endregion
	
		
	public void DisplayResult()
	{
		// Cancels any pending DelayStopAfterSpin timer before the reels are given their results.
		StopCoroutine("DelayStopAfterSpin");
		
		string[] resultIcons = result.Split(new char[1]{','});
		
        for(int i = 0; i < TotalReel; i++)
        {
            List<int> reelResult = new List<int>();
            for(int j = 0; j < TotalRow; j++)
            {
                // Cells are listed row by row, so reel i, row j is entry i + TotalReel * j. With 5
                // reels, reel 2 row 1 is entry 7.
                int cell = i + (TotalReel * j);
                // Inserting at 0 reverses each column, so the last row comes first in the list
                // passed to the reel.
                reelResult.Insert(0, Instance().ConvertToNum(resultIcons[cell]));
            }
            
            ReelList[i].GetComponent<SlotMachineReelController>().SetReelResult(reelResult,i);
        }
	}

	
	//reel spin
	#region
	public void Spin()
	{
		if(!spinning)
		{
			// Set before the balance check and cleared again if credit is short.
			spinning = true;
			
			CancelInvoke("ShowWinLine");
			
			// The stake is currentBet * currentLine: 10 lines at 2 needs a balance of at least 20.
			if(MainController.Instance().balance < (currentBet * currentLine))
			{
				//display out of credit
				ErrorNoticeController.Instance.DisplayError("You don't have enough credit to play.");
				spinning = false;
				
				if(autoSpin)
				{
					SetAutoSpin(false);
				}
				
				return;
			}
			
			// While the reels spin, numbers for the bet lines are shown and all line indicators
			// are hidden.
			for(int c = 1; c <= currentLine; c++)
			{
				LineController.ShowLine(true,c);
			}
			
			for(int c = 1; c <= MaxLine; c++)
			{
				LineController.ShowOnlyLine(false,c);
			}
			
			//temp disable the spin function
			ButtonCenter.GetComponent<Button>().interactable = false;
			
			// ServerResult re-enables the center button on failure; DelayStopAfterSpin re-enables
			// it once the reels roll.
			GetResultFromServer();
		}
	}
	
	public void SpinDone()
	{
		StartCoroutine("ComputeResult");
	}
	
	private void ShowWinLine()
	{
		// Called every 0.5 s by InvokeRepeating. With lineResult ["3","7"], the first call hides 7
		// and shows 3, and the second hides 3 and shows 7. The third call wraps to index 0; in
		// auto mode the wrap ends the cycle and spins instead.
		if(currentLineIndex == lineResult.Length)
		{
			currentLineIndex = 0;
			
			if(autoSpin)
			{
				CancelInvoke("ShowWinLine");
				Spin();
				return;
			}
		}
		if(currentLineIndex == 0)
		{
			// At index 0, the line shown before is the last one in the list.
			LineController.ShowLine(false,int.Parse(lineResult[lineResult.Length - 1]));
		}
		else
		{
			LineController.ShowLine(false,int.Parse(lineResult[currentLineIndex - 1]));
		}
		LineController.ShowLine(true,int.Parse(lineResult[currentLineIndex]));
		currentLineIndex ++;
	}
	
	private IEnumerator ComputeResult()
	{
		// Waits one second, then shows the balance that ServerResult has already updated.
		yield return new WaitForSeconds(1f);
		
		TextBalance.text = MainController.Instance().balance.ToString("f2");
		spinning = false;
		
		// Announced only when free spins are first awarded; while the free spin button is already
		// active, later free spins skip this.
		if(freeSpin > 0 && ButtonFreeSpin.activeSelf == false)
		{
			GetComponent<AudioSource>().PlayOneShot(WinFreeSpinClip);
			
			if(MainController.Instance().CurrentLanguage == MainController.Language.English)
			{
				TextInfo.text = "Congratulation! You have win " + freeSpin + " free spin!";
			}
			else
			{
				TextInfo.text = "恭喜您！ 您获得" + freeSpin +"次免费回合！";	
			}
			
			FreeSpinMode(true);
			
			if(EffectController != null)
			{
				EffectController.SendMessage("WinFreeSpin");
			}
			
			yield return new WaitForSeconds(2f);
		}
		
		if(winRow.Length >0)
		{
			print(winRow);
			
			TextWin.text = winAmount.ToString();
			
			lineResult = winRow.Split(new char[1]{','});
			currentLineIndex = 0;
			
			// All bet lines are hidden so that ShowWinLine can show winning lines one at a time.
			for(int i = 1; i<= currentLine;i++)
			{
				LineController.ShowLine(false,i);
			}
			
			GetComponent<AudioSource>().PlayOneShot(WinClip);
			
			
			if(MainController.Instance().CurrentLanguage == MainController.Language.English)
			{
				TextInfo.text = "Win Line : " + winRow;
			}
			else
			{
				TextInfo.text = "赢 ： " + winRow;
			}
			
			if(EffectController != null)
			{
				EffectController.SendMessage("WinCredit",winAmount);
			}
				
			
			// Starts the win-line cycle; in auto mode, ShowWinLine starts the next spin after one
			// full pass.
			InvokeRepeating("ShowWinLine",0f,0.5f);
			
			yield return new WaitForSeconds(1f);
		}
		else
		{
			for(int i = 1; i <= currentLine; i++)
			{
				LineController.ShowOnlyNumber(true,i);
			}
			
			if(MainController.Instance().CurrentLanguage == MainController.Language.English)
			{
				TextInfo.text = "Better luck next time  : )";	
			}
			else
			{
				TextInfo.text = "祝您下一次运气会更好";
			}
			
			// With no win, auto mode spins again at once.
			if(autoSpin)
			{
				Spin();
			}
		}
		
		// When free spins reach zero, normal mode returns. If balance minus stake is under 1
		// (balance 150 with a stake of 150 gives 0), the bet drops to 1 line at 1 and auto spin
		// stops.
		if(freeSpin == 0)
		{
			FreeSpinMode(false);
			
			if(MainController.Instance().balance - (currentLine * currentBet) < 1)
			{
				currentLine = 1;
				currentBet = 1;
				
				SetAutoSpin(false);
			}
			ComputeTotalBet();
			
		}
		
		//enable the spin function again
		ButtonCenter.GetComponent<Button>().interactable = true;
	}
	
	public void GetResultFromServer()
	{
		// During free spins the request carries the flag 1 and a stake of 0; otherwise the stake
		// is currentBet * currentLine.
		SlotMachineApiController.Instance().GetResult
            	(MainController.Instance().ssid, 
				 MainController.Instance().playerid, 
				 0, 
				 SLOTID, 
				 (freeSpin > 0 ? 1 : 0), 
				 MainController.GenerateRequestID(), 
			 	 MainController.Instance().gameid, 
				 currentLine, 
				 (freeSpin > 0 ? 0 : (currentBet * currentLine)) );
				 
		// Subscribed after the request call; ServerResult removes itself on the first reply.
		SlotMachineApiController.myCallback += ServerResult;
	}
	
	public void ServerResult(string reply)
	{
		SlotMachineApiController.myCallback -= ServerResult;
		
		// A connection failure re-enables the center button and leaves balance and reels
		// unchanged.
		if(reply.IndexOf("connectionfail") > -1)//check if cannot connect
		{
			spinning = false;
			ButtonCenter.GetComponent<Button>().interactable = true;
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}
		
		bool valid = true;
		bool FromHistory = false;
		
		Dictionary<string,object> _Jsons = JsonConvert.DeserializeObject<Dictionary<string,object>>(reply);
		
		if(_Jsons.ContainsKey("slotArcadeResult"))
		{
			print(_Jsons["slotArcadeResult"]);
			var data = JsonConvert.DeserializeObject<Dictionary<string,string>>(_Jsons["slotArcadeResult"].ToString());
			
			// die, kick and the later fields are read with the dictionary indexer, so the reply
			// must contain those keys.
			if(data["die"] != null && int.Parse(data["die"]) == 1)
			{
				print ("the game is dead!");
				ErrorNoticeController.Instance.DisplayError("Game is offline.");
				Application.LoadLevelAsync("GameContent_" + MainController.Project);
				return;
			}
			
			// An error only marks the reply invalid; the free spin, jackpot and balance fields
			// below are still applied.
			if(data.ContainsKey("error") && data["error"] != null )
			{
				print(data["error"]);
				ErrorNoticeController.Instance.DisplayError(data["error"]);
				valid = false;
			}
			
			if(data["kick"] != null && int.Parse(data["kick"]) == 1)
			{
				print ("Kick!");
				
				if(data["kickMsg"] != null )
				{
					if(data["kickMsg"].Length == 0)
					{
						ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
					}
					else
					{
						ErrorNoticeController.Instance.DisplayError(data["kickMsg"]);
					}
				}
				
				Application.LoadLevelAsync("Login_" + MainController.Project);
				return;
			}
			
			// A reply without displayresult counts as restored state: no reels roll and result
			// keeps its old value.
			if(data["displayresult"]!= null )
			{
				result = data["displayresult"];
			}
			else
			{
				FromHistory = true;
			}
			
			// freespin is the number of free spins left; a null value resets it to zero.
			if(data["freespin"] != null)
			{
				freeSpin = int.Parse(data["freespin"]);
			}
			else
			{
				freeSpin = 0;
			}
			
			if(data["jackpot"] != null)
			{
				TextJackpot.text = "$ " + data["jackpot"].ToString();
			}
			else
			{
				print ("jackpot not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
			}
			
			if(FromHistory)
			{
				// Restoring with free spins left resumes free spin mode, using the server's line
				// count.
				if(freeSpin > 0)
				{
					if(data["betlines"] != null)
					{
						currentLine = int.Parse(data["betlines"]);
						ComputeTotalBet();
					}
					else
					{
						print ("betlines not found!");
						ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
					}
					
					for(int i = 1; i<= currentLine; i++)
					{
						LineController.ShowLine(true,i);
					}
					
					if(MainController.Instance().CurrentLanguage == MainController.Language.English)
					{
						TextInfo.text += " You have " + freeSpin + " free spin remaining.";
					}
					else
					{
						TextInfo.text += "您还剩下" +  freeSpin + "次免费回合";	
					}
					FreeSpinMode(true);
					
					TextBalance.text = MainController.Instance().balance.ToString("f2");
				}
				
			}
			else
			{
				
				if(data["winamt"] != null)
				{
					winAmount = float.Parse(data["winamt"], CultureInfo.InvariantCulture);
				}
				else
				{
					print ("winamt not found!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
				}
				
				if(data["winrow"] != null)
				{
					winRow = data["winrow"];
				}
				else
				{
					print ("winrow not found!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
				}
			}
			
		
			// The new balance is stored here; ComputeResult shows it after its delay.
			if(data["playernewbalance"] != null)
			{
				MainController.Instance().balance = float.Parse(data["playernewbalance"], CultureInfo.InvariantCulture);
			}
			else
			{
				print ("playernewbalance not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
			}
			
			//check requestid again from server
			if(data["requestid"] != null && !MainController.IsSameRequestID(data["requestid"]))
			{
				print ("different request id");
			}
		}
		
		if(FromHistory)
		{
			print ("history retrieved!");
			spinning = false;
			ButtonCenter.GetComponent<Button>().interactable = true;
		}
		else if(valid)
		{
			if(MainController.Instance().CurrentLanguage == MainController.Language.English)
			{
				TextInfo.text = "~ Good Luck ~";
			}
			else
			{
				TextInfo.text = "~祝你好运~";
			}
			
			spinning = true;
			
			// Each reel is given its index to roll. DelayStopAfterSpin stops them after about 2.25
			// seconds unless ManualStopSpin does so first.
			for (int i = 0; i < ReelList.Count; i++)
			{
				ReelList[i].GetComponent<SlotMachineReelController>().Roll(i);
			}
			TextWin.text = "0";

			StartCoroutine("DelayStopAfterSpin");
		}
		else
		{
			spinning = false;
			ButtonCenter.GetComponent<Button>().interactable = true;
		}
	}
	
	#endregion
	
	private void FreeSpinMode(bool free)
	{
		// Free spin mode swaps the spin button for the free spin button and hides every ValueMod
		// object; normal mode reverses both.
		if(free)
		{
			ButtonFreeSpin.SetActive(true);
			ButtonSpin.SetActive(false);
			
			foreach(GameObject g in valueMods){
				g.SetActive(false);
			}
		}
		else
		{
			ButtonFreeSpin.SetActive(false);
			ButtonSpin.SetActive(true);
			
			foreach(GameObject g in valueMods){
				g.SetActive(true);
			}
		}
	}
	
	private IEnumerator DelayStopAfterSpin()
	{
		// The spin sound restarts at full volume because ManualStopSpin fades it to zero.
		SpinAudioSource.volume = 1f;
		SpinAudioSource.Play();
		
		// Re-enabled here so the center button can act as the stop control during the roll.
		ButtonCenter.GetComponent<Button>().interactable = true;
		if(EffectController != null)
		{
			if(ButtonFreeSpin.activeSelf)
			{	
				EffectController.SendMessage("AnimateFreeSpinButton");
			}
			else
			{
				EffectController.SendMessage("AnimateNormalSpinButton");
			}
		}
		yield return new WaitForSeconds(0.25f);
		
		ButtonStopSpin.SetActive(true);
		
		yield return new WaitForSeconds(2f);
		
		ButtonStopSpin.SetActive(false);
		DisplayResult();
	}
	
	public void ManualStopSpin()
	{
		// Stays disabled until ComputeResult finishes.
		ButtonCenter.GetComponent<Button>().interactable = false;
		// Fades the spin sound out over one second with iTween.
		iTween.AudioTo(this.gameObject,iTween.Hash("audiosource",SpinAudioSource,"volume",0f,"time",1f));
		
		StopCoroutine("DelayStopAfterSpin");
		
		ButtonStopSpin.SetActive(false);
		DisplayResult();
	}
	
	#region Methods
		
	private void Reset()
	{
		currentLine = MaxLine;
		currentBet = MaxBetPerLine;
		ComputeTotalBet();
	}
	
	private void ComputeTotalBet()
	{
		TextTotalLine.text = currentLine.ToString();
		TextBet.text = currentBet.ToString();
		TextTotalBet.text = (currentBet * currentLine).ToString();	
		// The balance shown already has the stake taken off: a balance of 200 with 15 lines at 10
		// shows 50.00.
		TextBalance.text = (MainController.Instance().balance - (currentBet * currentLine)).ToString("f2");
	}
	
	private void AddReel()
	{
		float offset = 0f;
		
		// The offset centers the reels on the holder. With 5 reels the offset is 2, so reels sit
		// at -2 to 2 widths; with 4 reels it is also 2, giving -2 to 1 widths.
		if(TotalReel % 2 != 0)
		{
			offset = (TotalReel - 1) * 0.5f;
		}
		else
		{
			offset = TotalReel * 0.5f;
		}
		
		float width = ReelHolder.GetComponent<RectTransform>().rect.width / TotalReel;
		
		for(int i = 0; i < TotalReel; i++)
	    {
	        GameObject clone = Instantiate(ReelPrefab);
	        clone.transform.SetParent(ReelHolder.transform);
	        clone.transform.localScale = new Vector3(1f,1f,1f);
		
			clone.GetComponent<RectTransform>().anchoredPosition = new Vector2(((i-offset) * width),0f);
	        clone.name = "Reel " + ( 1 + i);
	        ReelList.Add(clone);
			
			if(i == TotalReel - 1)
			{
				// Only the rightmost reel is flagged as the last reel.
				ReelList[i].GetComponent<SlotMachineReelController>().isLastReel();
			}
	    }
	}
	
	private List<List<int>> GenerateResult()
	{
		List<List<int>> results = new List<List<int>>();
		for(int i =0; i< TotalReel; i++)
		{
			List<int> reel = new List<int>();
			for(int j = 0; j < TotalRow; j++)
			{
				// Random.Range with ints excludes the upper bound, so each cell is 0 to MaxIcon -
				// 1.
				reel.Add(Random.Range(0,MaxIcon));
			}
			results.Add(reel);
		}
		return results;
	}
	#endregion
	
	#region Util Funtion
	 public int ConvertToNum(string s)
    {
        // Maps server icon codes to icon indices 0 to 11; any other code gives -1.
        int num = -1;
        switch(s)
        {
    	    case "E":
    	    num = 0;
    	    break;
    	    case "F":
    	    num = 1;
    	    break;
    	    case "I":
    	    num = 2;
    	    break;
    	    case "J":
    	    num = 3;
    	    break;
    	    case "C":
    	    num = 4;
    	    break;
    	    case "D":
    	    num = 5;
    	    break;
    	    case "G":
    	    num = 6;
    	    break;
    	    case "H":
    	    num = 7;
    	    break;
    	    case "A":
    	    num = 8;
    	    break;
    	    case "B":
    	    num = 9;
    	    break;
			
    	    case "Scatter":
    	    num = 10;
    	    break;
			
    	    case "Wild":
    	    num = 11;
    	    break;
        }
        return num; 
    }
	
	public string ConvertToString(int i)
    {
        // Inverse of ConvertToNum for 0 to 11; any other value gives an empty string.
        string s = string.Empty;
        switch(i)
        {
    	    case 0:
    	    s = "E";
    	    break;
    	    case 1:
    	    s = "F";
    	    break;
    	    case 2:
    	    s = "I";
    	    break;
    	    case 3:
    	    s = "J";
    	    break;
    	    case 4:
    	    s = "C";
    	    break;
    	    case 5:
    	    s = "D";
    	    break;
    	    case 6:
    	    s = "G";
    	    break;
    	    case 7:
    	    s = "H";
    	    break;
    	    case 8:
    	    s = "A";
    	    break;
    	    case 9:
    	    s = "B";
    	    break;
    	    case 10:
    	    s = "Scatter";
    	    break;
    	    case 11:
    	    s = "Wild";
    	    break;
        }
        return s; 
    }
	#endregion
}
