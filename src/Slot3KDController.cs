/*
 * Runs a reel-based slot game screen: it tracks the player's line count and per-line bet, sends
 * each spin request through SlotMachineApiController and plays out the reply. A request goes out
 * from PlaceBet, or once from Start with zero lines and zero bet. ServerResult then either
 * restores free-spin state when no display result comes back, or loads the reel symbols and calls
 * Spin. Spin starts the timed StopSpin coroutine, ManualStop halts the reels one by one, CheckWin
 * shows win lines and effects, and AfterEffect resets the buttons and, in auto-spin, places the
 * next bet. The spinning and middleEnable flags gate PlaceBet and MiddlePressed across this chain,
 * and EffectController, when set, receives UI effects by SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using TMPro;

public class Slot3KDController : MonoBehaviour
{
    /// <summary>
    /// Sent as the slot identifier on every GetResult request; GameID is sent only by ExitGame.
    /// </summary>
    public const string SLOTID = "17";
    public const int GameID = 5;

	/// <summary>
	/// Assigned in Start; a later Start on another instance replaces it.
	/// </summary>
	public static Slot3KDController instance;
	public GameObject EventSystem;
	public GameObject EffectController;
	public SlotMachineLineManager LineManager;
	public SlotMachinePayLineController PayLineController;
	public InfoDisplayController InfoController;

	public TextMeshProUGUI TextTotalBet;
	public TextMeshProUGUI TextTotalLine;
	public TextMeshProUGUI TextBet;
	public TextMeshProUGUI TextBalance;
	public TextMeshProUGUI TextCash;
	public TextMeshProUGUI TextRegister;
	public TextMeshProUGUI TextWin;
	public TextMeshProUGUI TextChipWin;
	public TextMeshProUGUI TextCashWin;
	public TextMeshProUGUI TextRegisterWin;
	public TextMeshProUGUI TextInfo;
	public TextMeshProUGUI TextJackpot;
	public TextMeshProUGUI TextTotalFreeSpin;
	/// <summary>
	/// Seconds Spin lets the reels run before StopSpin stops them on its own; MiddlePressed can
	/// stop them sooner.
	/// </summary>
	public int StopSpinTimer = 3;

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
	public AudioClip HorseClip;
	public AudioSource SourceSpin;

	public RectTransform BackgroundCanvas;

	public int MaxBetPerLine;
	public int MinBetPerLine;

	public int TotalReel = 5;
	public int TotalRow = 3;
	public int MaxLine = 30;
	public float MaxReelSpinSpeed = -1000;
	/// <summary>
	/// Seconds between the winning lines that ShowWinLine highlights in turn.
	/// </summary>
	public float AnimationInterval = 0.5f;
	/// <summary>
	/// Delay in seconds between stopping one reel and the next in ManualStop.
	/// </summary>
	public float StopInterval;
	public GameObject ReelHolder;
	public GameObject ReelPrefab;
	private List<GameObject> ReelList;
	/// <summary>
	/// Objects tagged ValueMod, found once in InitValue; FreeSpinMode hides them while free spins
	/// run and shows them again afterwards.
	/// </summary>
	private GameObject[] valueMods;

	private bool spinning;
	private bool stopping;
	/// <summary>
	/// Free spins left as last reported by the server; a nonzero value marks the next request as a
	/// free spin and makes MaxBet do nothing.
	/// </summary>
	private int freeSpin;

	private int currentLine;
	private float currentBet;

	/// <summary>
	/// Comma-separated symbol names from the server, row by row with TotalReel names per row; Spin
	/// splits it onto the reels.
	/// </summary>
	private string result;
	private float winAmount;
	private float chipWinAmount;
	private float registerWinAmount;
	private float cashWinAmount;
	/// <summary>
	/// Comma-separated, 1-based pay line numbers that won on the last spin.
	/// </summary>
	private string winRow;
	private bool autoSpin;

	/// <summary>
	/// Gates MiddlePressed; ManualStop clears it, and CheckWin or the history branch of
	/// ServerResult sets it again.
	/// </summary>
	private bool middleEnable;

	void Start()
	{
		instance = this;
		PayTable.SetActive(false);
		// Input stays off until the history branch of ServerResult turns the EventSystem back on.
		EventSystem.SetActive(false);

		InitReel();
		InitValue();
		// ServerResult removes itself after any reply, so each request adds the handler once
		// before sending.
		SlotMachineApiController.myCallback += ServerResult;
		SlotMachineApiController.Instance().GetResult(MainController.Instance().ssid,
			MainController.Instance().playerid,
			0,
			SLOTID,
			freeSpin > 0 ? 1 : 0,
			MainController.GenerateRequestID(),
			MainController.Instance().gameid,
			0,
			0);
	}

	void InitValue()
	{
        if (EffectController != null)
        {
            EffectController.SendMessage("ShowInfo", true);
        }
		InfoController.ChangeText("~Welcome~");
		valueMods = GameObject.FindGameObjectsWithTag("ValueMod");

		TextBalance.text = MainController.Instance().balance.ToString("f2");
		TextWin.text = "0";
		// A new session starts at the maximum line count and maximum bet per line.
		currentLine = MaxLine;
		currentBet = MaxBetPerLine;
		ComputeTotalBet();
		PayLineController.HideBetLine();
	}

	public void PlaceBet()
	{
		// Stops a second request while a spin is still being played out; CheckWin, an error reply
		// or a failed connection clears the flag.
		if (spinning)
		{
			return;
		}

		if (EffectController != null)
        {
            EffectController.SendMessage("ShowInfo", false);
            // Stops any running balance count-up before the shown balance is reset from
            // MainController.
            EffectController.SendMessage("AnimateBalanceEnd");
            TextBalance.text = MainController.Instance().balance.ToString("f2");
            TextWin.text = "0";
        }
		spinning = true;
		middleEnable = false;
		SlotMachineApiController.myCallback += ServerResult;
		// The staked amount is lines times bet per line, e.g. 30 lines at 2 gives 60; the flag
		// argument is 1 while free spins remain.
		SlotMachineApiController.Instance().GetResult(MainController.Instance().ssid,
			MainController.Instance().playerid,
			0,
			SLOTID,
			freeSpin > 0 ? 1 : 0,
			MainController.GenerateRequestID(),
			MainController.Instance().gameid,
			currentLine,
			currentLine * currentBet);
	}

	void UpdateWinTransparent(float value)
	{
		// Changes only the alpha of TextChipWin and keeps its colour.
		TextChipWin.color = new Color(TextChipWin.color.r,TextChipWin.color.g,TextChipWin.color.b,value);
	}

	public void ToggleAutoSpin()
	{
		autoSpin = !autoSpin;

		if (autoSpin)
        {
			if (EffectController != null)
            {
				EffectController.SendMessage("ToggleAutoSpin", true);
			}
			// Starting auto-spin places a bet at once; AfterEffect then places each next bet while
			// autoSpin stays true.
			PlaceBet();
		}
		else {
			if (EffectController != null)
            {
				EffectController.SendMessage("ToggleAutoSpin", false);
			}
		}
	}

	public void MiddlePressed()
	{
		if (!middleEnable)
		{
			return;
		}

		if (spinning)
		{
			// StopSpin was started by name, so only this string form of StopCoroutine can cancel
			// its pending automatic stop.
			StopCoroutine("StopSpin");
			StartCoroutine(ManualStop());
		}
		else
		{
			PlaceBet();
		}
	}

	void Update()
	{
		// On Android the back button arrives as the Escape key.
		if (Application.platform == RuntimePlatform.Android)
		{     
			if (Input.GetKeyDown(KeyCode.Escape))
			{     
				ExitGame(); 
			}   
		}
	}

	public void ExitGame()
	{
		if(LoadingController.Instance())
		{
			LoadingController.Instance().ShowLoading();
		}

		// ExitResult loads the game list scene whatever the reply says.
		SlotMachineApiController.myCallback += ExitResult;
		SlotMachineApiController.ExitGame(MainController.Instance().ssid, MainController.Instance().username, GameID);
	}

	public void DisplayPayTable(bool open)
	{
		PayTable.SetActive(open);
		if (open)
		{
			PayTable.SendMessage("Open");
			// Opening the pay table ends auto-spin, so AfterEffect will not place another bet.
			if(autoSpin)
				autoSpin = false;
		}
	}

	public void AddLine(int i)
	{
		if(autoSpin)
			return;
		
		// Stops the win line cycle so it does not redraw over the bet lines that ComputeTotalBet
		// shows.
		if (IsInvoking("ShowWinLine"))
		{
			this.CancelInvoke("ShowWinLine");
		}

		if (i > 0)
		{
			if (AddLineClip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(AddLineClip);
			}
		}
		else {
			if (RemoveLineClip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(RemoveLineClip);
			}
		}

		// Clamps to 1..MaxLine: with MaxLine 30, 28 plus 5 gives 30, and 2 minus 3 gives 1.
		if (currentLine + i >= MaxLine)
		{
			currentLine = MaxLine;
		}
		else if (currentLine + i <= 1)
		{
			currentLine = 1;
		}
		else {
			currentLine += i;
		}
		ComputeTotalBet();
	}

	public void AddBet(float i)
	{
		if(autoSpin)
			return;
		
		if (i > 0)
		{
			if (AddBetClip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(AddBetClip);
			}
		}
		else {
			if (RemoveBetClip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(RemoveBetClip);
			}
		}

		// Clamps the bet per line to MinBetPerLine..MaxBetPerLine in the same way as AddLine.
		if (currentBet + i >= MaxBetPerLine)
		{
			currentBet = MaxBetPerLine;
		}
		else if (currentBet + i <= MinBetPerLine)
		{
			currentBet = MinBetPerLine;
		}
		else {
			currentBet +=i;
		}
		ComputeTotalBet();
	}
	public void MaxBet()
	{
		if(autoSpin)
			return;
		
		// The bet cannot be changed while free spins remain.
		if (freeSpin == 0)
		{
			currentBet = MaxBetPerLine;
			currentLine = MaxLine;
			ComputeTotalBet();
		}
	}
	public void ServerResult(string reply)
	{
		if(LoadingController.Instance())
		{
			LoadingController.Instance().HideLoading();
		}

		// Unsubscribing first keeps a later reply from reaching this handler twice.
		SlotMachineApiController.myCallback -= ServerResult;

		// A failed connection is caught before any JSON parsing and re-enables both spin and
		// middle input.
		if (reply.IndexOf("connectionfail") > -1)
		{
			spinning = false;
			middleEnable = true;
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}

		bool bEnterGame = true;
		bool bGetHistory = false;
		var jsonReturn = JsonConvert.DeserializeObject<Dictionary<string, object>>(reply);
		if (jsonReturn.ContainsKey("slotArcadeResult"))
		{
			print(jsonReturn["slotArcadeResult"]);
			// The reply nests a second JSON object of string values. This local result hides the
			// field of the same name, so the field is written as this.result.
			var result = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonReturn["slotArcadeResult"].ToString());
			// A reply may leave keys out (an error reply, say), so each key read before the spin is
			// checked with ContainsKey first.
			if (result.ContainsKey("die") && result["die"] != null && int.Parse(result["die"]) == 1)
			{
				print("the game is dead!");
				ErrorNoticeController.Instance.DisplayError("Game is offline.");
				// A dead game sends the player back to the game list scene and skips the rest of
				// the reply.
				Application.LoadLevelAsync("GameContent_" + MainController.Project);
				return;
			}
			if (result.ContainsKey("error") && result["error"] != null)
			{
				print(result["error"]);
				ErrorNoticeController.Instance.DisplayError(result["error"]);
				// Clears spinning so a new bet can be placed; there is no return, so the remaining
				// keys are still read.
				spinning = false;
				bEnterGame = false;
			}
			if (result.ContainsKey("kick") && result["kick"] != null && int.Parse(result["kick"]) == 1)
			{
				print("Kick!");
				if (result.ContainsKey("kickMsg") && result["kickMsg"] != null)
				{
					if (result["kickMsg"].Length == 0)
						ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
					else
						ErrorNoticeController.Instance.DisplayError(result["kickMsg"]);
				}
				// A kick always leads to the login scene; a message shows only when kickMsg is
				// present.
				Application.LoadLevelAsync("Login_" + MainController.Project);
                return;
			}
			// A missing or null displayresult means there are no symbols to show, so the reply is
			// treated as the history branch instead of a spin.
			if (result.ContainsKey("displayresult"))
			{
				if (result["displayresult"] != null)
					this.result = result["displayresult"];
				else
					bGetHistory = true;
			}
			else 
			{
				bGetHistory = true;
				print("result not found!");
			}

			if (result.ContainsKey("freespin"))
			{
				// A missing or null freespin value counts as zero free spins.
				if (result["freespin"] != null)
					freeSpin = int.Parse(result["freespin"]);
				else
					freeSpin = 0;
			}
			else 
			{
				print("freespin not found!");
				freeSpin = 0;
			}

			if (result.ContainsKey("playernewbalance") && result["playernewbalance"] != null)
				MainController.Instance().balance = float.Parse(result["playernewbalance"], CultureInfo.InvariantCulture);
			else {
				print("playernewbalance not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
			}

			// A mismatched request id is only logged, and the reply is still used.
			if (result.ContainsKey("requestid") && result["requestid"] != null && !MainController.IsSameRequestID(result["requestid"]))
			{
				print("different request id");
			}

			if (result.ContainsKey("jackpot") && result["jackpot"] != null)
				TextJackpot.text = result["jackpot"];
			else {
				print("jackpot not found!");
				TextJackpot.text = "0";
			}

			// History branch: restores line count and free-spin state without spinning, then
			// re-enables input.
			if (bGetHistory)
			{
				EventSystem.SetActive(true);
				if (freeSpin > 0)
				{
					if (result["betlines"] != null)
					{
						// During free spins the server's line count replaces the local one.
						currentLine = int.Parse(result["betlines"]);
						ComputeTotalBet();
					}
					else {
						print("betlines not found!");
						ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
					}

					InfoController.ChangeText("You have " + freeSpin + " Free Spin remaining.");
					FreeSpinMode(true);
					TextBalance.text = MainController.Instance().balance.ToString("f2");
				}
				else
				{
					FreeSpinMode(false);
				}

				print("get history completed");
				if(LoadingController.Instance())
				{
					LoadingController.Instance().HideLoading();
				}

                if (EffectController != null)
                {
                    EffectController.SendMessage("HideInfo", false);
                }

                middleEnable = true;
			}
			else
			{
				// Spin branch: stores the win amount and winning lines for CheckWin, then starts
				// the reels.
				if (result["winamt"] != null)
					winAmount = float.Parse(result["winamt"], CultureInfo.InvariantCulture);
				else {
					print("winamt not found!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
				}

				if (result["winrow"] != null)
					winRow = result["winrow"];
				else
				{
					print("winrow not found!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
				}

				Spin();
			}
		}
    }

	void FreeSpinMode(bool free)
	{
		// In free-spin mode the free spin button takes the place of the spin button, and the bet
		// controls are hidden.
		if (free)
		{
			ButtonSpin.SetActive(false);
			ButtonFreeSpin.SetActive(true);

			foreach (GameObject go in valueMods)
			{
				go.SetActive(false);
			}
		}
		else
		{
			ButtonSpin.SetActive(true);
			ButtonFreeSpin.SetActive(false);

			foreach (GameObject go in valueMods)
			{
				go.SetActive(true);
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

	void ComputeTotalBet()
	{
		// Shows the chosen lines and totals, e.g. 30 lines at 5 per line gives 150.
		PayLineController.ShowBetLine(currentLine);
		TextTotalLine.text = currentLine.ToString();
		TextBet.text = currentBet.ToString();
		TextTotalBet.text = (currentBet * currentLine).ToString();
	}

	public void ExitResult(string s)
	{
		SlotMachineApiController.myCallback -= ExitResult;
		Application.LoadLevelAsync("GameContent_" + MainController.Project);
	}

	void TextFadeIn()
	{
		// Fades TextAlpha from 0 to 1 in 0.2 seconds, then TextFadeOut waits 2 seconds and fades
		// back to 0 in 0.5 seconds.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.2f, "easetype",
			"linear", "onupdate", "TextAlpha", "oncomplete", "TextFadeOut"));
	}

	void TextFadeOut()
	{
		iTween.ValueTo(this.gameObject, iTween.Hash("delay",2, "from", 1, "to", 0, "time", 0.5f, "easetype",
			"linear", "onupdate", "TextAlpha"));
	}

	void TextAlpha(float v)
	{
	}

	void GotWin()
	{
	}

	void InitReel()
	{
		// Reels are created in order, so each list index is its reel column, as Spin and
		// CheckWinRow expect.
		reels = new List<GameObject>();
		for (int i = 0; i < TotalReel; i++)
		{
			GameObject go = Instantiate(ReelPrefab);
			reels.Add(go);
			reels[i].transform.SetParent(ReelHolder.transform);
			reels[i].transform.localScale = new Vector3(1,1,1);
		}
	}

	List<GameObject> reels;
	/// <summary>
	/// Maps a server symbol name to its icon index; an unknown name gives -1. ConvertToString is
	/// its inverse and gives an empty string for an unknown index.
	/// </summary>
	public int ConvertToNum(string s)
	{
		int value = -1;
		switch (s)
		{
			case "E":
				value = 0;
				break;
			case "F":
				value = 1;
				break;
			case "I":
				value = 2;
				break;
			case "J":
				value = 3;
				break;
			case "C":
				value = 4;
				break;
			case "D":
				value = 5;
				break;
			case "G":
				value = 6;
				break;
			case "H":
				value = 7;
				break;
			case "A":
				value = 8;
				break;
			case "B":
				value = 9;
				break;
			case "Scatter":
				value = 10;
				break;
			case "Wild":
				value = 11;
				break;
		}
		return value;
	}

	public string ConvertToString(int i)
	{
		string value = string.Empty;
		switch (i)
		{
			case 0:
				value = "E";
				break;
			case 1:
				value = "F";
				break;
			case 2:
				value = "I";
				break;
			case 3:
				value = "J";
				break;
			case 4:
				value = "C";
				break;
			case 5:
				value = "D";
				break;
			case 6:
				value = "G";
				break;
			case 7:
				value = "H";
				break;
			case 8:
				value = "A";
				break;
			case 9:
				value = "B";
				break;
			case 10:
				value = "Scatter";
				break;
			case 11:
				value = "Wild";
				break;
		}
		return value;
	}

	/// <summary>
	/// Smallest count of an icon on one line that wins, e.g. icon 0 needs 2 and icon 1 needs 3; any
	/// other index, Wild (11) included, gives -1.
	/// </summary>
	public int MinIconToWin(int i)
	{
		int value = -1;
		switch (i)
		{
			case 0:
				value = 2;
				break;
			case 1:
				value = 3;
				break;
			case 2:
				value = 3;
				break;
			case 3:
				value = 3;
				break;
			case 4:
				value = 2;
				break;
			case 5:
				value = 3;
				break;
			case 6:
				value = 3;
				break;
			case 7:
				value = 3;
				break;
			case 8:
				value = 2;
				break;
			case 9:
				value = 3;
				break;
			case 10:
				value = 3;
				break;
		}
		return value;
	}

	string[] lineResult;
	int currentLineIndex;
	private static Dictionary<string,int> ln;
	void ShowWinLine()
	{
		// Wraps to the first winning line so the cycle repeats for as long as InvokeRepeating
		// runs.
		if (currentLineIndex == lineResult.Length)
		{
			currentLineIndex = 0;
		}
		PayLineController.ShowWinLine(int.Parse(lineResult[currentLineIndex]));
		CheckWinRow(int.Parse(lineResult[currentLineIndex]));
		currentLineIndex ++;
	}

	void CheckWinRow(int line)
	{
		// Win line numbers are 1-based, while LineManager.SlotLine is indexed from 0.
		line--;
		Dictionary<int, int> iconCount = new Dictionary<int, int>();
		int j;
		int wildCount = 0;
		// PositionLine gives one row index per reel, read left to right.
		string[] pos = LineManager.SlotLine[line].PositionLine.Split(',');
		for (j = 0; j < pos.Length; j++)
		{
			int icon = reels[j].GetComponent<Slot3KDReelController>().result[int.Parse(pos[j])];
			if (iconCount.ContainsKey(icon))
			{
				iconCount[icon] += 1;
			}
			else
			{
				iconCount[icon] = 1;
			}

			if (icon == 11)
			{
				wildCount++;
			}
			// Each cell's animation is stopped first, so only the icons of the current line
			// animate.
			reels[j].GetComponent<Slot3KDReelController>().StopAnimation();
		}
		foreach (KeyValuePair<int, int> kv in iconCount)
		{
			// Icons are counted anywhere on the line, not only side by side, and wilds count
			// towards each icon. E.g. icons 8,8,11,3,5: icon 8 has 2 + 1 wild = 3 ≥ 2 and
			// animates; icon 3 has 1 + 1 = 2 < 3 and does not.
			if (MinIconToWin(kv.Key) <= kv.Value + wildCount)
			{
				for (j = 0; j < pos.Length; j++)
				{
					if (reels[j].GetComponent<Slot3KDReelController>().result[int.Parse(pos[j])] == kv.Key
						||reels[j].GetComponent<Slot3KDReelController>().result[int.Parse(pos[j])] == 11)
					{
						// ReelIconRef is indexed one past the matching result index.
						reels[j].GetComponent<Slot3KDReelController>().ReelIconRef[int.Parse(pos[j]) + 1].GetComponent<SlotMachineReelIconController>().PlayAnimation();
					}
				}
			}
		}
	}

	public void Spin()
	{
		ButtonStopSpin.SetActive(true);
		middleEnable = true;
        if (EffectController != null)
        {
            EffectController.SendMessage("HideInfo", true);
        }
		if (IsInvoking("ShowWinLine"))
		{
			CancelInvoke("ShowWinLine");
		}
		
		for (int i = 0; i < TotalReel; i++)
		{
			reels[i].SendMessage("StopAnimation");
		}
		InfoController.ChangeText("~Good Luck~");

		if (SourceSpin != null)
		{
			SourceSpin.volume = 1;
			SourceSpin.Play();
		}
		
		// Only the shown balance is lowered, and only outside free-spin mode, e.g. "100.00" minus
		// 30 × 2 gives "40.00"; AfterEffect later shows the server balance.
		if (!ButtonFreeSpin.activeSelf)
		{
			TextFadeIn();
			TextBalance.text = (float.Parse(TextBalance.text) - (currentLine * currentBet)).ToString("f2");
		}
		if (freeSpin == 0)
		{
			FreeSpinMode(false);
		}
		
		PayLineController.ShowBetLine(currentLine);
		PayLineController.HideBetLine();

		int row = 0;
		// Result cell (reel i, row r) sits at i + TotalReel*r. With 5 reels and 3 rows, reel 2
		// reads entries 2, 7 and 12.
		string[] res = result.Split(',');
		for (int i = 0; i < TotalReel; i++)
		{
			List<int> sList = new List<int>();
			row = 0;
			while (row < TotalRow)
			{

				int pos = i + TotalReel * row;
				// Inserting at the front reverses the rows, so AssignResult gets the bottom row
				// first.
				sList.Insert(0, ConvertToNum(res[pos]));
				row ++;
			}
			reels[i].GetComponent<Slot3KDReelController>().AssignResult(i, sList);
		}
		spinning = true;
		// Started by name so MiddlePressed can cancel it with StopCoroutine("StopSpin").
		StartCoroutine("StopSpin");
	}

	IEnumerator StopSpin()
	{
		yield return new WaitForSeconds(StopSpinTimer);
		StartCoroutine(ManualStop());
	}

	IEnumerator ManualStop()
	{
		// Blocks further middle presses until CheckWin finishes.
		middleEnable = false;
		ButtonStopSpin.SetActive(false);
		// Fades the spin sound out while the reels stop.
		iTween.AudioTo(this.gameObject, iTween.Hash("audiosource", SourceSpin, "volume", 0, "easetype", "linear"));
		// Reels stop left to right, e.g. 5 reels with StopInterval 0.2 take about 1 second, plus
		// 0.5 before CheckWin.
		for (int i = 0; i < TotalReel; i++)
		{
			reels[i].GetComponent<Slot3KDReelController>().StopReelSpin();
			yield return new WaitForSeconds(StopInterval);
		}
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(CheckWin());
	}

	IEnumerator CheckWin()
	{
		yield return new WaitForSeconds(0.25f);
		// A win, or free spins won on a normal spin (the free spin button is not yet showing),
		// loads the winning line list.
		if (winAmount > 0 || (freeSpin > 0 && !ButtonFreeSpin.activeSelf))
		{
			lineResult = winRow.Split(',');
			PayLineController.HideBetLineWithNumber();
			currentLineIndex = 0;
		}
		if (winAmount > 0)
		{
			yield return new WaitForSeconds(0.1f);
			// All winning lines show together for 2 seconds before the win animation.
			PayLineController.ShowAllWinLine(lineResult);
			yield return new WaitForSeconds(2f);
			PayLineController.HideBetLineWithNumber();

            if (EffectController != null)
            {
                EffectController.SendMessage("ShowWinAnimation", winAmount);
            }

            // These 5 seconds cover the effect controller's 4-second count-up of the win.
            yield return new WaitForSeconds(4f);
            yield return new WaitForSeconds(1f);

            if (EffectController != null)
            {
                EffectController.SendMessage("EndWinAnimation");
            }

            TextWin.text = winAmount.ToString();
			currentLineIndex = 0;
			// Then each winning line is shown in turn every AnimationInterval seconds until a new
			// spin or AddLine cancels the cycle.
			InvokeRepeating("ShowWinLine", 0, AnimationInterval);
			yield return new WaitForSeconds(0.5f);

            if (EffectController != null)
            {
                EffectController.SendMessage("AnimateBalance");
            }
		}
		else if (freeSpin > 0 && !ButtonFreeSpin.activeSelf)
		{
			print("win free spin");
			if (WinFreeSpinClip != null) {
				GetComponent<AudioSource>().PlayOneShot(WinFreeSpinClip);
			}

            if (EffectController != null)
            {
                EffectController.SetActive(true);
                EffectController.SendMessage("WinFreeSpin");
            }

            yield return new WaitForSeconds(2f);
			if (EffectController != null)
				EffectController.SendMessage("HideFreeSpin");
		}
		// Spin and middle input open again only after every effect has finished.
		spinning = false;
		middleEnable = true;
		AfterEffect();
        if (EffectController != null)
        {
            EffectController.SendMessage("HideInfo", false);
        }
    }

	public void AfterEffect()
	{
		string info = string.Empty;
		if (winAmount > 0)
		{
			// Builds text such as "Win Line : 3,7." followed on a new line by "2 Free Spin
			// remaining.".
			info += "Win Line : " + winRow + ".";
		}
		if (freeSpin > 0)
		{
			if (!ButtonFreeSpin.activeSelf)
			{
				FreeSpinMode(true);
			}
			info += (info.Length == 0 ? string.Empty : "\n") + freeSpin + " Free Spin remaining.";
		}

		if (info.Length > 0)
        {
            if (EffectController != null)
            {
                EffectController.SendMessage("ShowInfo", true);
            }
		}
		InfoController.ChangeText(info);
		// The normal spin button shows only when no free spins remain.
		ButtonSpin.SetActive(freeSpin == 0);
		ButtonStopSpin.SetActive(false);
		TextBalance.text = MainController.Instance().balance.ToString("f2");

		// In auto-spin, each finished spin starts the next one here.
		if (autoSpin)
        {
			PlaceBet();
		}
	}
}
