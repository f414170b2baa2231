/*
 * Runs a monkey race betting game in Unity. It shows a bet board, sends each button's payout and
 * stake to the server, and plays back the outcome the server returns as an animated race. Control
 * runs Start → GetMonkeyResult → GetMonkeyResultResult, which either opens the bet board (when the
 * reply has no result) or calls StartRace; PlaceBet sends each later round through the same
 * request path. A race runs StartRace → SetupMonkeys → ReadySetGo, then EndRace →
 * EndRaceTransition → ShowResultScreen → BetScreenTransition, and SkipToBetScreen returns to
 * ShowBetScreen. Balances live on MainController and are overwritten from each race reply, while
 * TotalBet and the undo stacks track stakes on the board locally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MonkeyMain : MonoBehaviour {
  private enum AppState {
    Login,
    Bet,
    Running,
    Result,
    Loading
  }
  /// <summary>
  /// Sent as the slot identifier with every exit and result request to MonkeyApiController.
  /// </summary>
  public const int SLOTID = 1;

  /// <summary>
  /// Singleton reference, assigned in Awake so that it is ready before any Start runs; GetEagle
  /// reads through it.
  /// </summary>
  private static MonkeyMain instance;
  public AudioClip AddBetClip;
  public AudioClip UndoBetClip;
  public AudioClip CoinDropClip;
  public AudioClip CoinDropEndClip;
  
  public GameObject EventSystem;
  public GameObject BetScreen;
  public GameObject ResultScreen;
  public GameObject LoginScreen;
  public GameObject MonkeyRaceBackground;
  public MonkeyHistoryPanelController HistoryScreen;
  public GameObject LastResultButton;
  public GameObject StartRaceButton;
  public GameObject ClearBetButton;
  public GameObject UndoButton;
  public GameObject SkipButton;
  public Text CreditText;
  public Text Credit2Text;
  public Text WinText;
  public Text CreditWinText;
  public GameObject[] BetButtons;
  public GameObject MonkeyPrefab;
  public GameObject StickPrefab;
  public GameObject BetLabel;
  public GameObject WinMonkey;
  public int TotalMonkey;
  /// <summary>
  /// Start appends fifteen values to whatever the inspector put here. ShowBetScreen deals these
  /// values out as button payouts without repeats.
  /// </summary>
  public List<int> ODD = new List<int>();
  public int StartPoint;
  public int EndPoint;
  public int Distance;
  public int BackgroundHeight = 2650;
  public int AverageTime;
  public int BetAmount;
  /// <summary>
  /// Sum of stakes currently on the board. It is not yet sent to the server and is reset by
  /// ShowBetScreen and ClearAllBet.
  /// </summary>
  float TotalBet;
  public GameObject EndLine;
  public GameObject Wukong;
  public GameObject Eagle;
  public GameObject GameGuide;
  public GameObject Go;

  /// <summary>
  /// Holds one stick per monkey at the same index. Both lists are filled once by CreateMonkeys and
  /// reused for every race.
  /// </summary>
  List<GameObject> monkeyStick;

  List<GameObject> monkeyList;
  /// <summary>
  /// Parsed from serverResult in SetupMonkeys as 1-based monkey numbers: winner, second, then the
  /// free monkey, where 0 means there is none.
  /// </summary>
  int[] result;
  /// <summary>
  /// Each round's four payouts, inserted at the front so the newest round comes first.
  /// </summary>
  List<float[]> resultPayout;

  MonkeyHistoryPanel historyPanel;

  /// <summary>
  /// Payout of the winning pair button, captured in StartRace and shown on the result screen by
  /// EndRace.
  /// </summary>
  float payrate;

  /// <summary>
  /// While true, Update moves the camera to follow the leading monkey. ReadySetGo sets it and
  /// EndRace clears it.
  /// </summary>
  bool racing;

  float balance;
  float balance2;
  float jackpot;
  float winAmount;
  string history;
  /// <summary>
  /// Raw "winner_second_free" string from the last reply. It is empty when the reply carries no
  /// race.
  /// </summary>
  string serverResult;
  /// <summary>
  /// 1-based number of the monkey that falls in this race, or 0 for none, since monkey numbers
  /// start at 1.
  /// </summary>
  int eagle;

  string requestId;

  public bool FastBet;
  public bool RapidBet;

  /// <summary>
  /// betList and amountList are parallel stacks: entry k records which button took which amount, so
  /// UndoBet pops both together.
  /// </summary>
  List<MonkeyBetButton> betList;
  List<int> amountList;

  public InputField UsernameInputField;
  public InputField PasswordInputField;
  public Toggle Remember;

  public static MonkeyMain Instance() {
    return instance;
  }

  /// <summary>
  /// Start sends a first request with "0" payout and stake. The reply decides whether the bet board
  /// opens or a race is played straight away.
  /// </summary>
  void Start() {
    if(LoadingController.Instance()) {
      LoadingController.Instance().HideLoading();
    }

    // AddRange appends rather than replaces, so any inspector entries stay ahead of these values.
    ODD.AddRange(new List<int>() { 3, 4, 5, 8, 10, 20, 30, 60, 80, 100, 125, 175, 200, 500, 1000 });
    racing = false;
    BetScreen.SetActive(false);
    EndLine.SetActive(false);
    ResultScreen.SetActive(false);
    MonkeyRaceBackground.SetActive(false);
    GameGuide.SetActive(false);

    result = new int[3];
    resultPayout = new List<float[]>();

    monkeyList = new List<GameObject>();
    monkeyStick = new List<GameObject>();

    betList = new List<MonkeyBetButton>();
    amountList = new List<int>();

    CreditText.text = MainController.Instance().balance.ToString("f2");
    Credit2Text.text = MainController.Instance().balance2.ToString("f2");

    WinText.text = "0";

    GetMonkeyResult("0", "0");
  }

  void Awake() {
    instance = this;
  }

  /// <summary>
  /// The Escape check only reacts while EventSystem is active, so the back key is ignored while a
  /// server request is pending.
  /// </summary>
  void Update() {
    if(Application.platform == RuntimePlatform.Android) {
      if(Input.GetKeyDown(KeyCode.Escape)) {
        if(EventSystem.activeSelf) {
          ExitGame();
        }
      }
    }

    // Camera follow: maxY starts at 0, so only monkeys above y = 0 are tracked. The camera sits 2
    // units below the leader and never moves back down. For example, with the leader at y = 7 and
    // the camera at 4, the camera jumps to 5; with the leader at 5 it stays at 4.
    if(racing) {
      float maxY = 0;
      int cameraOffsetY = -2;
      for(int i = 0; i < TotalMonkey; i++) {
        if(monkeyList[i].transform.position.y > maxY) {
          maxY = monkeyList[i].transform.position.y;
        }
      }
      if(maxY + cameraOffsetY < Camera.main.transform.position.y) {
        return;
      } else {
        // Lerp with t = 1.0 returns the target exactly, so this snaps to maxY - 2 and also forces
        // x and z to 0.
        Camera.main.transform.position = new Vector3(0.0f, Mathf.Lerp(Camera.main.transform.position.y, maxY + cameraOffsetY, 1.0f), 0.0f);
      }
    }
  }

  public void DisplayGuide() {
    GameGuide.SetActive(true);
    GameGuide.GetComponent<MonkeyGameGuideController>().Open();
  }
  public void CloseGameGuide() {
    GameGuide.SetActive(false);
  }

  /// <summary>
  /// Input is disabled until ExitResult runs, and ExitResult unsubscribes itself from the shared
  /// callback so it handles only this one reply.
  /// </summary>
  public void ExitGame() {
    EventSystem.SetActive(false);
    MonkeyApiController.myCallback += ExitResult;
    MonkeyApiController.ExitGame(MainController.Instance().ssid, MainController.Instance().username, SLOTID);
  }
  /// <summary>
  /// Every path leaves this scene. A kick goes to the Login scene, and a connection failure, a dead
  /// game or a normal reply all go to the GameContent scene. Any playerid, ucurrency and username
  /// in the auth block are stored on MainController first.
  /// </summary>
  public void ExitResult(string reply) {
    EventSystem.SetActive(true);
    LoadingController.Instance().ShowLoading();
    MonkeyApiController.myCallback -= ExitResult;

    if(reply.IndexOf("connectionfail") > -1) {
      Application.LoadLevelAsync("GameContent_" + MainController.Project);
      ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
      return;
    }

    // The "auth" value is itself a JSON object, so it is serialized back to text and parsed again
    // as string pairs.
    Dictionary<string, object> json = JsonConvert.DeserializeObject<Dictionary<string, object>>(reply);
    if(json.ContainsKey("auth")) {
      print(json["auth"]);
      Dictionary<string, string> auth = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["auth"].ToString());

      if(auth.ContainsKey("kick") && int.Parse(auth["kick"]) == 1) {
        if(auth["kickMsg"] != null && auth["kickMsg"] != string.Empty) {
          print(auth["kickMsg"]);
          ErrorNoticeController.Instance.DisplayError(auth["kickMsg"]);
        } else {
          print("Kick reason not specify!");
          ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
        }
        Application.LoadLevelAsync("Login_" + MainController.Project);
        return;
      }
      if(auth.ContainsKey("die") && auth["die"] != null && auth["die"] != string.Empty && int.Parse(auth["die"]) == 1) {
        print("Game is dead!");
        ErrorNoticeController.Instance.DisplayError("Game is offline");
        Application.LoadLevelAsync("GameContent_" + MainController.Project);
        return;
      }
      // An error message is shown, but processing goes on, so the identity fields below are still
      // applied.
      if(auth.ContainsKey("error") && auth["error"] != null && auth["error"] != string.Empty) {
        print(auth["error"]);
        ErrorNoticeController.Instance.DisplayError(auth["error"]);
      }
      if(auth.ContainsKey("playerid")) {
        MainController.Instance().playerid = auth["playerid"];
      } else {
        print("player id not found!");
        ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
      }
      if(auth.ContainsKey("ucurrency")) {
        MainController.Instance().ucurrency = auth["ucurrency"];
      } else {
        print("currency not found!");
        ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
      }
      if(auth.ContainsKey("username")) {
        MainController.Instance().username = auth["username"];
      } else {
        print("username not found!");
        ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
      }
    }

    Application.LoadLevelAsync("GameContent_" + MainController.Project);
  }
  void BackPressed() {

  }
  IEnumerator ConfirmExit() {
    yield return new WaitForSeconds(3);
  }

  /// <summary>
  /// Reuses the bet board as a result view. Betting controls are hidden, every bet button is
  /// disabled, and the three buttons that match the race result are switched to their highlighted
  /// sprite.
  /// </summary>
  public void ShowResultScreen() {
    BetScreen.SetActive(true);
    LastResultButton.SetActive(false);
    StartRaceButton.SetActive(false);
    BetLabel.SetActive(false);
    UndoButton.SetActive(false);
    MonkeyRaceBackground.SetActive(false);
    HistoryScreen.gameObject.transform.root.gameObject.SetActive(true);

    float[] payouts = new float[4];

    foreach(GameObject g in BetButtons) {
      g.GetComponent<Button>().interactable = false;

      // A button name can list the pair in either order, so both "Bet a-b" and "Bet b-a" are
      // checked. payouts[0] is the winning pair, payouts[1] winner with free monkey, payouts[2]
      // second with free monkey, payouts[3] the jackpot.
      if(g.name == ("Bet " + result[0] + "-" + result[1]) || g.name == ("Bet " + result[1] + "-" + result[0])) {
        payouts[0] = g.GetComponent<MonkeyBetButton>().GetPayout();
        g.GetComponent<MonkeyBetButton>().ChangeSprite(1);
      } else if(g.name == ("Bet " + result[0] + "-" + result[2]) || g.name == ("Bet " + result[2] + "-" + result[0])) {
        payouts[1] = g.GetComponent<MonkeyBetButton>().GetPayout();
        g.GetComponent<MonkeyBetButton>().ChangeSprite(1);
      } else if(g.name == ("Bet " + result[2] + "-" + result[1]) || g.name == ("Bet " + result[1] + "-" + result[2])) {
        payouts[2] = g.GetComponent<MonkeyBetButton>().GetPayout();
        g.GetComponent<MonkeyBetButton>().ChangeSprite(1);
      }
    }

    // payouts[3] stays 0 unless the reply carried a jackpot.
    if(jackpot > 0) {
      payouts[3] = jackpot;
    }

    resultPayout.Insert(0, payouts);
    // The win is shown truncated to whole units, so 12.75 displays as "12".
    WinText.text = ((int)winAmount).ToString();

    UpdateHistory();
    StartCoroutine("BetScreenTransition");
  }

  /// <summary>
  /// BetAmount is the chip size that CanBet checks against the remaining balance.
  /// </summary>
  public void ChangeBetAmount(int amount) {
    this.GetComponent<AudioSource>().Play();
    BetAmount = amount;
  }

  /// <summary>
  /// Stops each monkey's tween and animation. It then shows "winner - second" with the payrate
  /// captured in StartRace and, after four seconds, hands over to ShowResultScreen.
  /// </summary>
  public void EndRace() {
    MonkeyRaceBackground.GetComponent<AudioSource>().Stop();
    for(int i = 0; i < TotalMonkey; i++) {
      iTween.Stop(monkeyList[i]);
      monkeyList[i].GetComponent<MonkeySpriteController>().PlayAnimation("stop");
    }
    racing = false;
    ResultScreen.SetActive(true);
    ResultScreen.GetComponent<MonkeyResultController>().SetResult(result[0] + " - " + result[1]);
    ResultScreen.GetComponent<MonkeyResultController>().SetPayrate(payrate.ToString());
    StartCoroutine("EndRaceTransition");
  }
  /// <summary>
  /// True when both balances minus the stakes already on the board still cover one more chip. For
  /// example, balance 10, balance2 5, TotalBet 12 and BetAmount 5 give 3, which is below 5, so the
  /// result is false.
  /// </summary>
  public bool CanBet() {
    if(MainController.Instance().balance + MainController.Instance().balance2 - TotalBet >= BetAmount) {
      return true;
    } else {
      return false;
    }
   
  }
  IEnumerator EndRaceTransition() {
    yield return new WaitForSeconds(4);
    ResultScreen.SetActive(false);
    HideMonkeys();
    ShowResultScreen();
  }
  /// <summary>
  /// SkipButton is made visible here and hidden again by ShowBetScreen. The coroutine shows the
  /// win, waits two seconds and plays the coin clip only when something was won.
  /// </summary>
  IEnumerator BetScreenTransition() {
    SkipButton.SetActive(true);
    
    int tempWinAmount = 0;
    int jumpInterval = 1;
    int jumpValue = 2;

    WinText.text = ((int)winAmount).ToString();
    tempWinAmount = (int)winAmount;

    yield return new WaitForSeconds(2);

    float soundInterval = 0;
    if(winAmount > 0) {
      this.GetComponent<AudioSource>().PlayOneShot(CoinDropEndClip);
    }
  }
  /// <summary>
  /// Both coroutines are stopped by name, which works because they were started with string names.
  /// The credit texts are refreshed here because on the race path they still show the figures from
  /// before the reply updated MainController.
  /// </summary>
  public void SkipToBetScreen() {
    StopCoroutine("EndRaceTransition");
    StopCoroutine("BetScreenTransition");

    WinText.text = "0.00";
    
    CreditText.text = MainController.Instance().balance.ToString("f2");
    Credit2Text.text = MainController.Instance().balance2.ToString("f2");
    ShowBetScreen();
  }
  /// <summary>
  /// Start and undo are shown disabled; they stay that way until a bet is registered.
  /// </summary>
  public void ShowBetScreen() {
    Camera.main.transform.position = Vector3.zero;
    MonkeyRaceBackground.SetActive(false);
    BetScreen.SetActive(true);
    BetScreen.GetComponent<AudioSource>().Play();
    HistoryScreen.gameObject.transform.root.gameObject.SetActive(true);
    StartRaceButton.SetActive(true);
    StartRaceButton.GetComponent<Button>().interactable = false;
    UndoButton.SetActive(true);
    UndoButton.GetComponent<Button>().interactable = false;
    BetLabel.SetActive(true);
    SkipButton.SetActive(false);
    // Payouts are dealt without replacement from a copy of ODD, so no two buttons share a payout.
    // This needs at most as many buttons as ODD has entries; once the copy is empty, indexing it
    // fails.
    List<int> randomOdd = new List<int>();
    randomOdd.AddRange(ODD);
    for(int i = 0; i < BetButtons.Length; i++) {
      int ranNum = Random.Range(0, randomOdd.Count);
      BetButtons[i].GetComponent<MonkeyBetButton>().SetPayout(randomOdd[ranNum]);
      randomOdd.RemoveAt(ranNum);
      BetButtons[i].GetComponent<MonkeyBetButton>().ChangeSprite(0);
      BetButtons[i].GetComponent<Button>().interactable = true;
      BetButtons[i].GetComponent<MonkeyBetButton>().ClearBet();
    }
    // The undo stacks are not cleared here; StartRace and ClearAllBet do that.
    TotalBet = 0;
  }
  public void ClearAllBet() {
    this.GetComponent<AudioSource>().Play();
    for(int i = 0; i < BetButtons.Length; i++) {
      BetButtons[i].GetComponent<MonkeyBetButton>().ClearBet();
    }
    CreditText.text = MainController.Instance().balance.ToString("f2");
    Credit2Text.text = MainController.Instance().balance2.ToString("f2");
    TotalBet = 0;
    StartRaceButton.GetComponent<Button>().interactable = false;
    betList.Clear();
    amountList.Clear();
    UndoButton.GetComponent<Button>().interactable = false;
  }

  void UpdateHistory() {
    HistoryScreen.UpdateHistory(history);
  }

  /// <summary>
  /// Builds two underscore-joined strings in BetButtons order. For example, payouts 5, 20, 3 with
  /// stakes 0, 10, 0 give "5_20_3" and "0_10_0". The server answers with the race outcome.
  /// </summary>
  public void PlaceBet() {
    BetScreen.GetComponent<AudioSource>().Stop();
    this.GetComponent<AudioSource>().Play();

    string payout = "";
    string bet = "";

    for(int i = 0; i < BetButtons.Length; i++) {
      payout += BetButtons[i].GetComponent<MonkeyBetButton>().GetPayout().ToString();
      bet += BetButtons[i].GetComponent<MonkeyBetButton>().GetCurrentBet().ToString();
      if(i + 1 < BetButtons.Length) {
        payout += "_";
        bet += "_";
      }
    }

    print(payout);
    print(bet);

    GetMonkeyResult(payout, bet);
  }
  /// <summary>
  /// The display draws stakes from balance2 first and only the excess from balance. For example,
  /// with balance 100, balance2 20 and TotalBet 30, Credit2 shows 0.00 and Credit shows 90.00.
  /// </summary>
  public void CancelBet(int amount) {
    TotalBet -= amount;

    if(MainController.Instance().balance2 < TotalBet) {
      Credit2Text.text = (0).ToString("f2");
      CreditText.text = ((MainController.Instance().balance) - (TotalBet - MainController.Instance().balance2)).ToString("f2");
    } else {
      Credit2Text.text = (MainController.Instance().balance2 - TotalBet).ToString("f2");
      CreditText.text = MainController.Instance().balance.ToString("f2");
    }

    // This is an exact float comparison, so the start button is disabled only when the total
    // returns to exactly zero.
    if(TotalBet == 0) {
      StartRaceButton.GetComponent<Button>().interactable = false;
    }
  }

  /// <summary>
  /// Only ever disables the start button, when no button holds a positive stake; it never enables
  /// it.
  /// </summary>
  void CheckIfGotBet() {
    bool gotBet = false;
    for(int i = 0; i < BetButtons.Length; i++) {
      if(BetButtons[i].GetComponent<MonkeyBetButton>().GetCurrentBet() > 0) {
        gotBet = true;
        break;
      }
    }
    if(!gotBet) {
      StartRaceButton.GetComponent<Button>().interactable = false;
    }
  }

  /// <summary>
  /// SetupMonkeys must run before the lookup below because it fills result from serverResult.
  /// </summary>
  public void StartRace() {
    if(monkeyList.Count == 0) {
      CreateMonkeys();
    }

    SetupMonkeys();

    // GameObject.Find skips inactive objects, so the winning button must be found while BetScreen
    // is still active, before it is hidden a few lines down. The name is tried in both orders, as
    // in ShowResultScreen.
    GameObject winningButton = GameObject.Find("Bet " + result[0] + "-" + result[1]);

    if(winningButton == null) {
      winningButton = GameObject.Find("Bet " + result[1] + "-" + result[0]);
    }

    payrate = winningButton.GetComponent<MonkeyBetButton>().GetPayout();

    MonkeyRaceBackground.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    MonkeyRaceBackground.SetActive(true);
    BetScreen.SetActive(false);

    betList.Clear();
    amountList.Clear();

    StartCoroutine("ReadySetGo");
  }

  /// <summary>
  /// Shows the Wukong animation once; the activeSelf guard stops a second run from overlapping. The
  /// state length reads 0 until the animator has entered the clip, so it is polled each frame
  /// before waiting out that length and hiding the object.
  /// </summary>
  IEnumerator ShowWukong() {
    if(!Wukong.activeSelf) {
      Wukong.SetActive(true);
      float camWidth = Tools.GetCameraWidth();
      float camHeight = Tools.GetCameraHeight();
      Wukong.transform.localPosition = new Vector3(camWidth * 0.5f, camHeight * 0.5f, 5);
      Wukong.GetComponent<Animator>().Play("Wukong", 0);
      float wait = 0;
      while(wait == 0) {
        wait = Wukong.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
        yield return null;
      }

      yield return new WaitForSeconds(wait);

      Wukong.SetActive(false);
    }
  }

  /// <summary>
  /// Start sequence: ready pose, then a two-second pause, then a one-unit step over one second.
  /// After half a second the "Go" badge bounces in, and each monkey is released with GameStart.
  /// Setting racing afterwards turns on the camera follow in Update.
  /// </summary>
  IEnumerator ReadySetGo() {
    for(int i = 0; i < TotalMonkey; i++) {
      monkeyList[i].GetComponent<MonkeySpeedController>().Ready(0);
    }
    MonkeyRaceBackground.SetActive(true);
    yield return new WaitForSeconds(2);
    for(int i = 0; i < TotalMonkey; i++) {
      monkeyList[i].GetComponent<MonkeySpeedController>().Ready(1);

      iTween.MoveTo(monkeyList[i], iTween.Hash("y", monkeyList[i].transform.position.y + 1, "time", 1, "easetype", "linear"));
    }
    yield return new WaitForSeconds(0.5f);
    if(Go != null) {
      Go.transform.localScale = Vector3.zero;
      Go.SetActive(true);
      iTween.ScaleTo(Go, iTween.Hash("scale", new Vector3(1,1,1), "time", 0.25f, "easetype", iTween.EaseType.easeOutBounce));
      // Hides the badge one second after it appears, independently of this coroutine.
      Invoke("HideGo", 1);
    }
    for(int i = 0; i < TotalMonkey; i++) {
      monkeyList[i].GetComponent<MonkeySpeedController>().Ready(2);
      monkeyList[i].GetComponent<MonkeySpeedController>().GameStart();
    }
    MonkeyRaceBackground.GetComponent<AudioSource>().Play();
    racing = true;
    if(result[2] > 0) {
      ResultScreen.SetActive(true);
      ResultScreen.GetComponent<MonkeyResultController>().StartCoroutine("SetFreeMonkey", result[2]);
    }
    // Scrolls the background from 0 to -BackgroundHeight over AverageTime seconds after a 0.15 s
    // delay. For example, 2650 over 15 s is about 177 units per second. iTween calls
    // UpdateBackgroundPosition by name with each value.
    iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", -BackgroundHeight, "time", AverageTime, "easetype", "linear", "onupdate", "UpdateBackgroundPosition", "delay", 0.15f));
    if(jackpot > 0) {
      ResultScreen.SetActive(true);
      ResultScreen.GetComponent<MonkeyResultController>().StartCoroutine("SetJackpot", (int)jackpot);
    }
  }

  void HideGo() {
    Go.SetActive(false);
  }

  void UpdateBackgroundPosition(float value) {
    MonkeyRaceBackground.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, value);
  }

  /// <summary>
  /// Assumes serverResult holds three integers separated by underscores; GetMonkeyResultResult
  /// calls StartRace only when the result is non-empty.
  /// </summary>
  void SetupMonkeys() {
    // Finish times for the monkeys that are neither winner nor second. They are drawn without
    // replacement, so at most four other monkeys can be served.
    List<float> randomTime = new List<float>() { 15, 15.5f, 15.5f, 16 };

    float camWidth = Tools.GetCameraWidth();
    float camHeight = Tools.GetCameraHeight();

    //set start line
    StartPoint = (int)(-camHeight * 0.5f + 2.25f);

    // Lane spacing. For example, a camera width of 6 with 6 monkeys gives 0.9, so monkeys sit at x
    // = 0.9 × (i - 2.7), from -2.43 to 2.07.
    float offset = camWidth / TotalMonkey * 0.9f;

    string[] parts = serverResult.Split('_');

    result[0] = int.Parse(parts[0]);
    result[1] = int.Parse(parts[1]);
    result[2] = int.Parse(parts[2]);

    for(int i = 0; i < TotalMonkey; i++) {
      iTween.Stop(monkeyList[i]); // there is case, the monkey not stop right after the result return, and the new tween is invoked overhead
      monkeyList[i].GetComponent<MonkeySpriteController>().SetMonkeyAnimator(i);
      float time;
      // Monkey numbers are 1-based, hence the i + 1. The winner finishes in AverageTime and the
      // second half a second later.
      if(i + 1 == result[0]) {
        time = AverageTime;
      } else if(i + 1 == result[1]) {
        time = AverageTime + 0.5f;
      } else {
        int temprand = Random.Range(0, randomTime.Count);
        time = randomTime[temprand];
        randomTime.RemoveAt(temprand);
      }
      monkeyList[i].SetActive(true);
      monkeyStick[i].SetActive(true);
      monkeyList[i].GetComponent<MonkeySpeedController>().Setup();

      //assign eagle
      if(this.eagle == i + 1) {
        monkeyList[i].GetComponent<MonkeySpeedController>().Fall = true;
        monkeyList[i].GetComponent<MonkeySpeedController>().AssignTimeComplete(AverageTime);
      } else {
        monkeyList[i].GetComponent<MonkeySpeedController>().Fall = false;
        monkeyList[i].GetComponent<MonkeySpeedController>().AssignTimeComplete(time);
      }

      monkeyList[i].transform.position = new Vector3(offset * (i - 2.7f), StartPoint - 0.5f, 10);
      // Each stick runs from the bottom edge of the view (y = -camHeight / 2), 0.1 to the right of
      // its monkey and behind it at z = 15.
      monkeyStick[i].transform.position = new Vector3(monkeyList[i].transform.position.x, 0, 0) + new Vector3(0.1f, -camHeight * 0.5f, 15);

      monkeyStick[i].GetComponent<MonkeyBambooGenerator>().Reset();
    }

    Camera.main.transform.position = Vector3.zero;

    // The finish line sits Distance units above the start line.
    EndLine.transform.position = new Vector3(0, StartPoint + Distance, 12);
    EndLine.SetActive(true);
  }
  /// <summary>
  /// Called only while monkeyList is empty, so the prefabs are created once and reused for later
  /// races. Objects get 1-based names and Index values to match result numbers.
  /// </summary>
  void CreateMonkeys() {
    for(int i = 0; i < TotalMonkey; i++) {
      monkeyList.Add(Instantiate(MonkeyPrefab));
      monkeyList[i].name = ("Monkey" + (i + 1));

      monkeyStick.Add(Instantiate(StickPrefab));
      monkeyStick[i].name = ("Stick" + (i + 1));

      monkeyList[i].GetComponent<MonkeySpeedController>().Index = i + 1;
    }
  }
  void HideMonkeys() {
    EndLine.SetActive(false);
    foreach(GameObject g in monkeyList) {
      g.SetActive(false);
    }
    foreach(GameObject g in monkeyStick) {
      g.SetActive(false);
    }
  }
  /// <summary>
  /// Adds the stake to TotalBet and updates the display, drawing from balance2 first, as CancelBet
  /// does.
  /// </summary>
  public void BetPlaced(float amount) {
    this.GetComponent<AudioSource>().PlayOneShot(AddBetClip);

    TotalBet += amount;

    if(MainController.Instance().balance2 < TotalBet) {
      Credit2Text.text = (0).ToString("f2");
      CreditText.text = ((MainController.Instance().balance) - (TotalBet - MainController.Instance().balance2)).ToString("f2");
    } else {
      Credit2Text.text = (MainController.Instance().balance2 - TotalBet).ToString("f2");
    }
  }

  public void RegisterBetHistory(MonkeyBetButton button, int amount) {
    betList.Add(button);
    amountList.Add(amount);
    UndoButton.GetComponent<Button>().interactable = true;
  }
  /// <summary>
  /// Pops the latest button and amount together and asks that button to undo that amount. Undo is
  /// disabled once the stacks are empty; on an empty stack the method does nothing.
  /// </summary>
  public void UndoBet() {
    if(betList.Count > 0) {
      this.GetComponent<AudioSource>().PlayOneShot(UndoBetClip);
      betList[betList.Count - 1].UndoBet(amountList[amountList.Count - 1]);
      betList.RemoveAt(betList.Count - 1);
      amountList.RemoveAt(amountList.Count - 1);
      if(betList.Count == 0) {
        UndoButton.GetComponent<Button>().interactable = false;
      }
    }
  }
  public int GetUndoHistoryLength() {
    return betList.Count;
  }

  /// <summary>
  /// Disables input and shows loading until the reply arrives. A fresh request id is generated so
  /// GetMonkeyResultResult can match it against the id in the reply.
  /// </summary>
  public void GetMonkeyResult(string payout, string amount) {
    EventSystem.SetActive(false);
    LoadingController.Instance().ShowLoading();
    MonkeyApiController.myCallback += GetMonkeyResultResult;
    MonkeyApiController.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 0, SLOTID, 0, MainController.GenerateRequestID(), payout, amount);
  }
  /// <summary>
  /// Unsubscribes first so that only this one reply is handled here. A connection failure shows an
  /// error and leaves the scene as it is.
  /// </summary>
  public void GetMonkeyResultResult(string reply) {
    EventSystem.SetActive(true);
    LoadingController.Instance().HideLoading();
    MonkeyApiController.myCallback -= GetMonkeyResultResult;
    
    if(reply.IndexOf("connectionfail") > -1) {
      ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
      return;
    }

    print(reply);

    Dictionary<string, object> json = JsonConvert.DeserializeObject<Dictionary<string, object>>(reply);
    if(json.ContainsKey("slotArcadeResult")) {
      print(json["slotArcadeResult"]);
      // "slotArcadeResult" is a nested JSON object, re-serialized and parsed as string pairs. The
      // request id is checked only when the reply includes one.
      Dictionary<string, string> r = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["slotArcadeResult"].ToString());
      
      if(r.ContainsKey("requestid") && !MainController.IsSameRequestID(r["requestid"])) {
        print("Security breached, abondon ship!");
        ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
        return;
      }

      if(r["die"] != null && int.Parse(r["die"]) == 1) {
        print("Game is dead!");
        ErrorNoticeController.Instance.DisplayError("Game is offline");
        Application.LoadLevelAsync("GameContent_" + MainController.Project);
        return;
      }

      // An error message is shown but does not stop processing; kick and die replies leave the
      // scene instead.
      if(r["error"] != null) {
        print(r["error"]);
        ErrorNoticeController.Instance.DisplayError(r["error"]);
      }
      if(r.ContainsKey("kick") && int.Parse(r["kick"]) == 1) {
        if(r["kickMsg"] != string.Empty && r["kickMsg"] != null) {
          print(r["kickMsg"]);
          ErrorNoticeController.Instance.DisplayError(r["kickMsg"]);
        } else {
          print("Kick reason not specify!");
          ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
        }
        Application.LoadLevelAsync("Login_" + MainController.Project);
        return;
      }

      if(!r.ContainsKey("history")) {
        print("There must be a history to tell!");
        history = string.Empty;
      } else {
        history = r["history"];
      }

      // A missing or empty result means there is no race to play: the bet board opens and no
      // balances are read. Otherwise the race fields below are required.
      bool canPlay = false;
      if(!r.ContainsKey("result")) {
        canPlay = true;
        serverResult = string.Empty;
      } else if(r["result"] == string.Empty) {
        serverResult = string.Empty;
        canPlay = true;
      } else {
        serverResult = r["result"];
      }

      if(!canPlay) {
        if(!r.ContainsKey("eagle")) {
          print("There must be a eagle result!");
          eagle = 0;
        } else {
          eagle = int.Parse(r["eagle"]);
        }

        if(!r.ContainsKey("jackpot")) {
          print("What, jackpot don't exist!?");
          jackpot = 0;
        } else {
          jackpot = float.Parse(r["jackpot"]);
        }

        // A reply without a win amount or new balances is abandoned here, before any race starts.
        if(!r.ContainsKey("winamt")) {
          print("Time to pay back!");
          winAmount = 0;
          ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
          return;
        } else {
          winAmount = float.Parse(r["winamt"]);
        }

        if(!r.ContainsKey("playernewbalance")) {
          print("How are you going to play if you don have balance?");
          ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
          return;
        } else {
          print(double.Parse(r["playernewbalance"]));
          // The new balances overwrite MainController's values. On the race path they are not
          // shown until SkipToBetScreen refreshes the texts.
          MainController.Instance().balance = double.Parse(r["playernewbalance"]);
        }

        if(!r.ContainsKey("playernewcredit")) {
          print("How are you going to play if you don have credit?");
          ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
          return;
        } else {
          print(double.Parse(r["playernewcredit"]));
          MainController.Instance().balance2 = double.Parse(r["playernewcredit"]);
        }
      }

      print(canPlay);

      if(canPlay) {
        CreditText.text = MainController.Instance().balance.ToString("f2");
        Credit2Text.text = MainController.Instance().balance2.ToString("f2");
        UpdateHistory();
        ShowBetScreen();
      } else {
        // The history panel is hidden during the race; ShowResultScreen and ShowBetScreen show it
        // again.
        HistoryScreen.gameObject.transform.root.gameObject.SetActive(false);
        StartRace();
      }
    } else {
      ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
    }
  }

  /// <summary>
  /// Returns the falling monkey's number from the last race reply, or 0 when none; needs the
  /// singleton set in Awake.
  /// </summary>
  public static int GetEagle() {
    return Instance().eagle;
  }

  /// <summary>
  /// Stakes on the board not yet sent with PlaceBet.
  /// </summary>
  public float GetTotalBet() {
    return TotalBet;
  }
}
