using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The Sun WuKong table: the sprites its buttons, ring icons and history share, the chip in hand
/// and the stake placed this round; it sends the round to the server and plays the reply.
/// </summary>
public class WukongMainController : MonoBehaviour {

	public const int GameID = 5;

	/// <summary>
	/// Set in Awake, because the buttons' and icons' Start read it.
	/// </summary>
	public static WukongMainController Instance { get; private set; }

	// By icon type.
	public Sprite[] Icons;
	// By PBT outcome.
	public Sprite[] PBTIcons;
	// By colour.
	public Sprite[] BetTextBackground;
	public Sprite[] ColorBackground;
	public Sprite[] CircleBackground;
	public Sprite[] SpinCircleWinBackground;

	// The chip in hand, set by WuKongBetAmountController.
	public float CurrentChipValue;
	// Largest stake on one button, and on the table in all.
	public float MaxBetPerSlot;
	public float MaximumBet;

	public GameObject EventSystem;
	// In the order of the server's payrate and betamt fields.
	public WuKongBetButton[] BetButtons;
	// The ring, in the order the highlight runs round it.
	public WuKongSpinIcon[] SpinIcons;
	public WuKongSpinIcon PBTSpinIcon;
	public WukongJackpotReelController JackpotReel;
	public WukongHistoryController HistoryController;
	public WuKongHistoryMicro WinBadge;
	// Its TextBalance shows the balance.
	public WuKongEffectController EffectController;
	public Text TextTotalBet, TextCredit2, TextWin;
	// Added to the background's speed while the ring runs.
	public float BackgroundSpeed = 5;

	private float totalBet;
	private float[] previousBets;
	private int ringIndex;
	private string result, history;
	private int jackpot;
	private double totalWin;

	void Awake() {
		Instance = this;
		if (LoadingController.Instance()) LoadingController.Instance().HideLoading();
	}

	void Start() {
		previousBets = new float[BetButtons.Length];
		ShowCredit();
		foreach (WuKongBetButton b in BetButtons) b.BetScreen();
		// The opening request: no stake, so the reply carries the history only.
		SendRound("0", "0");
	}

