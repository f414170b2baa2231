/*
 * Runs a Dragon Tiger table. The player picks a chip and places bets on dragon, tie or tiger. Deal
 * then sends the stake to the server through DragonTigerApi and disables input. ReturnedResult
 * stores the server's balances, history and result code, and ResultGenerator draws card points and
 * suits that agree with that code. The ShowResult coroutine reveals the cards, announces the
 * winner, refreshes the balances and history, and calls Reset to reopen betting. Bets are kept
 * both as per-area totals and as parallel lists of area and chip index, which Deal hands on to
 * Rebet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;

public class DragonTigerMain : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. The static accessors below all read through it, so they reach the most
    /// recently awakened table.
    /// </summary>
    private static DragonTigerMain instance;
    public const int GameID = 2;
    static public float SuitWidth = 0.07692308f;
    static public float SuitHeight = 0.25f;

    #region NOT_ASSIGN_ON_INSPECTOR
    /// <summary>
    /// Display copies of MainController's two balances. Deal lowers playerCredit by the stake, and
    /// ComputeBalance overwrites both fields with the server's figures after each round.
    /// </summary>
    private double playerCredit;
    private double playerCredit2;
    private double totalBet;
    private double totalWin;
    private double currentBet;
    private string history;
    private string result;

    private int tigerPoint;
    private int tigerCardSymbol;

    private int dragonPoint;
    private int dragonCardSymbol;

    double currentChipValue;
    int chipIndex;

    private double tigerBet;
    private double dragonBet;
    private double tieBet;

    /// <summary>
    /// Filled by Deal from the current round. previousBetAreas starts empty, so Reset and CancelBet
    /// keep Rebet hidden until a first Deal.
    /// </summary>
    private double previousBet;
    private List<int> previousBetChips;
    private List<int> previousBetAreas = new List<int>();

    /// <summary>
    /// Parallel lists with one entry per chip placed this round: the area code (0 dragon, 1 tie, 2
    /// tiger) and the chip index. Reset, which Start calls before any bet, creates them.
    /// </summary>
    private List<int> saveBetAreas;
    private List<int> saveBetChips;
    #endregion

    public GameObject EventSystem;
    /// <summary>
    /// Chip denominations indexed by chipIndex. Start takes element 0 as the default chip, so the
    /// array needs at least one entry.
    /// </summary>
    public float[] ChipValue;

    public GameObject CancelButton;
    public GameObject DealButton;
    public GameObject RebetButton;

    public GameObject GameGuide;

    public Transform[] ChipReferencePoint;

    public DragonTigerBetButton BetDragonArea;
    public DragonTigerBetButton BetTigerArea;
    public DragonTigerBetButton BetTieArea;

    public Text TextCredit;
    public Text TextCredit2;
    public Text TextTotalBet;
    public Text TextTotalWin;
    public Text TextWinner;
    public Text TextWin;

    //Card
    public DragonTigerCard DragonCard;
    public DragonTigerCard TigerCard;

    public Image DragonImage;
    public Image TigerImage;
    public Image TieImage;

    //History
    public DragonTigerHistoryController historyController;

    public Vector3 WinPosition;

    public AudioClip ChipSelected, ChipPlaced;
    public AudioClip TigerWin, Tie, DragonWin;
    public AudioClip PlaceYourBet;
    public AudioClip Button;

    public AudioSource Audio;

    public Image BlinkingBG;

    public Image BalancePanel;

    /// <summary>
    /// Upper limit on the round's combined stake across all three areas, checked in PlaceBet.
    /// </summary>
    public int MaxBet = 10000;

    public static DragonTigerMain Instance()
    {
        return DragonTigerMain.instance;
    }

    void Awake()
    {
        if (LoadingController.Instance())
        {
            LoadingController.Instance().HideLoading();
        }
        instance = this;
    }

    void Start()
    {
        currentChipValue = ChipValue[0];
        chipIndex = 0;

        GameGuide.SetActive(false);
        RebetButton.SetActive(false);

        Reset();
        GetUserCredit();
        GetUserHistory();
    }

    void Update()
    {
        // The back key exits only while the EventSystem is active. StartRound and ExitGame
        // deactivate it, so a pending request or a round on screen ignores the key.
        if(Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if(EventSystem.activeSelf == true)
                {
                    ExitGame();
                }
            }
        }
    }

    bool showGuide;
    #region Guide
    public void DisplayGuide()
    {
        // Toggles, so the same button both opens and closes the guide.
        showGuide = !showGuide;
        GameGuide.SetActive(showGuide);
    }

    public void CloseGameGuide()
    {
        showGuide = false;
        GameGuide.SetActive(false);
    }
    #endregion

    #region API_TEST
    void GetUserCredit()
    {
        playerCredit = MainController.Instance().balance;
        playerCredit2 = MainController.Instance().balance2;

        TextCredit.text = playerCredit.ToString("f2");
        TextCredit2.text = playerCredit2.ToString("f2");
    }

    /// <summary>
    /// Input stays disabled until ExitResult runs.
    /// </summary>
    public void ExitGame() {
        EventSystem.SetActive(false);
        LoadingController.Instance().ShowLoading();
        // Subscribes before sending. ExitResult removes itself on arrival, so it handles a single
        // reply.
        DragonTigerApi.myCallback += ExitResult;
        DragonTigerApi.ExitGame(MainController.Instance().ssid, MainController.Instance().username, GameID);
    }
    public void ExitResult(string s) {
        EventSystem.SetActive(true);
        DragonTigerApi.myCallback -= ExitResult;
        // Even when the connection fails, the player leaves the table for the game content scene
        // and sees the error.
        if (s.IndexOf("connectionfail") > -1)
        {
            Application.LoadLevelAsync("GameContent_" + MainController.Project);
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }

        var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
        if (jsonObject.ContainsKey("auth"))
        {
            print(jsonObject["auth"]);
            // The "auth" value holds nested JSON and is parsed a second time as a string-to-string
            // map.
            var authResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonObject["auth"].ToString());
            // A kick sends the player to the login scene instead of the game content scene. No
            // auth fields are copied.
            if (authResult.ContainsKey("kick") && int.Parse(authResult["kick"]) == 1)
            {
                if (authResult["kickMsg"] == null || authResult["kickMsg"] == string.Empty)
                {
                    print("Kick reason not specify!");
                    ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
                }
                else
                {
                    print(authResult["kickMsg"]);
                    ErrorNoticeController.Instance.DisplayError(authResult["kickMsg"]);
                }
                Application.LoadLevelAsync("Login_" + MainController.Project);
                return;
            }

            // An offline game only shows a message; the remaining fields are still read and the
            // scene still changes.
            if (authResult.ContainsKey("die") && authResult["die"] != null && authResult["die"] != string.Empty && int.Parse(authResult["die"]) == 1)
            {
                print("Game is dead!");
                ErrorNoticeController.Instance.DisplayError("Game is offline");
            }

            if (authResult.ContainsKey("error") && authResult["error"] != null)
            {
                print(authResult["error"]);
                ErrorNoticeController.Instance.DisplayError(authResult["error"]);
            }

            // Each identity field is copied into MainController when present. A missing one shows
            // an error but does not stop the others.
            if (authResult.ContainsKey("playerid"))
            {
                MainController.Instance().playerid = authResult["playerid"];
            }
            else
            {
                print("player id not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

            if (authResult.ContainsKey("ucurrency"))
            {
                MainController.Instance().ucurrency = authResult["ucurrency"];
            }
            else
            {
                print("currency not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

            if (authResult.ContainsKey("username"))
            {
                MainController.Instance().username = authResult["username"];
            }
            else
            {
                print("username not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

            // The balances are optional; when absent, MainController keeps its current values
            // without any message.
            if (authResult.ContainsKey("playernewbalance"))
            {
                MainController.Instance().balance = double.Parse(authResult["playernewbalance"]);
            }

            if (authResult.ContainsKey("playernewcredit"))
            {
                MainController.Instance().balance2 = double.Parse(authResult["playernewcredit"]);
            }
        }
        // Every path that is neither a connection failure nor a kick ends here.
        Application.LoadLevelAsync("GameContent_" + MainController.Project);
    }

    /// <summary>
    /// Checks run in order: the dragon and tiger exclusivity, then MaxBet, then the combined
    /// balance. The first failure shows a message in the current language and places nothing. Area
    /// codes are 0 dragon, 1 tie and 2 tiger.
    /// </summary>
    public void PlaceBet(int area)
    {
        switch (area)
        {
            // Dragon is refused once any tiger chip is down, and tiger once any dragon chip is
            // down. Tie has no case here, so it is always allowed alongside either.
            case 0: //Dragon
                if (tigerBet > 0)
                {
                    if (MainController.Instance().CurrentLanguage == MainController.Language.English)
                    {
                        ErrorNoticeController.Instance.DisplayError("You can only bet on tiger and draw.");
                    }
                    else
                    {
                        ErrorNoticeController.Instance.DisplayError("你只能在老虎与和下注 ");
                    }
                    return;
                }
                break;
            case 2://Tiger
                if (dragonBet > 0)
                {
                    if (MainController.Instance().CurrentLanguage == MainController.Language.English)
                    {
                        ErrorNoticeController.Instance.DisplayError("You can only bet on dragon and draw.");
                    }
                    else
                    {
                        ErrorNoticeController.Instance.DisplayError("你只能在龙与和下注 ");
                    }
                    return;
                }
                break;
        }

        // With MaxBet 10000, totalBet 9900 and a 200 chip, 10100 exceeds the cap and the chip is
        // refused.
        if (totalBet + currentChipValue > MaxBet)
        {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
            {
                ErrorNoticeController.Instance.DisplayError("You can only bet not more than " + MaxBet + " credit.");
            }
            else
            {
                ErrorNoticeController.Instance.DisplayError("你只能下注少于 " + MaxBet + " 余额.");
            }
            return;
        }

        // Both balances count together. With balance 100, balance2 50, totalBet 140 and a 20 chip,
        // the result is -10 and the chip is refused.
        if(MainController.Instance().balance + MainController.Instance().balance2 - totalBet - currentChipValue< 0)
        {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
            {
                ErrorNoticeController.Instance.DisplayError("You are out of credit to bet.");
            }
            else
            {
                ErrorNoticeController.Instance.DisplayError("你已下注超出你的余额");
            }
            return;
        }

        Audio.PlayOneShot(ChipPlaced);

        switch (area)
        {
            case 0:
                dragonBet += currentChipValue;
                BetDragonArea.PlaceChip(new Vector2(ChipReferencePoint[chipIndex].position.x, ChipReferencePoint[chipIndex].position.y), chipIndex);
                break;
            case 1:
                tieBet += currentChipValue;
                BetTieArea.PlaceChip(new Vector2(ChipReferencePoint[chipIndex].position.x, ChipReferencePoint[chipIndex].position.y), chipIndex);
                break;
            case 2:
                tigerBet += currentChipValue;
                BetTigerArea.PlaceChip(new Vector2(ChipReferencePoint[chipIndex].position.x, ChipReferencePoint[chipIndex].position.y), chipIndex);
                break;
        }
        // Recorded so that Deal can hand this round's chips on to Rebet.
        saveBetAreas.Add(area);
        saveBetChips.Add(chipIndex);

        totalBet = dragonBet + tieBet + tigerBet;
        // The stake is shown as drawn from balance2 first, then from balance. With balance2 50,
        // balance 100 and totalBet 80, Credit2 shows 0.00 and Credit shows 70.00. The credit
        // fields themselves stay unchanged.
        TextCredit2.text = ((totalBet > MainController.Instance().balance2) ? 0 : MainController.Instance().balance2 - totalBet).ToString("f2");
        if (totalBet > MainController.Instance().balance2)
        {
            TextCredit.text = (MainController.Instance().balance - (totalBet - MainController.Instance().balance2)).ToString("f2");

        }
        TextTotalBet.text = totalBet.ToString("f2");


        CancelButton.SetActive(true);
        RebetButton.SetActive(false);

        // Only the first chip of a round finds Deal disabled, so the elastic grow-in plays once
        // per round, from the zero scale Reset leaves.
        if (!DealButton.GetComponent<Button>().interactable)
        {
            DealButton.GetComponent<Button>().interactable = true;
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.25f, "easetype", iTween.EaseType.easeOutElastic, "onupdate", (System.Action<System.Object>)((value) =>
            {
                DealButton.GetComponent<RectTransform>().localScale = new Vector3((float)value, (float)value, (float)value);
            })));
        }
    }

    /// <summary>
    /// index points into both ChipValue and ChipReferencePoint, so both arrays must have the same length.
    /// </summary>
    public void ChangeChipValue(int index)
    {
        Audio.PlayOneShot(ChipSelected);
        // Later PlaceBet calls add this value to the chosen area and draw the chip sprite at
        // ChipReferencePoint[index].
        currentChipValue = ChipValue[index];
        chipIndex = index;
    }

    public void NextMatch()
    {
        // Sends another round with the current area totals but skips Deal's bookkeeping, so
        // playerCredit and the previous-bet record stay as they are.
        StartRound();
    }

    public void Rebet()
    {
        Audio.PlayOneShot(Button);
        // Both balances together, as PlaceBet checks them.
        if (MainController.Instance().balance + MainController.Instance().balance2 - previousBet < 0)
        {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
            {
                ErrorNoticeController.Instance.DisplayError("You don't have enough credit to rebet");
            }
            else
            {
                ErrorNoticeController.Instance.DisplayError("余额不足来跟回上盘下注");
            }
            return;
        }

        // The lists are copied because Deal gives previousBetAreas and previousBetChips the very
        // list objects later filled by PlaceBet. Copying keeps new chips out of the stored record.
        saveBetAreas = new List<int>(previousBetAreas);
        saveBetChips = new List<int>(previousBetChips);
        totalBet = previousBet;

        // Replays each recorded chip in the same area with the same chip index. Its value is added
        // to that area's total and its sprite is placed again.
        for (int i = 0; i < previousBetAreas.Count; ++i)
        {
            Audio.PlayOneShot(ChipPlaced);

            switch (previousBetAreas[i])
            {
                case 0:
                    dragonBet += ChipValue[previousBetChips[i]];
                    BetDragonArea.PlaceChip(new Vector2(ChipReferencePoint[previousBetChips[i]].position.x, ChipReferencePoint[previousBetChips[i]].position.y), previousBetChips[i]);
                    break;
                case 1:
                    tieBet += ChipValue[previousBetChips[i]];
                    BetTieArea.PlaceChip(new Vector2(ChipReferencePoint[previousBetChips[i]].position.x, ChipReferencePoint[previousBetChips[i]].position.y), previousBetChips[i]);
                    break;
                case 2:
                    tigerBet += ChipValue[previousBetChips[i]];
                    BetTigerArea.PlaceChip(new Vector2(ChipReferencePoint[previousBetChips[i]].position.x, ChipReferencePoint[previousBetChips[i]].position.y), previousBetChips[i]);
                    break;
            }
        }

        TextCredit.text = (playerCredit - totalBet).ToString("f2");
        TextTotalBet.text = totalBet.ToString("f2");

        RebetButton.SetActive(false);
        CancelButton.SetActive(true);

        if (!DealButton.GetComponent<Button>().interactable)
        {
            DealButton.GetComponent<Button>().interactable = true;
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.25f, "easetype", iTween.EaseType.easeOutElastic, "onupdate", (System.Action<System.Object>)((value) =>
            {
                DealButton.GetComponent<RectTransform>().localScale = new Vector3((float)value, (float)value, (float)value);
            })));
        }
    }

    public void CancelBet()
    {
        Audio.PlayOneShot(Button);
        // PlaceBet never changes playerCredit or playerCredit2, so restoring the texts from them
        // undoes the preview of the stake.
        tieBet = dragonBet = tigerBet = totalBet = 0;
        totalWin = 0;

        TextTotalBet.text = "0";
        TextCredit.text = playerCredit.ToString("f2");
        TextCredit2.text = playerCredit2.ToString("f2");

        CancelButton.SetActive(false);
        // Rebet is offered only once a previous Deal has stored some chips.
        if (previousBetAreas.Count != 0)
        {
            RebetButton.SetActive(true);
        }

        DealButton.GetComponent<Button>().interactable = false;
        RebetButton.GetComponent<Button>().interactable = true;

        // Shrinks Deal to zero scale, back to the hidden state Reset gives it.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.1f, "easetype", "linear", "onupdate", (System.Action<System.Object>)((value) =>
        {
            DealButton.GetComponent<RectTransform>().localScale = new Vector3((float)value, (float)value, (float)value);
        })));

        BetDragonArea.Reset();
        BetTigerArea.Reset();
        BetTieArea.Reset();

        // Fresh lists are made instead of clearing the old ones. After a Deal, the previous-bet
        // fields refer to these same objects, and clearing them would erase Rebet's record.
        saveBetAreas = new List<int>();
        saveBetChips = new List<int>();
    }

    /// <summary>
    /// Deal becomes interactable only after a chip is placed, so totalBet is above zero here. The
    /// current lists are handed over by reference, and Reset or CancelBet later replace the save
    /// lists with new ones.
    /// </summary>
    public void Deal()
    {
        playerCredit -= totalBet;
        previousBet = totalBet;
        previousBetAreas = saveBetAreas;
        previousBetChips = saveBetChips;
        StartRound();
    }

    /// <summary>
    /// Plays the winner and background animations for two seconds, then hides them.
    /// </summary>
    IEnumerator WinnerAnimation(Image winnerImage)
    {
        BlinkingBG.GetComponent<Animator>().enabled = true;
        winnerImage.enabled = true;
        winnerImage.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(2f);
        winnerImage.GetComponent<Animator>().enabled = false;
        winnerImage.enabled = false;
        BlinkingBG.GetComponent<Animator>().enabled = false;
        // Disabling the Animator does not reset the image, so its color is set fully transparent
        // to hide the background.
        BlinkingBG.color = new Color(0, 0, 0, 0);
    }

    /// <summary>
    /// Returns the table to the betting state. Start calls it, and so does the end of ShowResult.
    /// </summary>
    void Reset()
    {
        // Stops any coroutine on this component, such as a WinnerAnimation still running.
        StopAllCoroutines();
        TextWinner.gameObject.SetActive(false);
        TextWin.gameObject.SetActive(false);

        TigerCard.Reset();
        DragonCard.Reset();

        // -1 marks that no card has been drawn for either side.
        tigerPoint = tigerCardSymbol = dragonPoint = dragonCardSymbol = -1;
        tieBet = dragonBet = tigerBet = totalBet = 0;
        totalWin = 0;

        TextTotalBet.text = "0";
        TextTotalWin.text = "0.00";

        CancelButton.SetActive(false);
        if (previousBetAreas.Count != 0)
        {
            RebetButton.SetActive(true);
        }

        RebetButton.GetComponent<Button>().interactable = true;
        DealButton.GetComponent<Button>().interactable = false;
        // Deal stays hidden at zero scale until PlaceBet or Rebet grows it.
        DealButton.GetComponent<RectTransform>().localScale = Vector3.zero;

        BetDragonArea.gameObject.SetActive(true);
        BetTigerArea.gameObject.SetActive(true);
        BetTieArea.gameObject.SetActive(true);

        BetDragonArea.Reset();
        BetTigerArea.Reset();
        BetTieArea.Reset();


        saveBetAreas = new List<int>();
        saveBetChips = new List<int>();

        TigerImage.enabled = false;
        DragonImage.enabled = false;
        TieImage.enabled = false;

        // Input comes back here, ending the lockout that StartRound began.
        EventSystem.SetActive(true);
        Audio.PlayOneShot(PlaceYourBet);

        TextWinner.gameObject.SetActive(false);
        TextWin.gameObject.SetActive(false);

    }

    void StartRound()
    {
        Audio.PlayOneShot(Button);
        // Input stays off until ReturnedResult re-enables it on an error, or ShowResult ends in
        // Reset.
        EventSystem.SetActive(false);
        GetResult();
    }

    /// <summary>
    /// Timeline after the cards move in: dragon revealed at 0.5 s, tiger at 1.5 s, winner at 3.25
    /// s, cards out at 6.25 s, then balances and Reset at 7.25 s.
    /// </summary>
    IEnumerator ShowResult()
    {
        DragonCard.CardMoveIn();
        TigerCard.CardMoveIn();


        yield return new WaitForSeconds(0.5f);
        DragonCard.Reveal(dragonCardSymbol, dragonPoint);

        yield return new WaitForSeconds(1f);
        TigerCard.Reveal(tigerCardSymbol, tigerPoint);

        yield return new WaitForSeconds(1f);
        // The higher point wins and equal points tie. The tie branch leaves TextWin hidden.
        if (tigerPoint > dragonPoint)
        {
            yield return new WaitForSeconds(.75f);
            Audio.PlayOneShot(TigerWin);
            TextWinner.gameObject.SetActive(true);
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
            {
                TextWinner.text = "TIGER";
            }
            else
            {
                TextWinner.text = "虎";
            }
            TextWin.gameObject.SetActive(true);
            StartCoroutine(WinnerAnimation(TigerImage));

        }
        else if (tigerPoint == dragonPoint)
        {
            yield return new WaitForSeconds(.75f);
            TextWinner.gameObject.SetActive(true);
            Audio.PlayOneShot(Tie);
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
            {
                TextWinner.text = "TIE";
            }
            else
            {
                TextWinner.text = "和";
            }
            StartCoroutine(WinnerAnimation(TieImage));
        }
        else
        {
            yield return new WaitForSeconds(.75f);
            Audio.PlayOneShot(DragonWin);
            TextWinner.gameObject.SetActive(true);
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
            {
                TextWinner.text = "DRAGON";
            }
            else
            {
                TextWinner.text = "龙";
            }
            TextWin.gameObject.SetActive(true);
            StartCoroutine(WinnerAnimation(DragonImage));
        }
        // totalWin holds the server's "winamt" read in ReturnedResult.
        TextTotalWin.text = totalWin.ToString("f2");
        yield return new WaitForSeconds(3f);

        DragonCard.CardMoveOut();
        TigerCard.CardMoveOut();

        yield return new WaitForSeconds(1f);

        // Balances and history refresh before Reset reopens betting.
        ComputeBalance();
        Reset();
    }

    void ComputeBalance()
    {
        // Takes the balances that ReturnedResult stored in MainController, replacing the
        // playerCredit that Deal lowered.
        playerCredit = MainController.Instance().balance;
        playerCredit2 = MainController.Instance().balance2;
        TextCredit.text = playerCredit.ToString("f2");
        TextCredit2.text = playerCredit2.ToString("f2");
        historyController.AssignResultHistory(history);
    }

    /// <summary>
    /// Builds card points matching the server code r: 1 means tiger wins, 2 means tie, and anything
    /// else means dragon wins. Random.Range with ints excludes its upper bound, so points run from
    /// 1 to 12. Pairs that don't fit are redrawn; for example, with r 1, tiger 4 and dragon 9 is
    /// drawn again.
    /// </summary>
    void ResultGenerator(int r)
    {
        do
        {
            tigerPoint = UnityEngine.Random.Range(1, 13);
            dragonPoint = UnityEngine.Random.Range(1, 13);

            if (r == 1 && tigerPoint > dragonPoint)
            {
                break;
            }
            else if (r == 2)
            {
                // A tie copies dragon's point to tiger, so it always ends on the first pass.
                tigerPoint = dragonPoint;
                break;
            }
            else if (r != 1 && tigerPoint < dragonPoint)
            {
                break;
            }

        } while (true);

        // RemoveAt works by index and each value equals its index here, so dragon always gets a
        // different suit. If tiger draws 2, dragon chooses from {0, 1, 3}.
        List<int> symbols = new List<int>() { 0, 1, 2, 3 };

        tigerCardSymbol = symbols[UnityEngine.Random.Range(0, symbols.Count)];

        symbols.RemoveAt(tigerCardSymbol);

        dragonCardSymbol = symbols[UnityEngine.Random.Range(0, symbols.Count)];
    }

    /// <summary>
    /// Widens the panel by the gap between the text's preferred width and its current rect width. A
    /// preferred width of 180 with a rect of 150 adds 30.
    /// </summary>
    void AdjustBalancePanelWidth()
    {
        BalancePanel.GetComponent<RectTransform>().sizeDelta
                = BalancePanel.GetComponent<RectTransform>().sizeDelta
                + new Vector2(
                    (TextCredit.preferredWidth - TextCredit.GetComponent<RectTransform>().rect.width),
                    0
                );
    }

    /// <summary>
    /// Static access through the singleton for other scripts. It needs Awake to have run first.
    /// </summary>
    public static double GetCurrentChipValue()
    {
        return Instance().currentChipValue;
    }

    public static double GetTotalBet()
    {
        return Instance().totalBet;
    }

    #endregion

    #region API_REAL
    /// <summary>
    /// Reuses the result request with "0" for pay rates and bets. HistoryResult reads only the
    /// history from the reply.
    /// </summary>
    void GetUserHistory()
    {
        DragonTigerApi.myCallback += HistoryResult;
        DragonTigerApi.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, GameID, MainController.Instance().lockfreespinmode, MainController.GenerateRequestID(), "0", "0");
    }

    public void HistoryResult(string s)
    {
        DragonTigerApi.myCallback -= HistoryResult;
        if (s.IndexOf("connectionfail") > -1)
        {
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }

        var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
        if (jsonObject.ContainsKey("slotArcadeResult"))
        {
            print(jsonObject["slotArcadeResult"]);
            var slotArcadeResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonObject["slotArcadeResult"].ToString());
            // An offline game sends the player back to the game content scene.
            if (slotArcadeResult["die"] != null && int.Parse(slotArcadeResult["die"]) == 1)
            {
                print("the game is dead!");
                ErrorNoticeController.Instance.DisplayError("Game is offline.");
                Application.LoadLevelAsync("GameContent_" + MainController.Project);
                return;
            }
            if (slotArcadeResult["error"] != null)
            {
                print(slotArcadeResult["error"]);
                ErrorNoticeController.Instance.DisplayError(slotArcadeResult["error"]);
            }
            // A kick shows the reason, or a default when the reason is empty, and goes to the
            // login scene.
            if (slotArcadeResult["kick"] != null && int.Parse(slotArcadeResult["kick"]) == 1)
            {
                print("Kick!");
                if (slotArcadeResult["kickMsg"] != null)
                {
                    if (slotArcadeResult["kickMsg"].Length == 0)
                    {
                        ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
                    }
                    else
                    {
                        ErrorNoticeController.Instance.DisplayError(slotArcadeResult["kickMsg"]);
                    }
                }
                Application.LoadLevelAsync("Login_" + MainController.Project);
                return;
            }
            // A missing or mismatched request id is only logged, and processing goes on.
            if (!slotArcadeResult.ContainsKey("requestid"))
            {
                print("Don't have request id!");
            }
            else if (!MainController.IsSameRequestID(slotArcadeResult["requestid"]))
            {
                print("Different request id!");
            }
            if (slotArcadeResult["history"] == null)
            {
                print("I want to learn history!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
            else
            {
                history = slotArcadeResult["history"].ToString();
            }
            // Passed even when the reply had no history, in which case the earlier value of the
            // field is used.
            historyController.AssignResultHistory(history);
        }
    }

    /// <summary>
    /// Both strings list tiger, tie and dragon in that order, joined by underscores. Bets of tiger
    /// 0, tie 10 and dragon 50 send "0_10_50".
    /// </summary>
    void GetResult()
    {
        string payRate = BetTigerArea.GetPayRate() + "_" + BetTieArea.GetPayRate() + "_" + BetDragonArea.GetPayRate();
        string currentBet = tigerBet + "_" + tieBet + "_" + dragonBet;
        DragonTigerApi.myCallback += ReturnedResult;
        print(MainController.Instance().playerid);
        print(GameID);
        print(MainController.Instance().lockfreespinmode);
        print(MainController.GenerateRequestID());
        DragonTigerApi.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, GameID, MainController.Instance().lockfreespinmode, MainController.GenerateRequestID(), payRate, currentBet);
    }

    public void ReturnedResult(string s)
    {
        DragonTigerApi.myCallback -= ReturnedResult;
        if (LoadingController.Instance())
        {
            LoadingController.Instance().HideLoading();
        }
        // Input is re-enabled with the bets still on the table, so the player can deal again.
        if (s.IndexOf("connectionfail") > -1)
        {
            EventSystem.SetActive(true);
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }

        var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
        if (jsonObject.ContainsKey("slotArcadeResult"))
        {
            print(jsonObject["slotArcadeResult"]);
            var slotArcadeResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonObject["slotArcadeResult"].ToString());

            if (slotArcadeResult["die"] != null && int.Parse(slotArcadeResult["die"]) == 1)
            {
                print("the game is dead!");
                ErrorNoticeController.Instance.DisplayError("Game is offline.");
                Application.LoadLevelAsync("GameContent_" + MainController.Project);
                return;
            }

            if (slotArcadeResult.ContainsKey("error") && slotArcadeResult["error"] != null)
            {
                print(slotArcadeResult["error"]);
                ErrorNoticeController.Instance.DisplayError(slotArcadeResult["error"]);
            }

            if (slotArcadeResult["kick"] != null && int.Parse(slotArcadeResult["kick"]) == 1)
            {
                print("Kick!");
                if (slotArcadeResult["kickMsg"] != null)
                {
                    if (slotArcadeResult["kickMsg"].Length == 0)
                    {
                        ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
                    }
                    else
                    {
                        ErrorNoticeController.Instance.DisplayError(slotArcadeResult["kickMsg"]);
                    }
                }
                Application.LoadLevelAsync("Login_" + MainController.Project);
                return;
            }
            if (!slotArcadeResult.ContainsKey("requestid"))
            {
                print("Don't have request id!");
            }
            else if (!MainController.IsSameRequestID(slotArcadeResult["requestid"]))
            {
                print("Different request id!");
            }
            if (!slotArcadeResult.ContainsKey("history"))
            {
                print("I want to learn history!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
            else
            {
                history = slotArcadeResult["history"];
            }
            // Without a result no cards can be drawn, so the round stops here and input is
            // re-enabled.
            if (!slotArcadeResult.ContainsKey("result"))
            {
                print("I got to have something to show!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
                EventSystem.SetActive(true);
                return;
            }
            else
            {
                result = slotArcadeResult["result"];
            }
            if (!slotArcadeResult.ContainsKey("winamt"))
            {
                print("Let me win some money!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
            else
            {
                // winamt is parsed as a float and stored in the double field.
                totalWin = float.Parse(slotArcadeResult["winamt"]);
            }
            if (!slotArcadeResult.ContainsKey("playernewbalance"))
            {
                print("I do have some money!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
            else
            {
                // The new balances go into MainController but are shown only when ComputeBalance
                // runs after the animation.
                MainController.Instance().balance = double.Parse(slotArcadeResult["playernewbalance"]);
            }
            if (!slotArcadeResult.ContainsKey("playernewcredit"))
            {
                print("I do have some money!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
            else
            {
                MainController.Instance().balance2 = double.Parse(slotArcadeResult["playernewcredit"]);
            }
            // The server's result code decides the winner, and ResultGenerator only produces cards
            // that agree with it.
            ResultGenerator(int.Parse(result));

            StartCoroutine(ShowResult());
        }
        else
        {
            // A reply without "slotArcadeResult" re-enables input, as a connection failure does.
            EventSystem.SetActive(true);
            ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
        }
    }
    #endregion

}
