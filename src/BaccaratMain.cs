/*
 * Runs one baccarat table in Unity. The player stacks chips on the player, tie or banker areas,
 * and a deal sends the stakes and pay rates to the server through BaccaratApi. The server's winner
 * code then drives a locally rolled hand that agrees with it. Control runs from PlaceBet or Rebet,
 * which build the bet sums and chip lists, to Deal or NextMatch, then RequestResult, which locks
 * input and subscribes ReturnedResult. ReturnedResult updates the MainController balances and
 * calls either GenerateResult (which starts the ShowCards coroutine) or ReopenBets. ShowCards ends
 * with ComputeBalance and Reset. Every request subscribes its handler just before the call, and
 * each handler unsubscribes itself as its first step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;

/// <summary>
/// Scene singleton: Awake stores the component in the static field that Instance() and
/// GetCurrentChipValue read, so those return null until Awake has run.
/// </summary>
public class BaccaratMain : MonoBehaviour
{

    /// <summary>
    /// Sent as the game identifier in every BaccaratApi call made here, both the exit request and
    /// the result requests.
    /// </summary>
    public const int GameID = 3;
    /// <summary>
    /// The last BaccaratMain to run Awake replaces any earlier value.
    /// </summary>
    private static BaccaratMain instance;
    public GameObject EventSystem, NextButton, CancelButton, DealButton, RebetButton, CardPrefab;
    public Transform[] ChipReferencePoint;
    public BaccaratBetButton BetPlayerArea, BetBankerArea, BetTieArea;
    public BaccaratHistoryController historyController;
    public Text TextCredit, TextCredit2, TextTotalBet, TextTotalWin, TextWinner, TextWin;
    public BaccaratCardController Banker, Player;
    public double[] ChipValue;
    public GameObject BendCardGroup;
    /// <summary>
    /// ShowCards sets this when a card goes to the bend view and then polls it every frame, moving
    /// on only after it turns false; nothing in this class sets it back to false.
    /// </summary>
    [HideInInspector]
    public bool Halt;
    public AudioClip AudioBankerWin, AudioPlayerWin, AudioTie, AudioCardAppear, AudioCardFlip,AudioCancelBet,AudioPlaceBet,AudioRebet;
    public GameObject Guide, History;

    public static float SuitWidth = 7.692308e-2f;
    public static float SuitHeight = 0.25f;
    /// <summary>
    /// Three slots per side: two opening cards and an optional third, created once by CreateCards
    /// and reused every round.
    /// </summary>
    private BaccaratCard[] PlayerCards, BankerCards;
    /// <summary>
    /// Card point values 1 to 10 for each slot; a zero in slot 2 means that side drew no third
    /// card, which ShowCards checks.
    /// </summary>
    private int[] pCardPoint, bCardPoint;
    /// <summary>
    /// playerCredit and playerCredit2 mirror MainController.balance and balance2 for the two credit
    /// labels; totalBet is always recomputed as the sum of the three area bets.
    /// </summary>
    private double playerCredit, playerCredit2, totalWin, totalBet, currentBet;
    private int playerPoint, bankerPoint;
    private double currentChipValue;
    private int chipIndex;
    /// <summary>
    /// PlaceBet allows only one of bankerBet and playerBet to be non-zero in a round; tieBet can
    /// sit alongside either.
    /// </summary>
    private double bankerBet, playerBet, tieBet;
    /// <summary>
    /// Server winner code parsed from the reply's result, or -1 when the reply carries an empty or
    /// null result.
    /// </summary>
    private int winner = -1;
    private string history;
    /// <summary>
    /// Parallel lists in placement order: entry i of currentAreaBet is the area (0 player, 1 tie, 2
    /// banker) and entry i of currentChipIndex is the chip index used; Deal saves them into the
    /// prev lists for Rebet.
    /// </summary>
    private List<int> currentAreaBet, currentChipIndex, prevChipIndex;
    /// <summary>
    /// Upper limit on totalBet that PlaceBet checks before adding each chip.
    /// </summary>
    public int MaximumBet = 1000;
    /// <summary>
    /// Created up front because Reset reads its Count during Start, before any Deal has filled it;
    /// prevChipIndex is read only when this list is non-empty.
    /// </summary>
    private List<int> prevAreaBet = new List<int>();
    /// <summary>
    /// Total of the last dealt bet; Rebet checks it against the combined balances and restores it
    /// as totalBet.
    /// </summary>
    private double previousBet;
    private bool showGuide;

    public static BaccaratMain Instance()
    {
        return instance;
    }

    /// <summary>
    /// Runs before any Start in the scene, so other scripts can reach Instance() from their own
    /// Start.
    /// </summary>
    void Awake()
    {
        instance = this;

        // Hide loading UI
        if (LoadingController.Instance()) LoadingController.Instance().HideLoading();
    }

    void Start()
    {
        // CreateCards must come first because Reset loops over PlayerCards and BankerCards.
        CreateCards();
        Reset();
        GetUserCredit();
        // Opening request with "0" odds and sizes; its reply goes through ReturnedResult like a
        // deal reply.
        GetUserHistory();
        Guide.SetActive(false);
        // The first chip is selected by default, matching chipIndex 0.
        currentChipValue = ChipValue[0];
        this.chipIndex = 0;
        this.RebetButton.SetActive(false);
    }

    void Update()
    {
        // On Android the back key arrives as KeyCode.Escape.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // EventSystem is off while a request or the card animation is running, so back is
                // ignored then.
                if (EventSystem.activeSelf) ExitGame();
            }
        }

    }

    public void ShowHistory(bool b)
    {
        // Only opens the history panel; a false argument does nothing here.
        if (b) History.SetActive(b);
    }

    public void ShowGuide()
    {
        showGuide = !showGuide;
        Guide.SetActive(showGuide);
    }

    /// <summary>
    /// Blocks input and shows the loading overlay until ExitResult runs.
    /// </summary>
    public void ExitGame()
    {
        EventSystem.SetActive(false);
        LoadingController.Instance().ShowLoading();
        // The handler is attached before the request goes out so the reply is not missed.
        BaccaratApi.myCallback += ExitResult;
        BaccaratApi.ExitGame(MainController.Instance().ssid, MainController.Instance().username, GameID);
    }

    /// <summary>
    /// Every path leaves the scene: a kick loads the login scene, and all other paths, including a
    /// connection failure, load the game content scene.
    /// </summary>
    public void ExitResult(string reply)
    {
        EventSystem.SetActive(true);
        BaccaratApi.myCallback -= ExitResult;
        // The connection-failure marker is checked before any JSON parsing, so a non-JSON failure
        // reply never reaches the deserializer.
        if (reply.IndexOf("connectionfail") > -1)
        {
            Application.LoadLevelAsync("GameContent_"+MainController.Project);
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }
        // The reply is a JSON object whose auth value is itself re-read below as a flat map of
        // strings.
        var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(reply);
        if (json.ContainsKey("auth"))
        {
            print(json["auth"]);
            Dictionary<string, string> auth = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["auth"].ToString());

            //Check logout status
            if (auth.ContainsKey("kick") && int.Parse(auth["kick"]) == 1)
            {

                // A kick shows its message, or a default text when kickMsg is null or empty, and
                // returns before any of the fields below are read.
                if (auth["kickMsg"] != null && auth["kickMsg"] != string.Empty)
                {
                    print(auth["kickMsg"]);
                    ErrorNoticeController.Instance.DisplayError(auth["kickMsg"]);
                }
                else
                {
                    print("Kick reason not specify!");
                    ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
                }
                Application.LoadLevelAsync("Login_" + MainController.Project);
                return;

            }
            else if (auth.ContainsKey("die") && auth["die"] != null && auth["die"] != string.Empty && int.Parse(auth["die"]) == 1)
            {
                // An offline flag only shows a message; the fields below are still read and the
                // content scene still loads.
                print("Game is dead!");
                ErrorNoticeController.Instance.DisplayError("Game is offline");
            }

            if (auth.ContainsKey("error") && auth["error"] != null)
            {
                print(auth["error"]);
                ErrorNoticeController.Instance.DisplayError(auth["error"]);
            }

            //Check logout status ends

            if (auth.ContainsKey("playerid"))
            {
                MainController.Instance().playerid = auth["playerid"];
            }
            else
            {
                // A missing playerid, ucurrency or username only shows an error; processing
                // continues and the old MainController value is kept.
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

            // The balance keys are optional; when absent the stored balances stay as they were,
            // with no error shown.
            if (auth.ContainsKey("playernewbalance"))
            {
                MainController.Instance().balance = double.Parse(auth["playernewbalance"]);
            }

            if (auth.ContainsKey("playernewcredit"))
            {
                MainController.Instance().balance2 = double.Parse(auth["playernewcredit"]);
            }

        }
        // Reached by every non-kick reply, including ones without an auth key.
        Application.LoadLevelAsync("GameContent_" + MainController.Project);
    }

    void GetUserCredit()
    {

        // Shows both balances with two decimals ("f2"), for example 12.5 becomes "12.50".
        playerCredit = MainController.Instance().balance;
        playerCredit2 = MainController.Instance().balance2;
        TextCredit.text = playerCredit.ToString("f2");
        TextCredit2.text = playerCredit2.ToString("f2");
    }

    void GetUserHistory()
    {
        // Uses the same handler as a deal reply; ReturnedResult tells them apart by whether the
        // result is empty.
        BaccaratApi.myCallback += ReturnedResult;
        BaccaratApi.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, GameID, MainController.Instance().lockfreespinmode, MainController.GenerateRequestID(),"0","0");
    }

    /// <summary>
    /// Area codes are 0 player, 1 tie and 2 banker. Three checks run in order, and any failure
    /// shows a localized message and returns before sound, totals or chips change. The checks are:
    /// no player chip once a banker bet exists and the reverse, the MaximumBet cap, and combined
    /// funds.
    /// </summary>
    public void PlaceBet(int area)
    {
        switch (area)
        {
            case 0:
                if (bankerBet > 0)
                {
                    if (MainController.Instance().CurrentLanguage == MainController.Language.English) ErrorNoticeController.Instance.DisplayError("You can only bet on banker and draw.");
                    else ErrorNoticeController.Instance.DisplayError("您只能在庄及和下注。");
                    return;
                }
                break;
            case 2:
                if (playerBet > 0)
                {
                    if (MainController.Instance().CurrentLanguage == MainController.Language.English) ErrorNoticeController.Instance.DisplayError("You can only bet on player and draw.");
                    else ErrorNoticeController.Instance.DisplayError("您只能在闲及和下注。");
                    return;
                }
                break;
        }
        // Example: MaximumBet 1000, totalBet 950, chip 100 gives 1050, which exceeds the cap, so
        // the chip is rejected.
        if (this.totalBet + currentChipValue > MaximumBet)
        {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English) ErrorNoticeController.Instance.DisplayError("You only allow to bet maximum " + MaximumBet + " credit.");
            else ErrorNoticeController.Instance.DisplayError("您最高下注是 " + MaximumBet);
            return;
        }
        // Both balances count together. Example: balance 30, balance2 50, totalBet 70 and a chip
        // of 20 need 90, which is more than 80, so the chip is rejected.
        if (MainController.Instance().balance + MainController.Instance().balance2 < totalBet + currentChipValue)
        {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English) ErrorNoticeController.Instance.DisplayError("You don't have enough credit to place more bet.");
            else ErrorNoticeController.Instance.DisplayError("您不够余额下注。");
            return;
        }

        this.GetComponent<AudioSource>().PlayOneShot(this.AudioPlaceBet);

        switch (area)
        {
            case 0:
                playerBet += currentChipValue;
                BetPlayerArea.PlaceChip(new Vector2(ChipReferencePoint[this.chipIndex].position.x, ChipReferencePoint[this.chipIndex].position.y), this.chipIndex);
                break;
            case 1:
                tieBet += currentChipValue;
                BetTieArea.PlaceChip(new Vector2(ChipReferencePoint[this.chipIndex].position.x, ChipReferencePoint[this.chipIndex].position.y), this.chipIndex);
                break;
            case 2:
                bankerBet += currentChipValue;
                BetBankerArea.PlaceChip(new Vector2(ChipReferencePoint[this.chipIndex].position.x, ChipReferencePoint[this.chipIndex].position.y), this.chipIndex);
                break;
        }
        // Recorded after the chip is placed so the lists stay in step with the area sums for a
        // later Deal and Rebet.
        currentAreaBet.Add(area);
        currentChipIndex.Add(this.chipIndex);
        totalBet = playerBet + tieBet + bankerBet;
        // The shown credit is spent from balance2 first and then from balance. Example: balance2
        // 50, balance 100, totalBet 70 shows 0.00 and 80.00. When totalBet fits in balance2, the
        // balance label is left unchanged.
        TextCredit2.text = ((totalBet > MainController.Instance().balance2) ? 0 : (MainController.Instance().balance2 - totalBet)).ToString("f2");


        if (totalBet > MainController.Instance().balance2)
        {
            TextCredit.text = (MainController.Instance().balance - (totalBet - MainController.Instance().balance2)).ToString("f2");
        }

        TextTotalBet.text = totalBet.ToString("f2");
        CancelButton.SetActive(true);
        DealButton.SetActive(true);
        // Rebet sets totalBet to the saved total and adds onto the area sums, so it is hidden once
        // chips are already on the table.
        RebetButton.SetActive(false);
    }

    /// <summary>
    /// The index addresses both ChipValue and ChipReferencePoint, so it must be valid for both
    /// arrays.
    /// </summary>
    public void ChangeChipValue(int index)
    {
        this.GetComponent<AudioSource>().PlayOneShot(this.AudioPlaceBet);
        currentChipValue = ChipValue[index];
        this.chipIndex = index;
    }

    /// <summary>
    /// Requests a round with whatever is currently bet but, unlike Deal, does not save the bet for
    /// Rebet or lower playerCredit.
    /// </summary>
    public void NextMatch()
    {
        RequestResult();
    }

    /// <summary>
    /// The previous-bet lists take copies of the current lists, so chips added to a bet whose deal
    /// failed stay out of the saved copies.
    /// </summary>
    public void Deal()
    {
        // This local deduction is overwritten when ComputeBalance re-reads the server balances
        // after the round.
        playerCredit -= totalBet;
        previousBet = totalBet;
        prevAreaBet = new List<int>(currentAreaBet);
        prevChipIndex = new List<int>(currentChipIndex);
        RequestResult();
    }

    /// <summary>
    /// Clears only the current round's stakes and chips; the saved previous bet is kept, so Rebet
    /// reappears if a round was dealt before.
    /// </summary>
    public void CancelBet()
    {
        this.GetComponent<AudioSource>().PlayOneShot(this.AudioCancelBet);
        tieBet = bankerBet = playerBet = totalBet = 0;
        totalWin = 0;
        currentAreaBet = new List<int>();
        currentChipIndex = new List<int>();
        TextTotalBet.text = "0";
        TextTotalWin.text = "0.00";
        ComputeBalance();
        CancelButton.SetActive(false);
        DealButton.SetActive(false);
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag("BetButton"))
        {
            obj.GetComponent<BaccaratBetButton>().Reset();
        }

        // Rebet is offered only after at least one Deal has saved a bet.
        if (prevAreaBet.Count > 0)
        {
            this.RebetButton.SetActive(true);
        }
    }

    public void Rebet()
    {
        this.GetComponent<AudioSource>().PlayOneShot(this.AudioRebet);
        // Checks the combined balances against the saved total only; the per-chip checks of
        // PlaceBet are not repeated.
        if ((MainController.Instance().balance + MainController.Instance().balance2 - previousBet) < 0)
        {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English) ErrorNoticeController.Instance.DisplayError("You don't have enough credit to rebet");
            else ErrorNoticeController.Instance.DisplayError("您不够余额下注。");
            return;
        }
        else
        {
            // The current bet starts from copies of the saved lists, so chips added after a rebet
            // stay out of the saved round until the next deal.
            currentAreaBet = new List<int>(prevAreaBet);
            currentChipIndex = new List<int>(prevChipIndex);
            // Rebet is visible only after Reset or CancelBet has zeroed the area sums, so the loop
            // below rebuilds them from zero.
            totalBet = previousBet;

            // Each saved chip is replayed in order. Example: areas [0,0,1] with chips [2,2,0] add
            // ChipValue[2] twice to playerBet and ChipValue[0] once to tieBet.
            for (int i = 0; i < prevAreaBet.Count; i++)
            {
                this.GetComponent<AudioSource>().PlayOneShot(this.AudioPlaceBet);
                switch (prevAreaBet[i])
                {
                    case 0:
                        playerBet += ChipValue[prevChipIndex[i]];
                        BetPlayerArea.PlaceChip(new Vector2(ChipReferencePoint[prevChipIndex[i]].position.x, ChipReferencePoint[prevChipIndex[i]].position.y), prevChipIndex[i]);
                        break;
                    case 1:
                        tieBet += ChipValue[prevChipIndex[i]];
                        BetTieArea.PlaceChip(new Vector2(ChipReferencePoint[prevChipIndex[i]].position.x, ChipReferencePoint[prevChipIndex[i]].position.y), prevChipIndex[i]);
                        break;
                    case 2:
                        bankerBet += ChipValue[prevChipIndex[i]];
                        BetBankerArea.PlaceChip(new Vector2(ChipReferencePoint[prevChipIndex[i]].position.x, ChipReferencePoint[prevChipIndex[i]].position.y), prevChipIndex[i]);
                        break;
                }

            }
            TextCredit2.text = ((totalBet > MainController.Instance().balance2) ? 0 : (MainController.Instance().balance2 - totalBet)).ToString("f2");


            if (totalBet > MainController.Instance().balance2)
            {
                TextCredit.text = (MainController.Instance().balance - (totalBet - MainController.Instance().balance2)).ToString("f2");
            }

            TextTotalBet.text = totalBet.ToString("f2");
            this.RebetButton.SetActive(false);
            this.CancelButton.SetActive(true);
            this.DealButton.SetActive(true);
        }
    }

    /// <summary>
    /// Ends every round and prepares the table at Start: clears stakes, the winner text and cards,
    /// re-enables input and the bet buttons, and offers Rebet if a bet was saved.
    /// </summary>
    void Reset()
    {
        // Stops any running ShowCards; when called from ShowCards's last line, the coroutine is
        // already finishing.
        StopAllCoroutines();
        TextWinner.gameObject.SetActive(false);
        TextWin.gameObject.SetActive(false);

        playerPoint = bankerPoint = 0;
        playerBet = bankerBet = tieBet = totalBet = 0;
        totalWin = 0;
        Player.RemoveAllCard();
        Banker.RemoveAllCard();
        currentChipIndex = new List<int>();
        currentAreaBet = new List<int>();
        TextTotalBet.text = "0";
        TextTotalWin.text = "0.00";

        if (prevAreaBet.Count > 0)
        {
            this.RebetButton.SetActive(true);
        }
        CancelButton.SetActive(false);
        DealButton.SetActive(false);
        // Restores the input that RequestResult and ShowCards switched off.
        EventSystem.SetActive(true);

        foreach (GameObject obj in GameObject.FindGameObjectsWithTag("BetButton"))
        {
            obj.GetComponent<BaccaratBetButton>().Reset();
            obj.GetComponent<Button>().interactable = true;
        }

        BendCardGroup.SetActive(false);
        for (int i = 0; i < PlayerCards.Length; i++)
        {

            // Parks player cards left at x -15, -16, -17 and banker cards right at 15, 16, 17,
            // keeping each card's z; ShowCards slides them in from there.
            PlayerCards[i].transform.position = new Vector3(-15 - i, 0.75f, PlayerCards[i].transform.position.z);
            BankerCards[i].transform.position = new Vector3(15 + i, 0.75f, BankerCards[i].transform.position.z);

            PlayerCards[i].Reset();
            BankerCards[i].Reset();
        }

        print("reset!");
    }

    public void PlayFlipClip()
    {
        this.GetComponent<AudioSource>().PlayOneShot(this.AudioCardFlip);
    }

    /// <summary>
    /// Locks input and every bet button before sending, so the stakes cannot change while the reply
    /// is pending; ReopenBets or Reset unlocks them.
    /// </summary>
    void RequestResult()
    {
        EventSystem.SetActive(false);
        CancelButton.SetActive(false);
        DealButton.SetActive(false);
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag("BetButton"))
        {
            obj.GetComponent<Button>().interactable = false;
        }

        //generate odd and bet size
        string betOdd = BetPlayerArea.PayRate + "_" + BetTieArea.PayRate + "_" + BetBankerArea.PayRate;
        // Both strings list player, tie and banker in that order, joined by underscores; for
        // example playerBet 20, tieBet 5 and bankerBet 0 give "20_5_0".
        string betSize = playerBet + "_" + tieBet + "_" + bankerBet;
        BaccaratApi.myCallback += ReturnedResult;
        BaccaratApi.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, GameID, MainController.Instance().lockfreespinmode, MainController.GenerateRequestID(), betOdd, betSize);
    }

    /// <summary>
    /// Builds a hand whose outcome matches the server's result serverWinner, rolling fresh cards and
    /// retrying until the rolled winner equals it (1 player, 2 tie, 3 banker, as returned by
    /// WinnerDecider).
    /// Each retry is a recursive call, so the stack grows with the number of attempts.
    /// </summary>
    void GenerateResult(int serverWinner)
    {

        // Third-card slots are zeroed so that a side that does not draw keeps 0 there, which
        // ShowCards reads as no third card.
        playerPoint = bankerPoint = pCardPoint[2] = bCardPoint[2] = 0;

        // Length - 1 is 2: the two opening cards are dealt alternately to player and banker.
        for (int c = 0; c < (pCardPoint.Length - 1); c++)
        {
            pCardPoint[c] = GenerateCardNumber();
            playerPoint += pCardPoint[c];
            bCardPoint[c] = GenerateCardNumber();
            bankerPoint += bCardPoint[c];
        }

        // Points are the card sum modulo 10; for example 7 and 8 give 15, which is a point of 5.
        playerPoint %= 10;
        bankerPoint %= 10;

        // Set only for a natural; it skips the drawing rules below.
        bool isEanded = false;
        int winner = -1;


        // Either side at 8 or 9 ends the hand with no third cards.
        if (playerPoint >= 8)
        {
            isEanded = true;
            winner = WinnerDecider();
        }
        else if (bankerPoint >= 8)
        {
            isEanded = true;
            winner = WinnerDecider();
        }

        if (!isEanded)
        {
            // The player draws on 0 to 5 and stands on 6 or 7.
            if (playerPoint <= 5)
            {
                pCardPoint[2] = GenerateCardNumber();
                playerPoint += pCardPoint[2];
                playerPoint %= 10;
            }

            // Naturals are handled above, so bankerPoint is 0 to 7 here and every branch below
            // sets winner. Banker stands on 7 and draws on 0 to 2. On 3 to 6 it draws only if its
            // point is at most the player's final point. Example: banker 4 with player ending on 6
            // draws, and with player on 2 it stands.
            if (bankerPoint == 7)
            {
                winner = WinnerDecider();
            }
            else if (bankerPoint <= 2)
            {
                bCardPoint[2] = GenerateCardNumber();
                bankerPoint += bCardPoint[2];
                bankerPoint %= 10;
                winner = WinnerDecider();
            }
            else if (bankerPoint >= 3 && bankerPoint <= 6)
            {
                if (bankerPoint <= playerPoint)
                {
                    bCardPoint[2] = GenerateCardNumber();
                    bankerPoint += bCardPoint[2];
                    bankerPoint %= 10;

                }
                winner = WinnerDecider();
            }

        }

        // A value of serverWinner outside 1..3 never matches, so the recursion would not end; the
        // server result is passed here unchecked.
        if (serverWinner != winner)
        {
            GenerateResult(serverWinner);
        }
        else
        {

            print("winner is " + winner);
            print(pCardPoint[0] + "  " + pCardPoint[1] + "  " + pCardPoint[2]);
            print(bCardPoint[0] + "  " + bCardPoint[1] + "  " + bCardPoint[2]);
            // The animation starts only once a hand matching the server result exists, so the
            // points ShowCards uses agree with the server's winner.
            StartCoroutine(ShowCards());
        }


    }

    /// <summary>
    /// Animates the rolled hand. The second and third cards of the side with the larger stake go to
    /// the bend view instead of turning over by themselves. A tie-only or empty bet has equal
    /// player and banker stakes, so every card reveals automatically. Each bend waits 1 second,
    /// shows BendCardGroup with input on, waits for Halt to clear, then turns input off again.
    /// </summary>
    IEnumerator ShowCards()
    {

        // Gives the history panel a second to close before dealing when it was open.
        if (historyController.CloseHistoryPanel())
        {
            yield return new WaitForSeconds(1f);
        }

        // Only an unequal player and banker stake uses the bend view.
        if (totalBet > 0 && bankerBet != playerBet)
        {
            Halt = true;
            this.GetComponent<BendScript>().Reset();
        }

        int i = 0;
        int tempSuit, tempNumber;
        while (i < PlayerCards.Length - 1)
        {

            PlayerCards[i].Reset();
            this.GetComponent<AudioSource>().PlayOneShot(this.AudioCardAppear);
            tempSuit = UnityEngine.Random.Range(0, 4);
            // A point of 10 becomes 10 to 13 at random (Random.Range's upper bound is exclusive),
            // so tens and face cards all count as 10; the suit is 0 to 3.
            tempNumber = (pCardPoint[i] == 10) ? (pCardPoint[i] + UnityEngine.Random.Range(0, 4)) : pCardPoint[i];
            PlayerCards[i].SetCardNumber(tempSuit, tempNumber);
            // Player card 0 always reveals; card 1 goes to the bend view only when playerBet is
            // larger than bankerBet.
            if (i == 0 || bankerBet > playerBet || totalBet == 0 || bankerBet == playerBet)
            {
                iTween.MoveTo(PlayerCards[i].gameObject, iTween.Hash("x", (-3f - (i * 0.5f)), "speed", 35, "easetype", "linear", "oncomplete", "RevealCard", "oncompletetarget", PlayerCards[i].gameObject));
            }
            else
            {
                // SetCard receives the rank less one, 0 to 12.
                this.GetComponent<BendScript>().SetCard(tempNumber - 1, tempSuit);
                iTween.MoveTo(PlayerCards[i].gameObject, iTween.Hash("x", (-3f - (i * 0.5f)), "speed", 35, "easetype", "linear"));
            }
            yield return new WaitForSeconds(0.5f);
            tempSuit = UnityEngine.Random.Range(0, 4);
            tempNumber = (bCardPoint[i] == 10) ? bCardPoint[i] + UnityEngine.Random.Range(0, 4) : bCardPoint[i];
            this.GetComponent<AudioSource>().PlayOneShot(this.AudioCardAppear);
            BankerCards[i].SetCardNumber(tempSuit, tempNumber);
            // Mirror of the player rule: banker card 1 goes to the bend view only when bankerBet
            // is larger than playerBet.
            if (i == 0 || playerBet > bankerBet || totalBet == 0 || bankerBet == playerBet)
            {
                iTween.MoveTo(BankerCards[i].gameObject, iTween.Hash("x", (3f + (i * 0.5f)), "speed", 35, "easetype", "linear", "oncomplete", "RevealCard", "oncompletetarget", BankerCards[i].gameObject));
            }
            else
            {
                this.GetComponent<BendScript>().SetCard(tempNumber - 1, tempSuit);
                iTween.MoveTo(BankerCards[i].gameObject, iTween.Hash("x", (3f + (i * 0.5f)), "speed", 35, "easetype", "linear"));
            }
            yield return new WaitForSeconds(0.75f);
            i++;
        }
        if (Halt)
        {
            yield return new WaitForSeconds(1f);
            EventSystem.SetActive(true);
            BendCardGroup.SetActive(true);
        }
        // Polled once per frame until Halt is cleared.
        while (Halt)
        {
            yield return null;
        }
        EventSystem.SetActive(false);
        // Turns over the bent second card of the larger-stake side; with no stake the cards were
        // already revealed on arrival.
        if (totalBet > 0)
        {
            if (bankerBet > playerBet)
            {
                BankerCards[1].RevealCard();
            }
            else {
                PlayerCards[1].RevealCard();
            }
        }
        yield return new WaitForSeconds(0.75f);
        print("reveal last card!");
        print(pCardPoint[2] + "  " + bCardPoint[2]);
        // A third card exists only when its point slot is non-zero.
        if (pCardPoint[2] > 0)
        {

            tempSuit = UnityEngine.Random.Range(0, 4);
            tempNumber = (pCardPoint[2] == 10) ? pCardPoint[2] + UnityEngine.Random.Range(0, 4) : pCardPoint[2];
            this.GetComponent<AudioSource>().PlayOneShot(this.AudioCardAppear);
            PlayerCards[2].SetCardNumber(tempSuit, tempNumber);
            // The player's third card is bent only when playerBet is larger; otherwise it reveals
            // on arrival.
            if (bankerBet > playerBet || totalBet == 0 || bankerBet == playerBet)
            {
                iTween.MoveTo(PlayerCards[2].gameObject, iTween.Hash("x", -4, "speed", 35, "easetype", "linear", "oncomplete", "RevealCard", "oncompletetarget", PlayerCards[2].gameObject));
            }
            else {
                // Halt is set again here because the wait after the second cards has cleared it.
                Halt = true;
                this.GetComponent<BendScript>().Reset();
                this.GetComponent<BendScript>().SetCard(tempNumber - 1, tempSuit);
                iTween.MoveTo(PlayerCards[2].gameObject, iTween.Hash("x", -4, "speed", 35, "easetype", "linear"));
            }
            yield return new WaitForSeconds(0.75f);
        }
        if (Halt)
        {
            yield return new WaitForSeconds(1f);
            BendCardGroup.SetActive(true);
            EventSystem.SetActive(true);
        }
        while (Halt)
        {
            yield return null;
        }
        EventSystem.SetActive(false);

        // Reveals the bent player card after the wait; an auto-revealed card is turned again here
        // as well.
        if (pCardPoint[2] > 0)
        {
            PlayerCards[2].RevealCard();
            yield return new WaitForSeconds(0.75f);
        }

        if (bCardPoint[2] > 0)
        {
            tempSuit = UnityEngine.Random.Range(0, 4);
            tempNumber = (bCardPoint[2] == 10) ? bCardPoint[2] + UnityEngine.Random.Range(0, 4) : bCardPoint[2];

            this.GetComponent<AudioSource>().PlayOneShot(this.AudioCardAppear);
            BankerCards[2].SetCardNumber(tempSuit, tempNumber);
            // The banker's third card is bent only when bankerBet is larger.
            if (playerBet > bankerBet || totalBet == 0 || bankerBet == playerBet)
            {
                iTween.MoveTo(BankerCards[2].gameObject, iTween.Hash("x", 4, "speed", 30, "easetype", "linear", "oncomplete", "RevealCard", "oncompletetarget", BankerCards[2].gameObject));
            }
            else {
                Halt = true;
                this.GetComponent<BendScript>().Reset();
                this.GetComponent<BendScript>().SetCard(tempNumber - 1, tempSuit);
                iTween.MoveTo(BankerCards[2].gameObject, iTween.Hash("x", 4, "speed", 30, "easetype", "linear"));
            }
            yield return new WaitForSeconds(0.75f);
        }

        if (Halt)
        {
            yield return new WaitForSeconds(1f);
            BendCardGroup.SetActive(true);
            EventSystem.SetActive(true);
        }
        while (Halt)
        {
            yield return null;
        }
        EventSystem.SetActive(false);

        if (bCardPoint[2] > 0)
        {
            BankerCards[2].RevealCard();
            yield return new WaitForSeconds(0.75f);
        }

        // Local points decide the label; GenerateResult made them agree with the server's winner
        // code.
        TextWinner.gameObject.SetActive(true);
        if (playerPoint > bankerPoint)
        {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
                TextWinner.text = "Player\nWIN";
            else
                TextWinner.text = "闲家\n胜";
            this.GetComponent<AudioSource>().PlayOneShot(this.AudioPlayerWin);
        }
        else if (playerPoint == bankerPoint)
        {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
                TextWinner.text = "Tie";
            else
                TextWinner.text = "和局";
            this.GetComponent<AudioSource>().PlayOneShot(this.AudioTie);
        }
        else {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
                TextWinner.text = "Banker\nWIN";
            else
                TextWinner.text = "庄家\n胜";
            this.GetComponent<AudioSource>().PlayOneShot(this.AudioBankerWin);
        }
        // totalWin comes from the reply's winamt.
        TextTotalWin.text = totalWin.ToString("f2");
        yield return new WaitForSeconds(3f);
        // After 3 seconds the history strip updates, the credit labels take the balances
        // ReturnedResult stored, and Reset opens betting again.
        historyController.AssignResultHistory(history);
        ComputeBalance();
        Reset();
    }

    void LastCardPhase()
    {

    }

    int GenerateCardNumber()
    {
        // Random.Range with ints excludes the upper bound, so this returns 1 to 10, where 10
        // stands for any ten-valued card.
        return UnityEngine.Random.Range(1, 11);
    }

    /// <summary>
    /// Re-reads both balances from MainController, replacing the local deductions and bet previews
    /// shown during betting.
    /// </summary>
    void ComputeBalance()
    {
        playerCredit = MainController.Instance().balance;
        playerCredit2 = MainController.Instance().balance2;
        TextCredit.text = playerCredit.ToString("f2");
        TextCredit2.text = playerCredit2.ToString("f2");
    }

    /// <summary>
    /// Compares the current field points, so it must be called after both sides' final points are
    /// taken modulo 10.
    /// </summary>
    int WinnerDecider()
    {
        if (playerPoint > bankerPoint)
        {
            return 1;
        }
        else if (playerPoint == bankerPoint)
        {
            return 2;
        }
        else
        {
            return 3;
        }
    }

    /// <summary>
    /// Reads through the singleton, so it needs Awake to have run.
    /// </summary>
    public static double GetCurrentChipValue()
    {
        return BaccaratMain.Instance().currentChipValue;
    }

    /// <summary>
    /// Makes three cards per side once; they start parked at x 9999 with z set to -i and are reused
    /// every round.
    /// </summary>
    void CreateCards()
    {
        PlayerCards = new BaccaratCard[3];
        BankerCards = new BaccaratCard[3];
        pCardPoint = new int[3];
        bCardPoint = new int[3];

        for (int i = 0; i < PlayerCards.Length; i++)
        {

            GameObject playerCard = Instantiate(CardPrefab);
            playerCard.transform.position = new Vector3(9999, 0f, -i);
            PlayerCards[i] = playerCard.GetComponent<BaccaratCard>();
            playerCard.name = "PlayerCard " + (i + 1);

            GameObject bankerCard = Instantiate(CardPrefab);
            bankerCard.transform.position = new Vector3(9999, 0f, -i);
            BankerCards[i] = bankerCard.GetComponent<BaccaratCard>();
            bankerCard.name = "BankerCard " + (i + 1);
        }
    }

    /// <summary>
    /// Handles both the opening history request (empty result, so historyOnly stays true and only
    /// history is shown) and a deal reply (non-empty result, which starts the animation).
    /// </summary>
    public void ReturnedResult(string reply)
    {
        // Handles every result reply: a connection failure or a reply without slotArcadeResult
        // reopens betting. A die or kick flag leaves the scene. Otherwise balances and history are
        // stored and either a round is animated or betting reopens.
        print(reply);
        BaccaratApi.myCallback -= ReturnedResult;
        if(LoadingController.Instance())
            LoadingController.Instance().HideLoading();
        // A connection failure keeps the chips on the table so the player can try the deal again.
        if (reply.IndexOf("connectionfail") > -1)
        {
            ReopenBets();
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }
        // slotArcadeResult is a nested value that is re-read below as a flat map of strings.
        var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(reply);

        if (json.ContainsKey("slotArcadeResult"))
        {
            print(json["slotArcadeResult"]);
            Dictionary<string, string> slotArcadeResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["slotArcadeResult"].ToString());

            //Check logout status
            if (slotArcadeResult.ContainsKey("die") && slotArcadeResult["die"] != null && int.Parse(slotArcadeResult["die"]) == 1)
            {
                // An offline game returns to the content scene before anything else is read.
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

            // The kick check comes after the error message, so a reply can show both before moving
            // to the login scene.
            if (slotArcadeResult.ContainsKey("kick") && slotArcadeResult["kick"] != null && int.Parse(slotArcadeResult["kick"]) == 1)
            {
                print("Kick!");
                if (slotArcadeResult["kickMsg"] != null)
                {
                    if (slotArcadeResult["kickMsg"].Length == 0)
                        ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
                    else
                        ErrorNoticeController.Instance.DisplayError(slotArcadeResult["kickMsg"]);
                }

                Application.LoadLevelAsync("Login_" + MainController.Project);

                return;
            }
            //Check logout status ends

            bool historyOnly = true;

            // A missing result key only shows an error and leaves historyOnly true, so betting
            // reopens.
            if (slotArcadeResult.ContainsKey("result"))
            {
                if (slotArcadeResult["result"] != null)
                {
                    if (slotArcadeResult["result"] == string.Empty)
                        this.winner = -1;
                    else
                    {
                        // int.Parse throws a FormatException if the result is not a whole number.
                        this.winner = int.Parse(slotArcadeResult["result"].ToString());
                        historyOnly = false;
                    }
                }
                else {
                    this.winner = -1;
                }

            }
            else
            {
                print("result not found");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

            // A null history is stored as an empty string; a missing key keeps the previous
            // history.
            if (!slotArcadeResult.ContainsKey("history"))
            {
                print("I want to learn history!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
            else
            {
                if (slotArcadeResult["history"] == null)
                    this.history = string.Empty;
                else
                    this.history = slotArcadeResult["history"];
            }

            if (!slotArcadeResult.ContainsKey("playernewbalance"))
            {
                print("I do have some money!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
            else
            {
                // The balances are stored even for a history-only reply; the labels change only
                // when ComputeBalance or GetUserCredit runs.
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

            print("history  " + historyOnly);
            // Only a non-empty result starts a round; a missing winamt shows an error and leaves
            // totalWin at its previous value.
            if (!historyOnly)
            {
                if (!slotArcadeResult.ContainsKey("winamt"))
                {
                    print("Let me win some money!");
                    ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
                }
                else
                {
                    this.totalWin = float.Parse(slotArcadeResult["winamt"]);
                }
                // The field holding the server code is passed, and GenerateResult compares its own
                // rolled winner against it.
                GenerateResult(winner);
            }
            else
            {
                // History-only replies update the strip at once and hand control back to the bets.
                print(history);
                historyController.AssignResultHistory(history);
                ReopenBets();
            }
        }
        else
        {
            ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            ReopenBets();
        }
    }

    /// <summary>
    /// Undoes RequestResult's lock when a reply brings no round (a failed, refused or unreadable
    /// deal, or the opening history): input and the bet buttons come back, and deal and cancel show
    /// while a bet is placed.
    /// </summary>
    void ReopenBets()
    {
        EventSystem.SetActive(true);
        // Bets are not cleared, so deal and cancel come back only when chips are still on the
        // table.
        CancelButton.SetActive(totalBet > 0);
        DealButton.SetActive(totalBet > 0);
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag("BetButton"))
        {
            obj.GetComponent<Button>().interactable = true;
        }
    }
}