	void Update() {
		// The Android back key exits only while input is enabled, so not during a round.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && EventSystem.activeSelf) {
			ExitGame();
		}
	}

	/// <summary>
	/// True when both balances, less what is already staked this round, cover one more chip.
	/// </summary>
	public bool EnoughCredit() {
		bool enough = MainController.Instance().balance + MainController.Instance().balance2 - totalBet >= CurrentChipValue;
		if (!enough) ErrorNoticeController.Instance.DisplayError("You don't have enough credit to place more bet.");
		return enough;
	}

	/// <summary>
	/// Adds chips chips of the current value to the round's stake and shows the total and the
	/// credits left.
	/// </summary>
	public void UpdateTotalBet(int chips) {
		totalBet += chips * CurrentChipValue;
		TextTotalBet.text = totalBet.ToString();
		ShowCredit();
	}

	/// <summary>
	/// The balances less the stake on the table, drawn from the credit first as the server takes it.
	/// </summary>
	void ShowCredit() {
		double balance2 = MainController.Instance().balance2;
		TextCredit2.text = Math.Max(0, balance2 - totalBet).ToString("f2");
		EffectController.TextBalance.text = (MainController.Instance().balance - Math.Max(0, totalBet - balance2)).ToString("f2");
	}

	void PlayButton() {
		GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("button"));
	}

	public void ClearBet() {
		PlayButton();
		foreach (WuKongBetButton b in BetButtons) b.ClearBet();
		totalBet = 0;
		TextTotalBet.text = "0";
		ShowCredit();
	}

	/// <summary>
	/// Puts the last spun round's stakes back on their buttons, in place of the ones there.
	/// </summary>
	public void Rebet() {
		PlayButton();
		float previous = 0;
		foreach (float f in previousBets) previous += f;
		if (MainController.Instance().balance + MainController.Instance().balance2 < previous) {
			ErrorNoticeController.Instance.DisplayError("You don't have enough credit to rebet.");
			return;
		}
		for (int i = 0; i < BetButtons.Length; ++i) BetButtons[i].Rebet(previousBets[i]);
		totalBet = previous;
		TextTotalBet.text = totalBet.ToString();
		ShowCredit();
	}

	public void Spin() {
		PlayButton();
		if (totalBet <= 0) {
			ErrorNoticeController.Instance.DisplayError("Please place a bet first.");
			return;
		}
		string payrate = "", betamt = "";
		for (int i = 0; i < BetButtons.Length; ++i) {
			previousBets[i] = BetButtons[i].GetBet();
			payrate += (i == 0 ? "" : "_") + BetButtons[i].GetPayRate();
			betamt += (i == 0 ? "" : "_") + BetButtons[i].GetBet();
		}
		EventSystem.SetActive(false);
		SendRound(payrate, betamt);
	}

	void SendRound(string payrate, string betamt) {
		WukongAPIController.myCallback += ServerResult;
		WukongAPIController.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 0, GameID, MainController.Instance().lockfreespinmode, MainController.GenerateRequestID(), payrate, betamt);
	}

	/// <summary>
	/// The reply to the opening request (empty result: history only) or to a spin (plays the round).
	/// A refused spin keeps its stakes on the table for another try.
	/// </summary>
	public void ServerResult(string s) {
		print(s);
		WukongAPIController.myCallback -= ServerResult;
		if (LoadingController.Instance()) LoadingController.Instance().HideLoading();
		EventSystem.SetActive(true);
		if (s.IndexOf("connectionfail") > -1) {
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}
		var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
		if (!json.ContainsKey("slotArcadeResult")) {
			ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			return;
		}
		Dictionary<string, string> reply = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["slotArcadeResult"].ToString());
		if (reply.ContainsKey("die") && reply["die"] != null && int.Parse(reply["die"]) == 1) {
			ErrorNoticeController.Instance.DisplayError("Game is offline.");
			Application.LoadLevelAsync("GameContent_" + MainController.Project);
			return;
		}
		if (reply.ContainsKey("error") && reply["error"] != null) {
			ErrorNoticeController.Instance.DisplayError(reply["error"]);
		}
		if (reply.ContainsKey("kick") && reply["kick"] != null && int.Parse(reply["kick"]) == 1) {
			ErrorNoticeController.Instance.DisplayError(string.IsNullOrEmpty(reply["kickMsg"]) ? "You have been kicked. Kick reason not specify." : reply["kickMsg"]);
			Application.LoadLevelAsync("Login_" + MainController.Project);
			return;
		}
		// A missing or different request id is only logged, as in the other tables.
		if (!reply.ContainsKey("requestid") || !MainController.IsSameRequestID(reply["requestid"])) {
			print("Different request id!");
		}
		if (!reply.ContainsKey("result") || !reply.ContainsKey("history") || !reply.ContainsKey("playernewbalance") || !reply.ContainsKey("playernewcredit")) {
			ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			return;
		}
		result = reply["result"];
		history = reply["history"] ?? string.Empty;
		MainController.Instance().balance = double.Parse(reply["playernewbalance"]);
		MainController.Instance().balance2 = double.Parse(reply["playernewcredit"]);
		if (string.IsNullOrEmpty(result)) {
			HistoryController.UpdateHistory(history);
			ShowCredit();
			return;
		}
		jackpot = reply.ContainsKey("jackpot") ? int.Parse(reply["jackpot"]) : 0;
		totalWin = reply.ContainsKey("winamt") ? double.Parse(reply["winamt"]) : 0;
		EventSystem.SetActive(false);
		StartCoroutine(PlayRound());
	}

	/// <summary>
	/// About 3.5 s of ring, the win shown, 3 s of the balance counting up, then the next round.
	/// </summary>
	IEnumerator PlayRound() {
		string[] fields = result.Split('#');
		int icon = int.Parse(fields[0]), colour = int.Parse(fields[1]), pbt = int.Parse(fields[2]);
		foreach (WuKongBetButton b in BetButtons) b.ResultScreen();
		EffectController.BackgroundSpeedUp(BackgroundSpeed);
		JackpotReel.AssignResult(jackpot, 2);

		// Two laps, then on to the first ring icon of the result's icon and colour.
		int steps = 2 * SpinIcons.Length;
		while (steps < 3 * SpinIcons.Length && (SpinIcons[(ringIndex + steps) % SpinIcons.Length].Icon != icon || SpinIcons[(ringIndex + steps) % SpinIcons.Length].ColorType != colour)) ++steps;
		for (int i = 0; i < steps; ++i) {
			SpinIcons[ringIndex].HideMask(true);
			ringIndex = (ringIndex + 1) % SpinIcons.Length;
			SpinIcons[ringIndex].HideMask(false);
			yield return new WaitForSeconds(0.05f + 0.25f * i / steps);
		}
		SpinIcons[ringIndex].IsResult(icon);
		PBTSpinIcon.IsResult(pbt);
		EffectController.BackgroundSpeedUp(-BackgroundSpeed);

		foreach (WuKongBetButton b in BetButtons) {
			if (b.IsPBT ? b.Type == pbt : b.Type == icon && b.Colour == colour) {
				b.Win();
				if (!b.IsPBT) fields[2] = b.GetPayRate().ToString();
			}
		}
		WinBadge.SetWinProperties(fields);
		TextWin.text = totalWin.ToString("f2");
		EffectController.AnimateBalace((float)totalWin);
		HistoryController.UpdateHistory(history);
		yield return new WaitForSeconds(3f);

		SpinIcons[ringIndex].Reset();
		totalBet = 0;
		TextTotalBet.text = "0";
		ShowCredit();
		foreach (WuKongBetButton b in BetButtons) b.BetScreen();
		EventSystem.SetActive(true);
	}

	public void ExitGame() {
		EventSystem.SetActive(false);
		LoadingController.Instance().ShowLoading();
		WukongAPIController.myCallback += ExitResult;
		WukongAPIController.ExitGame(MainController.Instance().ssid, MainController.Instance().username, GameID);
	}

	/// <summary>
	/// A kick goes to login; otherwise the returned account fields are kept and the lobby opens.
	/// </summary>
	public void ExitResult(string s) {
		EventSystem.SetActive(true);
		WukongAPIController.myCallback -= ExitResult;
		if (s.IndexOf("connectionfail") > -1) {
			Application.LoadLevelAsync("GameContent_" + MainController.Project);
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}
		var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
		if (json.ContainsKey("auth")) {
			Dictionary<string, string> auth = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["auth"].ToString());
			if (auth.ContainsKey("kick") && int.Parse(auth["kick"]) == 1) {
				ErrorNoticeController.Instance.DisplayError(string.IsNullOrEmpty(auth["kickMsg"]) ? "You have been kicked, kick reason not specify." : auth["kickMsg"]);
				Application.LoadLevelAsync("Login_" + MainController.Project);
				return;
			}
			if (auth.ContainsKey("die") && !string.IsNullOrEmpty(auth["die"]) && int.Parse(auth["die"]) == 1) {
				ErrorNoticeController.Instance.DisplayError("Game is offline");
			}
			if (auth.ContainsKey("error") && auth["error"] != null) {
				ErrorNoticeController.Instance.DisplayError(auth["error"]);
			}
			if (auth.ContainsKey("playerid")) MainController.Instance().playerid = auth["playerid"];
			if (auth.ContainsKey("ucurrency")) MainController.Instance().ucurrency = auth["ucurrency"];
			if (auth.ContainsKey("username")) MainController.Instance().username = auth["username"];
			if (auth.ContainsKey("playernewbalance")) MainController.Instance().balance = double.Parse(auth["playernewbalance"]);
			if (auth.ContainsKey("playernewcredit")) MainController.Instance().balance2 = double.Parse(auth["playernewcredit"]);
		}
		Application.LoadLevelAsync("GameContent_" + MainController.Project);
	}
}
