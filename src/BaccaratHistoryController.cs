/*
 * Keeps a 7-by-3 grid of result icons on a sliding history sheet. InitHistorySlot builds seven
 * columns of three Image slots, with matching zeros in result. AssignResultHistory fills result
 * from a digit string, and RefreshHistoryPanel maps each digit to a sprite. ShowHistory toggles
 * the sheet between two anchored y positions by tweening a value into MovingPanel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BaccaratHistoryController : MonoBehaviour
{
    public GameObject HistorySheet;
    public RectTransform HistoryImage;
    public RectTransform Reference;
    public GameObject SlotPrefab;
    public Sprite[] ResultIcon;
    public float initHistoryAnchorPosY;
    private bool open = false;
    private List<List<int>> result;
    private List<List<UnityEngine.UI.Image>> icon; 

    void Start ()
    {
        open = false;
        result = new List<List<int>>();
        icon = new List<List<UnityEngine.UI.Image>>();
        // A near-instant tween puts the sheet at -initHistoryAnchorPosY, the closed position that
        // ShowHistory expects while open is false.
        iTween.ValueTo(gameObject, iTween.Hash("from", initHistoryAnchorPosY, "to", -initHistoryAnchorPosY, "time", 0.01f, "easetype", "linear", "onupdate", "MovingPanel"));
        InitHistorySlot();
    }

    public bool CloseHistoryPanel()
    {
        // Returns whether a close was started, so the caller can tell if the sheet was open.
        if (open)
        {
            ShowHistory();
            return true;
        }
        return false;
    }

    public void AssignResultHistory(string history)
    {
        print(history + "    " + history.Length);
        // history.Length is evaluated before the null test, so a null string throws here.
        if (history.Length > 0 && history != null)
        {
            // The '|' separators are dropped and at most 21 digits are kept, one for each slot of
            // the 7-by-3 grid.
            string tempresult = history.Replace("|", string.Empty);
            if (tempresult.Length > 21)
            {
                tempresult = tempresult.Substring(0, 21);
            }
            print(tempresult.Length);
            for (int i = 0; i < tempresult.Length; i++)
            {
                // Digits are read from the end. For "123", i 0 puts 3 in result[0][0], i 1 puts 2
                // in result[0][1] and i 2 puts 1 in result[0][2]; the next column starts at i 3. A
                // non-digit character makes int.Parse throw.
                result[i / result[0].Count][i % result[0].Count] = int.Parse(tempresult.Substring(tempresult.Length - 1 - i, 1));
            }
        }
        RefreshHistoryPanel();
    }

    public void ShowHistory()
    {
        float from = -initHistoryAnchorPosY,to;
        if (open)
        {
            from = initHistoryAnchorPosY;
            to = -initHistoryAnchorPosY;
        }
        else
        {
            to = initHistoryAnchorPosY;
            from = -initHistoryAnchorPosY;
        }
        open = !open;
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to
            , "time", 0.25f, "easetype", "linear", "onupdate", "MovingPanel"));
    }

    private void RefreshHistoryPanel()
    {
        for (int row = 0; row < result.Count; row++)
        {
            for (int col = 0; col < result[row].Count; col++)
            {
                // Values 1 to 3 use ResultIcon[0] to ResultIcon[2]. 0, the value every slot starts
                // with, uses ResultIcon[3].
                if (result[row][col] != 0)
                {
                    icon[row][col].sprite = ResultIcon[result[row][col] - 1];
                }
                else
                {
                    icon[row][col].sprite = ResultIcon[3];
                }
            }
        }
    }

    private void MovingPanel(float v)
    {
        HistorySheet.GetComponent<RectTransform>().anchoredPosition = new Vector2(HistorySheet.GetComponent<RectTransform>().anchoredPosition.x, v);
    }

    private void InitHistorySlot()
    {
        int maxrow = 3;
        int maxcol = 7;
        for (int col = 0; col < maxcol; col++)
        {
            List<int> columnResults = new List<int>();
            List<Image> columnIcons = new List<Image>();
            for (int row = 0; row < maxrow; row++)
            {
                GameObject slot = Instantiate(SlotPrefab);
                slot.transform.SetParent(HistorySheet.transform);
                slot.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                slot.name = "icon" + col + " - " + row;
                columnIcons.Add(slot.GetComponent<Image>());
                columnResults.Add(0);
            }
            result.Add(columnResults);
            icon.Add(columnIcons);
        }
    }
}
