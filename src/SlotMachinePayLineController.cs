/*
 * Draws a slot machine's pay lines and toggles their number labels, using the SlotLine entries of
 * a SlotMachineLineManager on the same object. The first ShowLine for a line builds a holder of
 * two-point LineRenderer segments and caches it in HolderLine; later calls only activate or
 * deactivate it. Every public method takes 1-based line numbers, so line n is index n-1 in both
 * HolderLine and SlotLine.
 */
using UnityEngine;

public class SlotMachinePayLineController : MonoBehaviour {

    public GameObject PayLine;
    public GameObject Holder;
    public GameObject Parent;

    public Vector2 Size;
    public float SideOffSetX;

    private GameObject[] HolderLine;

    SlotMachineLineManager lineManager;

    /// <summary>
    /// 1-based number of the line last shown by ShowWinLine; 0 means none has been shown yet.
    /// </summary>
    int visibleWinLine;

    void Start () {
        visibleWinLine = 0;

        lineManager = GetComponent<SlotMachineLineManager>();
        HolderLine = new GameObject[lineManager.SlotLine.Count];
    }

    public void ShowWinLine(int i)
    {
        // Hides the previous single win line and its label first, so this method keeps at most one
        // line visible at a time.
        if(visibleWinLine != 0)
        {
            HideLine(visibleWinLine);
            ShowNumber(false, visibleWinLine);
        }

        ShowLine(i);
        ShowNumber(true, i);

        visibleWinLine = i;
    }

    public void ShowAllWinLine(string[] lineNumbers)
    {
        for (int i = 0; i < lineNumbers.Length; i++)
        {
            // int.Parse throws on a non-numeric entry; lines shown here stay visible until
            // HideBetLine or ShowBetLine hides them.
            ShowLine(int.Parse(lineNumbers[i]));
            ShowNumber(true, int.Parse(lineNumbers[i]));
        }
    }

    public void ShowBetLine(int i)
    {
        for (var k = 0; k < HolderLine.Length; k++)
        {
            if (k <= i - 1) { ShowLine(k + 1); ShowNumber(true, k + 1); }
            else { HideLine(k + 1); ShowNumber(false, k + 1); }
        }
    }

    public void HideBetLineWithNumber()
    {
        HideBetLine();
        for (var k = 0; k < HolderLine.Length; k++)
        {
            ShowNumber(false, k + 1);
        }
    }

    public void HideBetLine()
    {
        for (var k = 0; k < HolderLine.Length; k++) { HideLine(k + 1); }
    }

    private void ShowLine(int i)
    {
        if (HolderLine[i - 1] == null)
        {
            // PositionLine holds one 1-based row per reel, separated by commas; row r is drawn at
            // y = Size.y * (r - 1).
            string[] s = lineManager.SlotLine[i - 1].PositionLine.Split(',');
            int points = s.Length + 2;

            // Centres the reels on x = 0: five reels with Size.x = 100 give xx = -(4 * .5 * 100) =
            // -200, so reel j sits at -200 + j * 100; an even count uses s.Length * .55 instead.
            int xx = -(int)(((s.Length % 2 == 1 ? (s.Length - 1) * .5f : s.Length * .55f))*Size.x);

            GameObject lineHolder = Instantiate(Holder);
            lineHolder.transform.SetParent(Parent != null ? Parent.transform : this.transform);
            lineHolder.transform.localScale = new Vector3(1, 1, 1);
            lineHolder.transform.localPosition = Vector3.zero;
            lineHolder.name = "Line " + i;

            HolderLine[i - 1] = lineHolder;

            // One segment per reel: j = -1 is the left lead-in, j = points - 3 the right lead-out, and
            // the rest join reel j to reel j+1.
            for (var j = -1; j < points -2; j++)
            {
                GameObject o = SpawnLineRenderer();
                o.transform.SetParent(lineHolder.transform);
                // Each line gets its own z of -i, so overlapping lines are kept at distinct
                // depths.
                o.transform.localPosition = Vector3.zero + new Vector3(0, 0, -i);
                o.transform.localScale = new Vector3(1, 1, 1);
                o.GetComponent<LineRenderer>().SetColors(lineManager.SlotLine[i-1].ColourLine, lineManager.SlotLine[i-1].ColourLine);

                if(j == -1) {
                    if(i<=lineManager.SlotLine.Count*.5f) {
                        o.GetComponent<LineRenderer>().SetPosition(0, new Vector3(-SideOffSetX + xx - Size.x * .5f, lineManager.SlotLine[i-1].GameObjectNumber.transform.localPosition.y, 0f));
                    } else {
                        o.GetComponent<LineRenderer>().SetPosition(0, new Vector3(xx - Size.x * .5f, Size.y * (int.Parse(s[j + 1]) - 1), 0f));
                    }
                    o.GetComponent<LineRenderer>().SetPosition(1, new Vector3(xx + (j + 1) * Size.x, Size.y * (int.Parse(s[j + 1]) - 1), 0f));
                }
                else if(j == points - 3) {
                    o.GetComponent<LineRenderer>().SetPosition(0, new Vector3(xx + j * Size.x, Size.y * (int.Parse(s[j]) - 1), 0f));
                    // Mirrors the lead-in: only second-half lines end at their label's height,
                    // SideOffSetX beyond half a cell past the last reel.
                    if(i>lineManager.SlotLine.Count*.5f) {
                        o.GetComponent<LineRenderer>().SetPosition(1, new Vector3(SideOffSetX + xx + (j+.5f) * Size.x, lineManager.SlotLine[i-1].GameObjectNumber.transform.localPosition.y, 0f));
                    } else {
                        o.GetComponent<LineRenderer>().SetPosition(1, new Vector3(xx + (j+.5f) * Size.x, Size.y * (int.Parse(s[j]) - 1), 0f));
                    }
                }
                else {
                    o.GetComponent<LineRenderer>().SetPosition(0, new Vector3(xx + j * Size.x, Size.y * (int.Parse(s[j]) - 1), 0f));
                    o.GetComponent<LineRenderer>().SetPosition(1, new Vector3(xx + (j + 1) * Size.x, Size.y * (int.Parse(s[j+1]) - 1), 0f));
                }
            }
        }
        else { HolderLine[i - 1].SetActive(true); }
    }

    private void HideLine(int i)
    {
        // A line never shown has no holder yet (it is created on first ShowLine), so there is
        // nothing to hide.
        if (HolderLine[i - 1] != null) { HolderLine[i - 1].SetActive(false); }
    }

    private void ShowNumber(bool b, int i)
    {
        lineManager.SlotLine[i - 1].GameObjectNumber.SetActive(b);
    }

    private GameObject SpawnLineRenderer()
    {
        GameObject line = Instantiate(PayLine);
        if (Parent != null)
        {
            line.transform.SetParent(Parent.transform);
        }
        else
        {
            line.transform.SetParent(this.transform);
        }
        line.transform.localScale = new Vector3(1, 1, 1);
        // World position is zeroed here; ShowLine then reparents the renderer and sets its local
        // position.
        line.transform.position = Vector3.zero;
        line.GetComponent<LineRenderer>().SetVertexCount(2);
        return line;
    }
}
