/*
 * Runs one slot machine scene: it builds the reels, asks the server for each spin's outcome and
 * plays that outcome back on screen. PlaceBet subscribes ServerResult to
 * SlotMachineApiController.myCallback and sends GetResult. ServerResult unsubscribes, parses the
 * JSON reply, stores balances in MainController and then does one of two things: it finishes setup
 * (when the reply has no display result) or it calls Spin. Spin gives each reel its column of
 * symbols and starts StopSpin. StopSpin leads to ManualStop, then CheckWin, then AfterEffect,
 * which calls PlaceBet again while auto spin is on. The spinning and middleEnable flags, freeSpin,
 * result, winAmount and winRow are shared along this chain, so the calls must happen in this
 * order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine.UI;


using Newtonsoft.Json;

/// <summary>
/// Start stores the component in the static instance field, so whichever copy starts last is the
/// one that field refers to.
/// </summary>
public class SlotMachineStoneAgeController : MonoBehaviour {

    /// <summary>
    /// Number of seconds the StopSpin coroutine waits before it stops the reels by itself. Because
    /// the field is an int, only whole seconds are possible.
    /// </summary>
    public int StopSpinTimer = 3;

    /// <summary>
    /// TotalReel and TotalRow give the shape of the result grid. InitReel creates TotalReel reels,
    /// and Spin reads TotalReel × TotalRow comma-separated symbols from the result string.
    /// </summary>
    public int TotalReel = 5;
    public int TotalRow = 3;

    /// <summary>
    /// Upper limit for currentLine in AddLine. InitValue and MaxBet also set currentLine to this
    /// value.
    /// </summary>
    public int MaxLine = 30;

    public float MaxReelSpinSpeed = -1000;
    /// <summary>
    /// Seconds between calls to ShowWinLine once CheckWin starts cycling through the winning lines.
    /// </summary>
    public float AnimationInterval = 0.5f;

    public const string SLOTID = "17";

    /// <summary>
    /// Sent as a string in every GetResult request and as an int to ExitGame.
    /// </summary>
    public const int GameID = 6;
    public static SlotMachineStoneAgeController instance;

    /// <summary>
    /// Start turns this object off, and ServerResult turns it back on only in its setup branch.
    /// Until the first usable reply arrives, UI input is therefore off.
    /// </summary>
    public GameObject EventSystem;

    /// <summary>
    /// Optional. Every use is guarded by a null check and goes through SendMessage by method name,
    /// so the receiving component must define methods with exactly those names.
    /// </summary>
    public GameObject EffectController;

    public SlotMachineLineManager LineManager;

    public SlotMachinePayLineController PayLineController;
    public InfoDisplayController InfoController;

    public TMPro.TextMeshProUGUI TextTotalBet;
    public TMPro.TextMeshProUGUI TextTotalLine;
    public TMPro.TextMeshProUGUI TextBet;

    public TMPro.TextMeshProUGUI TextBalance;
    public TMPro.TextMeshProUGUI TextBalance2;
    public TMPro.TextMeshProUGUI TextCash;
    public TMPro.TextMeshProUGUI TextRegister;

    public TMPro.TextMeshProUGUI TextWin;

    public TMPro.TextMeshProUGUI TextChipWin;

    public TMPro.TextMeshProUGUI TextCashWin;
    public TMPro.TextMeshProUGUI TextRegisterWin;

    public TMPro.TextMeshProUGUI TextInfo;
    public TMPro.TextMeshProUGUI TextJackpot;

    public TMPro.TextMeshProUGUI TextTotalFreeSpin;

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
    /// AddBet clamps currentBet between MinBetPerLine and MaxBetPerLine. InitValue and MaxBet start
    /// currentBet at the maximum.
    /// </summary>
    public int MaxBetPerLine;
    public int MinBetPerLine;

    /// <summary>
    /// Seconds ManualStop waits between stopping one reel and the next.
    /// </summary>
    public float StopInterval;

    public GameObject ReelHolder;
    public GameObject ReelPrefab;

    public SlotMachineLineController LineController;

    List<GameObject> ReelList;

    /// <summary>
    /// Filled once in InitValue. FindGameObjectsWithTag only returns active objects, so a ValueMod
    /// object that is inactive at that moment is never toggled by FreeSpinMode.
    /// </summary>
    GameObject[] valueMods;

    /// <summary>
    /// spinning is set in PlaceBet and blocks any further PlaceBet. It is cleared at the end of
    /// CheckWin, on a connection failure, or on an error reply.
    /// </summary>
    bool spinning;
    bool stopping;

    /// <summary>
    /// Number of free spins left, as reported by the server. When it is above zero, the request's
    /// free flag is 1 and PlaceBet skips the stake preview.
    /// </summary>
    int freeSpin;

    /// <summary>
    /// The stake sent with each request is currentLine × currentBet.
    /// </summary>
    int currentLine;
    float currentBet;

    //Result Variable
    string result;

    /// <summary>
    /// winAmount comes from the reply's winamt value. Any value above zero sends CheckWin down its
    /// win branch.
    /// </summary>
    [HideInInspector]
    public float winAmount;
    float chipWinAmount;
    float registerWinAmount;
    float cashWinAmount;

    /// <summary>
    /// Comma-separated, 1-based pay line numbers from the reply's winrow. CheckWin splits them into
    /// lineResult.
    /// </summary>
    string winRow;

    //auto spin
    bool autoSpin;

    //middle press mechanism
    bool middleEnable;

    /// <summary>
    /// One reel object per column, indexed left to right. Spin, ManualStop and CheckWinRow all look
    /// up reels by this index.
    /// </summary>
    List<GameObject> reels;

    /// <summary>
    /// lineResult and currentLineIndex hold ShowWinLine's position while it cycles through the
    /// winning lines.
    /// </summary>
    string[] lineResult;
    int currentLineIndex;

    /// <summary>
    /// Before this method runs, the middle button is off because middleEnable starts false, and
    /// input is off because EventSystem is inactive.
    /// </summary>
    void Start()
    {
        instance = this;
        PayTable.SetActive(false);
        EventSystem.SetActive(false);

        InitReel();
        InitValue();

        // This first request sends zero lines and a zero stake. Its reply goes through
        // ServerResult like any spin reply. If the reply has a display result, it plays as a spin;
        // otherwise it takes the setup branch.
        SlotMachineApiController.myCallback += ServerResult;
        SlotMachineApiController.Instance().GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 0, GameID.ToString(), freeSpin > 0 ? 1 : 0, MainController.GenerateRequestID(), MainController.Instance().gameid, 0, 0);
    }

    /// <summary>
    /// Shows the greeting and current balances, then picks the largest bet: all lines at the
    /// highest per-line bet.
    /// </summary>
    void InitValue()
    {
        if (MainController.Instance().CurrentLanguage == MainController.Language.English)
            InfoController.ChangeText("~Welcome~");
        else
            InfoController.ChangeText("~欢迎~");
        
        // This collects the controls that FreeSpinMode hides while free spins are running.
        valueMods = GameObject.FindGameObjectsWithTag("ValueMod");

        TextBalance.text = MainController.Instance().balance.ToString("f2");
        TextBalance2.text = MainController.Instance().balance2.ToString("f2");

        TextWin.text = "0";

        // ComputeTotalBet shows the bet lines for the new line count, and the very next step hides
        // them again.
        currentLine = MaxLine;
        currentBet = MaxBetPerLine;

        ComputeTotalBet();
        PayLineController.HideBetLine();
    }

    /// <summary>
    /// Shows a preview of the stake taken from the balances, then sends the spin request. The real
    /// balances arrive later in ServerResult and replace this preview.
    /// </summary>
    public void PlaceBet()
    {
        if (spinning)
            return;
        //check balance2
        if (EffectController != null)
        {
            // Stops any running balance animation and resets the displays to the stored balances,
            // so the preview below starts from the real values.
            EffectController.SendMessage("AnimateBalanceEnd");
            TextBalance.text = MainController.Instance().balance.ToString("f2");
            TextBalance2.text = MainController.Instance().balance2.ToString("f2");
            TextWin.text = "0";
        }

        // During free spins the preview is skipped, but the request still carries the current line
        // count and stake.
        if (freeSpin == 0)
        {
            // The stake comes out of balance2 first, and any shortfall comes out of balance. For
            // example, with balance2 = 5 and 30 lines × 1 = 30, balance2 shows 0.00 and balance
            // shows balance − 25.
            if (MainController.Instance().balance2 < (currentLine * currentBet))
            {
                print("not enough balance2");
                TextBalance2.text = 0.ToString("f2");
                TextBalance.text = (MainController.Instance().balance - ((currentLine * currentBet) - MainController.Instance().balance2)).ToString("f2");
            }
            else
            {
                print("enough balance");
                TextBalance2.text = (MainController.Instance().balance2 - (currentLine * currentBet)).ToString("f2");
            }
        }
        // Setting this before the request blocks a second PlaceBet until CheckWin clears it, or a
        // connection failure or an error reply does.
        spinning = true;

        middleEnable = false;

        // ServerResult removes itself from the callback on every reply. Because of the spinning
        // guard above, each request adds exactly one subscription.
        SlotMachineApiController.myCallback += ServerResult;
        SlotMachineApiController.Instance().GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 0, GameID.ToString(), freeSpin > 0 ? 1 : 0, MainController.GenerateRequestID(), MainController.Instance().gameid, currentLine, (currentLine * currentBet));
    }
    /// <summary>
    /// Changes only the alpha of TextChipWin and keeps its RGB colour as it is.
    /// </summary>
    void UpdateWinTransparent(float value)
    {
        TextChipWin.color = new Color(TextChipWin.color.r, TextChipWin.color.g, TextChipWin.color.b, value);
    }

    /// <summary>
    /// The method flips its own autoSpin flag instead of reading the toggle, then writes the result
    /// back to toggle.isOn so the two agree.
    /// </summary>
    public void ToggleAutoSpin(UnityEngine.UI.Toggle toggle)
    {
        autoSpin = !autoSpin;
        if (autoSpin)
        {
            if (EffectController != null)
                EffectController.SendMessage("ToggleAutoSpin", true);
            // Turning auto spin on starts a bet at once. If a spin is already running, PlaceBet
            // returns, and the chain continues from AfterEffect instead.
            PlaceBet();
        }
        else
        {
            if (EffectController != null)
                EffectController.SendMessage("ToggleAutoSpin", false);
        }

        toggle.isOn = autoSpin;

    }

    /// <summary>
    /// This is ignored while middleEnable is false. That is the case after PlaceBet until Spin
    /// runs, and after ManualStop begins until CheckWin ends.
    /// </summary>
    public void MiddlePressed()
    {
        if (!middleEnable)
        {
            return;
        }

        // While the reels turn, a press cancels the timed stop and stops them now. When the reels
        // are idle, a press places a new bet.
        if (spinning)
        {
            // This works only because Spin starts StopSpin by its name. StopCoroutine with a
            // string stops only coroutines that were started by name.
            StopCoroutine("StopSpin");
            StartCoroutine(ManualStop());
        }
        else
        {
            PlaceBet();
        }
    }

    /// <summary>
    /// Called from ServerResult once result and winRow are set. It clears the previous round's
    /// animations, updates the info text, loads the new grid into each reel and starts the timed
    /// stop.
    /// </summary>
    public void Spin()
    {
        middleEnable = true;

        if (EffectController != null)
            EffectController.SendMessage("AnimateEnd");

        // Stops the winning-line cycle left over from the previous round so it cannot highlight
        // icons on the new grid.
        if (IsInvoking("ShowWinLine"))
            CancelInvoke("ShowWinLine");

        for (int i = 0; i < TotalReel; i++)
        {
            reels[i].SendMessage("StopAnimation");
        }

        if (SourceSpin != null)
        {
            // ManualStop fades this source to zero, so the volume has to be raised to 1 again
            // before each spin.
            SourceSpin.volume = 1;
            SourceSpin.Play();
        }

        if (freeSpin > 0)
        {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
                InfoController.ChangeText(freeSpin + " Free Spin remaining.");
            else
                InfoController.ChangeText("免费回合剩 " + freeSpin + " 次");
        }
        else {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
                InfoController.ChangeText("~Good Luck~");
            else
                InfoController.ChangeText("~祝您好运~");
        }
        

        // The text fade runs only while free-spin mode is off.
        if (!ButtonFreeSpin.activeSelf)
        {
            TextFadeIn();
        }
        
        // Free-spin mode ends here once the count reaches zero. It is switched on in AfterEffect
        // or in the ServerResult setup branch.
        if (freeSpin == 0)
        {
            FreeSpinMode(false);
        }

        PayLineController.ShowBetLine(currentLine);
        PayLineController.HideBetLine();

        string[] symbols = result.Split(',');
        for (int i = 0; i < TotalReel; i++)
        {
            List<int> IconNum = new List<int>();
            for (int row = 0; row < TotalRow; row++)
            {
                // The result string lists symbols row by row, so reel i's symbol in a row sits
                // at i + TotalReel*row. With 5 reels and 3 rows, reel 2 reads indexes 2, 7 and
                // 12.
                int pos = i + (TotalReel * row);
                // Inserting at the front reverses the row order. For reel 2 with codes at 2, 7 and
                // 12, the list becomes [code12, code7, code2]. A symbol ConvertToNum does not know
                // becomes −1.
                IconNum.Insert(0, ConvertToNum(symbols[pos]));
            }
            reels[i].GetComponent<SlotMachineStoneReelController>().AssignResult(i, IconNum);
        }

        spinning = true;

        // Started by name so that MiddlePressed can cancel it.
        StartCoroutine("StopSpin");

    }

    /// <summary>
    /// Timed fallback: if the player does not press the middle button, the reels stop after
    /// StopSpinTimer seconds.
    /// </summary>
    IEnumerator StopSpin()
    {
        yield return new WaitForSeconds(StopSpinTimer);
        StartCoroutine(ManualStop());
    }

    /// <summary>
    /// Stops the reels one at a time, then moves on to CheckWin. With 5 reels and StopInterval 0.2,
    /// CheckWin starts after 5 × 0.2 + 0.5 = 1.5 seconds.
    /// </summary>
    IEnumerator ManualStop()
    {
        // Cleared first so that a middle press during the stop cannot start a second ManualStop.
        middleEnable = false;

        // iTween fades the spin sound to zero over its default duration while the reels stop.
        iTween.AudioTo(gameObject, iTween.Hash("audiosource", SourceSpin, "volume", 0, "easetype", "linear"));


        // Reels stop left to right, with StopInterval seconds between them.
        for (int i = 0; i < TotalReel; i++)
        {
            reels[i].GetComponent<SlotMachineStoneReelController>().StopReelSpin();
            yield return new WaitForSeconds(StopInterval);
        }


        // Short pause after the last reel before win checking begins.
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(CheckWin());
    }

    /// <summary>
    /// Plays the win or free-spin award effects, then clears spinning and hands over to
    /// AfterEffect. In the win branch, spinning stays set for about 0.25 + 0.1 + 2 + 2.5 + 0.5 =
    /// 5.35 seconds.
    /// </summary>
    IEnumerator CheckWin()
    {
        yield return new WaitForSeconds(0.25f);

        // In the shown code, ButtonFreeSpin is turned on only by FreeSpinMode(true), and
        // AfterEffect calls that only after this check. An inactive button while freeSpin is above
        // zero therefore marks the spin that awarded free spins.
        if (winAmount > 0 || (freeSpin > 0 && !ButtonFreeSpin.activeSelf))
        {
            lineResult = winRow.Split(',');

            PayLineController.HideBetLineWithNumber();
            currentLineIndex = 0;
        }

        // Shows all winning lines, plays the credit effect, writes the amount and starts cycling
        // through the lines one at a time.
        if (winAmount > 0)
        {
            print("Win " + winAmount);
            yield return new WaitForSeconds(0.1f);
            PayLineController.ShowAllWinLine(lineResult);
            yield return new WaitForSeconds(2f);

            if (WinClip != null)
                GetComponent<AudioSource>().PlayOneShot(WinClip);

            if (EffectController != null)
                EffectController.SendMessage("WinCredit", winAmount);

            yield return new WaitForSeconds(2.5f);

            if (EffectController != null)
                EffectController.SendMessage("WinCreditEnd");



            print("win amount : " + winAmount);
            TextWin.text = winAmount.ToString();

            currentLineIndex = 0;
            PayLineController.HideBetLineWithNumber();
            // Starts at once and repeats every AnimationInterval seconds. It keeps going until
            // Spin or AddLine cancels it.
            InvokeRepeating("ShowWinLine", 0f, AnimationInterval);

            yield return new WaitForSeconds(0.5f);
            if (EffectController != null)
                EffectController.SendMessage("AnimateBalance");
        }
        else if (freeSpin > 0 && !ButtonFreeSpin.activeSelf)
        {
            print("win free spin");
            //win free spin

            if (WinFreeSpinClip != null)
                GetComponent<AudioSource>().PlayOneShot(WinFreeSpinClip);

            if (EffectController != null)
            {
                EffectController.SetActive(true);
                EffectController.SendMessage("WinFreeSpin");
            }

            yield return new WaitForSeconds(2f);

            if (EffectController != null)
                EffectController.SendMessage("HideFreeSpin");
        }

        // This is where a completed round releases PlaceBet and the middle button again.
        spinning = false;
        middleEnable = true;

        AfterEffect();

        if (EffectController != null)
            EffectController.SendMessage("HideInfo", false);

    }

    /// <summary>
    /// Ends a round. It writes the winning lines to the info text, or empty text when there was no
    /// win, and switches to free-spin mode when spins were awarded. It then shows the balances the
    /// server sent and chains the next bet when auto spin is on.
    /// </summary>
    public void AfterEffect()
    {
        string s = string.Empty;

        if (winAmount > 0)
        {
            if (MainController.Instance().CurrentLanguage == MainController.Language.English)
            {
                s += "Win Line : " + winRow + ".";
            }
            else
            {
                s += "赢 ： " + winRow + ".";
            }

        }

        // This uses the same award test as CheckWin. Once this call turns the free-spin button on,
        // later free spins no longer count as new awards.
        if (freeSpin > 0 && !ButtonFreeSpin.activeSelf)
        {

            FreeSpinMode(true);
        }

        InfoController.ChangeText(s);

        // The spin button stays hidden for as long as free spins remain.
        ButtonSpin.SetActive(freeSpin == 0);

        TextBalance.text = MainController.Instance().balance.ToString("f2");
        TextBalance2.text = MainController.Instance().balance2.ToString("f2");

        // Auto spin continues here. Clearing autoSpin, for example by opening the pay table, stops
        // the chain after the current round.
        if (autoSpin)
        {
            PlaceBet();
        }

    }

    /// <summary>
    /// Fades a value from 0 to 1 over 0.2 seconds. iTween calls TextAlpha by name on each update
    /// and TextFadeOut when the tween finishes.
    /// </summary>
    void TextFadeIn()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.2f, "easetype", "linear",
            "onupdate", "TextAlpha", "oncomplete", "TextFadeOut"));
    }

    /// <summary>
    /// Waits 2 seconds, then fades the value from 1 to 0 over 0.5 seconds.
    /// </summary>
    void TextFadeOut()
    {
        iTween.ValueTo(gameObject, iTween.Hash("delay", 2, "from", 1, "to", 0, "time", 0.5f, "easetype", "linear",
            "onupdate", "TextAlpha"));
    }

    /// <summary>
    /// Receives each tweened value from the TextFadeIn and TextFadeOut tweens.
    /// </summary>
    void TextAlpha(float v)
    {
    }

    void GotWin()
    {
    }


    //reel animation

    void ShowWinLine()
    {
        // Called repeatedly by InvokeRepeating. The index wraps back to the start, so with winRow
        // "3,7" the lines shown go 3, 7, 3, 7, and so on.
        if (currentLineIndex == lineResult.Length)
        {
            currentLineIndex = 0;
        }

        // Highlights the pay line itself, then animates the icons on it that form the win.
        PayLineController.ShowWinLine(int.Parse(lineResult[currentLineIndex]));

        CheckWinRow(int.Parse(lineResult[currentLineIndex]));


        currentLineIndex++;
    }

    public void ManualStopTest()
    {
    }

    /// <summary>
    /// On Android, the back key leaves the game the same way the exit button does.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
            ExitGame();
    }



    /// <summary>
    /// Uses the same callback pattern as PlaceBet: ExitResult removes itself when the reply
    /// arrives.
    /// </summary>
    public void ExitGame()
    {
        if(LoadingController.Instance())
            LoadingController.Instance().ShowLoading();

        // A second ExitGame before the reply would subscribe ExitResult twice.
        SlotMachineApiController.myCallback += ExitResult;
        SlotMachineApiController.ExitGame(MainController.Instance().ssid, MainController.Instance().username, GameID);
    }

    /// <summary>
    /// Opening the pay table switches auto spin off, so AfterEffect does not chain another bet. A
    /// spin that is already running still finishes.
    /// </summary>
    public void DisplayPayTable(bool open)
    {
        PayTable.SetActive(open);
        if (open)
        {
            PayTable.SendMessage("Open");

            //Auto Spin mode
            if (autoSpin)
            {
                // Only the flag changes here. The toggle control and EffectController are not
                // told.
                autoSpin = false;
            }
        }

    }

    /// <summary>
    /// Changes the line count by i and clamps it to the range 1 to MaxLine. Changes are ignored
    /// while auto spin is on.
    /// </summary>
    public void AddLine(int i)
    {
        //no change in auto spin
        if (autoSpin)
        {
            return;
        }

        if (IsInvoking("ShowWinLine"))
            CancelInvoke("ShowWinLine");

        if (i > 0)
        {
            if (AddLineClip != null)
                GetComponent<AudioSource>().PlayOneShot(AddLineClip);
        }
        else
        {
            if (RemoveLineClip != null)
                GetComponent<AudioSource>().PlayOneShot(RemoveLineClip);
        }
        // Examples: currentLine 29 with i = 5 gives 34, which is clamped to MaxLine (30 here).
        // currentLine 2 with i = −3 gives −1, which is clamped to 1.
        if ((currentLine + i) >= MaxLine)
        {
            currentLine = MaxLine;
        }
        else if ((currentLine + i) <= 1)
        {
            currentLine = 1;
        }
        else
        {
            currentLine += i;
        }
        ComputeTotalBet();
    }

    /// <summary>
    /// Changes the per-line bet by i and clamps it between MinBetPerLine and MaxBetPerLine. Changes
    /// are ignored while auto spin is on.
    /// </summary>
    public void AddBet(float i)
    {
        //no change in auto spin
        if (autoSpin)
        {
            return;
        }

        if (i > 0)
        {
            if (AddBetClip != null)
                GetComponent<AudioSource>().PlayOneShot(AddBetClip);
        }
        else
        {
            if (RemoveBetClip != null)
                GetComponent<AudioSource>().PlayOneShot(RemoveBetClip);
        }

        // Example: with a maximum of 10, currentBet 9.5 plus 1 gives 10.5, which is clamped to 10.
        if ((currentBet + i) >= MaxBetPerLine)
        {
            currentBet = MaxBetPerLine;
        }
        else if ((currentBet + i) <= MinBetPerLine)
        {
            currentBet = MinBetPerLine;
        }
        else
        {
            currentBet += i;
        }

        ComputeTotalBet();
    }

    /// <summary>
    /// Sets all lines at the highest per-line bet.
    /// </summary>
    public void MaxBet()
    {
        //no change in auto spin
        if (autoSpin)
        {
            return;
        }

        // Ignored during free spins, when the line count comes from the server.
        if (freeSpin == 0)
        {
            currentBet = MaxBetPerLine;
            currentLine = MaxLine;
            ComputeTotalBet();
        }
    }

    /// <summary>
    /// Handles the reply to every GetResult request. It may leave the scene on a kick or an offline
    /// game, show an error, finish setup, or start the spin animation.
    /// </summary>
    public void ServerResult(string reply)
    {
        print(reply);

        if (LoadingController.Instance())
            LoadingController.Instance().HideLoading();

        // This runs before any return, so every reply removes exactly the one subscription its
        // request added.
        SlotMachineApiController.myCallback -= ServerResult;

        // On a connection failure, clear the spin flags so the player can retry, and show the
        // stored balances in place of the stake preview. No balances or results are changed.
        if (reply.IndexOf("connectionfail") > -1)
        {
            // On a connection failure, the spin flags are cleared so the player can try again, and
            // the stored balances replace the preview. Nothing from the reply is stored.
            spinning = false;
            middleEnable = true;
            TextBalance.text = MainController.Instance().balance.ToString("f2");
            TextBalance2.text = MainController.Instance().balance2.ToString("f2");
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }

        bool success = true;

        // The top level is parsed into objects. The nested slotArcadeResult value is then turned
        // back into text and parsed again, this time as a string-to-string map.
        Dictionary<string, object> jsonReturn = (Dictionary<string, object>)JsonConvert.DeserializeObject(reply, (typeof(Dictionary<string, object>)));

        bool start = false;

        // If this key is missing, nothing after the unsubscribe runs.
        if (jsonReturn.ContainsKey("slotArcadeResult"))
        {
            print(jsonReturn["slotArcadeResult"]);

            Dictionary<string, string> auth = new Dictionary<string, string>();

            auth = (Dictionary<string, string>)JsonConvert.DeserializeObject(jsonReturn["slotArcadeResult"].ToString(), (typeof(Dictionary<string, string>)));

            // A reply may leave keys out (an error reply, say), so each key read before the spin is
            // checked with ContainsKey first.
            if (auth.ContainsKey("die") && auth["die"] != null && int.Parse(auth["die"]) == 1)
            {
                // The offline flag takes the player back to the game content scene.
                print("the game is dead!");
                ErrorNoticeController.Instance.DisplayError("Game is offline.");

                Application.LoadLevelAsync("GameContent_" + MainController.Project);
                return;
            }

            // Processing continues after an error. If the reply still carries a display result,
            // Spin runs anyway.
            if (auth.ContainsKey("error") && auth["error"] != null)
            {
                print(auth["error"]);
                ErrorNoticeController.Instance.DisplayError(auth["error"]);
                spinning = false;
                TextBalance.text = MainController.Instance().balance.ToString("f2");
                TextBalance2.text = MainController.Instance().balance2.ToString("f2");
                success = false;
            }

            // A kick goes back to the login scene. An empty kick message is replaced with a
            // default text.
            if (auth.ContainsKey("kick") && auth["kick"] != null && int.Parse(auth["kick"]) == 1)
            {
                //kicked out
                print("Kick!");
                if (auth.ContainsKey("kickMsg") && auth["kickMsg"] != null)
                {
                    if (auth["kickMsg"].Length == 0)
                    {
                        ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
                    }
                    else
                    {
                        ErrorNoticeController.Instance.DisplayError(auth["kickMsg"]);
                    }
                }

                Application.LoadLevelAsync("Login_" + MainController.Project);
                return;
            }

            // A missing or null display result means there is no spin to play, so the setup branch
            // runs instead of Spin.
            if (auth.ContainsKey("displayresult"))
            {
                if (auth["displayresult"] != null)
                {
                    result = auth["displayresult"];
                }
                else
                {
                    start = true;
                }
            }
            else
            {
                start = true;
                print("result not found!");
            }

            // A missing or null free-spin value counts as zero remaining.
            if (auth.ContainsKey("freespin"))
            {
                if (auth["freespin"] != null)
                {
                    freeSpin = int.Parse(auth["freespin"]);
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

            // Parsing with the invariant culture means a value such as "12.50" is read the same
            // way on any device locale.
            if (auth.ContainsKey("playernewbalance") && auth["playernewbalance"] != null)
            {
                MainController.Instance().balance = float.Parse(auth["playernewbalance"], CultureInfo.InvariantCulture);

            }
            else
            {
                print("playernewbalance not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
            }

            if (auth.ContainsKey("playernewcredit") && auth["playernewcredit"] != null)
            {
                MainController.Instance().balance2 = float.Parse(auth["playernewcredit"], CultureInfo.InvariantCulture);
            }
            else
            {
                print("playernewcredit not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
            }

            // A request ID that does not match is only logged. The reply is still used.
            if (auth.ContainsKey("requestid") && auth["requestid"] != null && !MainController.IsSameRequestID(auth["requestid"]))
            {
                print("different request id");
            }

            if (auth.ContainsKey("jackpot") && auth["jackpot"] != null)
            {
                TextJackpot.text = auth["jackpot"];
            }
            else
            {
                print("jackpot not found!");
                TextJackpot.text = 0.ToString();
            }



            // This is the setup branch. It enables input and, if free spins remain, resumes
            // free-spin mode using the line count the server sent.
            if (start)
            {
                EventSystem.SetActive(true);
                if (freeSpin > 0)
                {
                    // Only the line count comes from the server here. currentBet keeps its current
                    // value.
                    if (auth["betlines"] != null)
                    {
                        currentLine = int.Parse(auth["betlines"]);
                        ComputeTotalBet();
                    }
                    else
                    {
                        print("betlines not found!");
                        ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
                    }
                    if (MainController.Instance().CurrentLanguage == MainController.Language.English)
                        InfoController.ChangeText("You have " + freeSpin + " Free Spin remaining.");
                    else
                        InfoController.ChangeText("您还剩下 " + freeSpin + " 次免费回合.");

                    FreeSpinMode(true);

                    TextBalance.text = MainController.Instance().balance.ToString("f2");
                    TextBalance2.text = MainController.Instance().balance2.ToString("f2");
                }
                else
                {
                    FreeSpinMode(false);
                }

                print("get history completed");
                if (LoadingController.Instance())
                    LoadingController.Instance().HideLoading();

                if (EffectController != null)
                    EffectController.SendMessage("HideInfo", false);

                middleEnable = true;

            }
            else
            {
                // This is the spin branch: the win amount and winning lines are stored before Spin
                // plays the grid.
                if (auth["winamt"] != null)
                {
                    winAmount = float.Parse(auth["winamt"], CultureInfo.InvariantCulture);
                }
                else
                {
                    print("winamt not found!");
                    ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
                }
                if (auth["winrow"] != null)
                {
                    winRow = auth["winrow"];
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
    /// Switches between normal and free-spin controls. In free-spin mode, the tagged bet controls
    /// are hidden so the stake cannot be changed.
    /// </summary>
    void FreeSpinMode(bool free)
    {
        if (free)
        {
            ButtonSpin.SetActive(false);
            ButtonFreeSpin.SetActive(true);

            // These are the same objects InitValue collected, so objects added later are not
            // affected.
            foreach (GameObject g in valueMods)
            {
                g.SetActive(false);
            }
        }
        else
        {
            ButtonSpin.SetActive(true);
            ButtonFreeSpin.SetActive(false);

            foreach (GameObject g in valueMods)
            {
                g.SetActive(true);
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
    /// Shows the bet lines and updates the three bet texts. For example, 30 lines at 2 per line
    /// shows a total of 60.
    /// </summary>
    void ComputeTotalBet()
    {
        PayLineController.ShowBetLine(currentLine);

        TextTotalLine.text = currentLine.ToString();
        TextBet.text = currentBet.ToString();
        TextTotalBet.text = (currentBet * currentLine).ToString();
    }


    /// <summary>
    /// Handles the exit reply. Every path ends in a scene load: the login scene on a kick,
    /// otherwise the game content scene.
    /// </summary>
    public void ExitResult(string s)
    {
        SlotMachineApiController.myCallback -= ExitResult;

        // Even when the connection fails, the player is still sent to the game content scene.
        if (s.IndexOf("connectionfail") > -1)
        {
            Application.LoadLevelAsync("GameContent_" + MainController.Project);
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }

        Dictionary<string, object> jsonReturn = (Dictionary<string, object>)JsonConvert.DeserializeObject(s, (typeof(Dictionary<string, object>)));

        // Without an auth key, the method goes straight to the scene load.
        if (jsonReturn.ContainsKey("auth"))
        {
            print(jsonReturn["auth"]);

            Dictionary<string, string> auth = new Dictionary<string, string>();

            auth = (Dictionary<string, string>)JsonConvert.DeserializeObject(jsonReturn["auth"].ToString(), (typeof(Dictionary<string, string>)));

            // As in ServerResult, a kick loads the login scene and reads nothing more.
            if (auth.ContainsKey("kick") && auth["kick"] != null && int.Parse(auth["kick"]) == 1)
            {
                //kicked out
                if (!auth.ContainsKey("kickMsg") || auth["kickMsg"] == null || auth["kickMsg"] == string.Empty)
                {
                    print("Kick reason not specify!");
                    ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
                }
                else
                {
                    print(auth["kickMsg"]);
                    ErrorNoticeController.Instance.DisplayError(auth["kickMsg"]);
                }
                Application.LoadLevelAsync("Login_" + MainController.Project);
                return;
            }

            // Unlike in ServerResult, the offline flag here only shows a message. The scene load
            // at the end still runs.
            if (auth.ContainsKey("die") && auth["die"] != null && auth["die"] != string.Empty && int.Parse(auth["die"]) == 1)
            {
                //game off
                print("Game is dead!");
                ErrorNoticeController.Instance.DisplayError("Game is offline");
            }

            if (auth.ContainsKey("error") && auth["error"] != null)
            {
                print(auth["error"]);
                ErrorNoticeController.Instance.DisplayError(auth["error"]);
            }

            // The player ID, currency and username from the reply are stored in MainController
            // before the scene changes.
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

        // Reached after the auth block whether or not that block found errors.
        Application.LoadLevelAsync("GameContent_" + MainController.Project);
    }

    /// <summary>
    /// Creates one reel per column under ReelHolder, in left-to-right order.
    /// </summary>
    void InitReel()
    {
        reels = new List<GameObject>();
        for (int i = 0; i < TotalReel; i++)
        {
            GameObject reel = Instantiate(ReelPrefab);
            reels.Add(reel);
            reels[i].transform.SetParent(ReelHolder.transform);
            // SetParent keeps the world transform by default, which can change the local scale.
            // Setting the local scale back to 1 makes each reel match the holder.
            reels[i].transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Maps the server's symbol codes to icon indexes 0 to 11. Any code not listed gives −1.
    /// </summary>
    public int ConvertToNum(string s)
    {
        int rt = -1;
        switch (s)
        {
            case "E":
                rt = 7;
                break;
            case "F":
                rt = 2;
                break;
            case "I":
                rt = 5;
                break;
            case "J":
                rt = 0;
                break;
            case "C":
                rt = 8;
                break;
            case "D":
                rt = 3;
                break;
            case "G":
                rt = 6;
                break;
            case "H":
                rt = 1;
                break;
            case "A":
                rt = 9;
                break;
            case "B":
                rt = 4;
                break;
            case "Scatter":
                rt = 10;
                break;
            case "Wild":
                rt = 11;
                break;
        }
        return rt;
    }

    /// <summary>
    /// The reverse of ConvertToNum. For example, "D" gives 3, and 3 gives back "D". Any index
    /// outside 0 to 11 gives an empty string.
    /// </summary>
    public string ConvertToString(int i)
    {
        string rt = string.Empty;
        switch (i)
        {
            case 0:
                rt = "J";
                break;
            case 1:
                rt = "H";
                break;
            case 2:
                rt = "F";
                break;
            case 3:
                rt = "D";
                break;
            case 4:
                rt = "B";
                break;
            case 5:
                rt = "I";
                break;
            case 6:
                rt = "G";
                break;
            case 7:
                rt = "E";
                break;
            case 8:
                rt = "C";
                break;
            case 9:
                rt = "A";
                break;
            case 10:
                rt = "Scatter";
                break;
            case 11:
                rt = "Wild";
                break;
        }
        return rt;
    }

    /// <summary>
    /// Returns how many of an icon a line needs to count as a win. Icons 0, 4 and 8 need 2, and the
    /// others up to 10 need 3. Wild (11) gets −1, so the test in CheckWinRow passes for it whatever
    /// the count.
    /// </summary>
    public int MinIconToWin(int i)
    {
        int rt = -1;
        switch (i)
        {
            case 0:
                rt = 2;
                break;
            case 1:
                rt = 3;
                break;
            case 2:
                rt = 3;
                break;
            case 3:
                rt = 3;
                break;
            case 4:
                rt = 2;
                break;
            case 5:
                rt = 3;
                break;
            case 6:
                rt = 3;
                break;
            case 7:
                rt = 3;
                break;
            case 8:
                rt = 2;
                break;
            case 9:
                rt = 3;
                break;
            case 10:
                rt = 3;
                break;
        }
        return rt;
    }

    /// <summary>
    /// Animates the icons that make up a win on one pay line. It counts each icon on the line, lets
    /// Wilds fill in for any icon, and animates the matching run starting from the leftmost reel.
    /// </summary>
    void CheckWinRow(int line)
    {
        // winRow numbers lines from 1, but SlotLine is indexed from 0.
        line--;
        Dictionary<int, int> IconInRow = new Dictionary<int, int>();
        int j;

        //Wild Check
        int WildCount = 0;

        // Each entry gives the row index that this line uses on reel j.
        string[] positionLine = LineManager.SlotLine[line].PositionLine.Split(',');

        for (j = 0; j < positionLine.Length; j++)
        {
            // Counts cover the whole line, not just a run from the left, so matching icons that
            // are not next to each other still count toward the minimum.
            int ReelIconResult = reels[j].GetComponent<SlotMachineStoneReelController>().result[int.Parse(positionLine[j])];

            if (IconInRow.ContainsKey(ReelIconResult))
            {
                IconInRow[ReelIconResult] = IconInRow[ReelIconResult] + 1;
            }
            else
            {
                IconInRow[ReelIconResult] = 1;
            }

            // Wilds are counted separately so they can be added to every other icon's count.
            if (ReelIconResult == 11)
                WildCount++;

            // Stops the animation on each reel of this line before the new highlight starts.
            reels[j].GetComponent<SlotMachineStoneReelController>().StopAnimation();

        }

        // Example: line icons [3, 11, 3, 5, 3] give counts {3:3, 11:1, 5:1} and WildCount 1. Icon
        // 3 needs 3 and has 3 + 1, so it wins. Icon 5 needs 3 and has only 1 + 1, so it does not.
        foreach (KeyValuePair<int, int> entry in IconInRow)
        {

            // Wilds are added even to the Wild entry's own count. Wild's minimum of −1 lets it
            // through in every case anyway.
            if (MinIconToWin(entry.Key) <= entry.Value + WildCount)
            {
                // Animates from reel 0 while each icon matches the entry or is Wild, and stops at
                // the first icon that does not. In the example above, icon 3 lights reels 0 to 2.
                for (j = 0; j < positionLine.Length; j++)
                {
                    if (reels[j].GetComponent<SlotMachineStoneReelController>().result[int.Parse(positionLine[j])] == entry.Key ||
                        reels[j].GetComponent<SlotMachineStoneReelController>().result[int.Parse(positionLine[j])] == 11)
                    {
                        // ReelIconRef is indexed one past the result row, so the icon object for
                        // row r is ReelIconRef[r + 1].
                        reels[j].GetComponent<SlotMachineStoneReelController>().ReelIconRef[int.Parse(positionLine[j]) + 1].GetComponent<SlotMachineReelIconController>().PlayAnimation();
                    }
                    else
                        break;
                }
            }

        }
    }
}
