/*
 * Groups the Sicbo bet buttons by kind and maps between buttons and short bet codes. GetBetsData
 * walks every object tagged BetButton and builds codes and amounts for the buttons holding a bet.
 * DisplayWin parses a comma-separated list of winning codes, finds each button through the Get
 * methods and plays its win animation. StartBetting and NoMoreBet switch every tagged button's
 * Button component on or off, and ClearBet empties them all.
 */
using UnityEngine;
using System.Linq;

public class SicboBetBoard : MonoBehaviour
{
    public SicboBetButton[] SmallBig;
    public SicboBetButton[] Double;
    public SicboBetButton[] Triple;
    public SicboBetButton[] AnyTriple;


    public SicboBetButton[] Total;
    public SicboBetButton[] AnyTwo;
    public SicboBetButton[] AnyOne;

    /// <summary>
    /// Returns two parallel strings: index 0 holds the codes and index 1 the amounts, in the order
    /// the tag search returns the buttons. For example, 10 on double 3 and 5 on total 10 give
    /// "d3_tt10" and "10_5". With no bets, both strings stay empty.
    /// </summary>
    public string[] GetBetsData()
    {
        string[] betdata = new string[2];
        betdata[0] = betdata[1] = string.Empty;

        GameObject[] buttons = GameObject.FindGameObjectsWithTag("BetButton");

        for (int i = 0; i < buttons.Length; i++ )
        {
            int bet = buttons[i].GetComponent<SicboBetButton>().GetCurrentBet();
            if (bet > 0)
            {
                // A separator is added only when the string already has an entry, so the first
                // entry has no leading underscore.
                betdata[0] += (betdata[0] == string.Empty ? string.Empty : "_") + BetTypeToString(buttons[i].GetComponent<SicboBetButton>());
                betdata[1] += (betdata[1] == string.Empty ? string.Empty : "_") + bet;
            }
        }

        return betdata;
    }

    /// <summary>
    /// Index 0 is small and index 1 is big, which is how DisplayWin calls it. Like the other
    /// getters, it logs and returns null when the array does not have the expected length.
    /// </summary>
    public SicboBetButton GetBigSmall(int i)
    {
        if(SmallBig.Length == 2)
        {
            return SmallBig[i];
        }
        else
        {
            print("error big small");
        }
        return null;
    }

    public SicboBetButton GetDouble(int i)
    {
        if (Double.Length == 6)
        {
            // The face runs from 1 to 6 and maps to index face - 1, so the array must be in face
            // order. GetTriple and GetAnyOne work the same way.
            return Double[i-1];
        }
        else
        {
            print("error double");
        }
        return null;
    }

    public SicboBetButton GetTriple(int i)
    {
        if (Triple.Length == 6)
        {
            return Triple[i-1];
        }
        else
        {
            print("error triple");
        }
        return null;
    }

    public SicboBetButton GetAnyTriple()
    {
        if (AnyTriple.Length == 1)
        {
            return AnyTriple[0];
        }
        else
        {
            print("error any triple");
        }
        return null;
    }

    public SicboBetButton GetTotal(int i)
    {
        if (Total.Length == 14)
        {
            for (int j = 0; j < Total.Length; j++ )
            {
                // Matches by the first entry of each button's Value rather than by position. A
                // total with no matching button returns null.
                if (Total[j].Value[0] == i)
                {
                    return Total[j];
                }
            }
        }
        else
        {
            print("error total");
        }
        return null;
    }

    /// <summary>
    /// digits is a two-digit string whose digits must match the button's Value in order, so "12" and
    /// "21" differ.
    /// </summary>
    public SicboBetButton GetAnyTwo(string digits)
    {
        if (AnyTwo.Length == 15)
        {

            for (int j = 0; j < AnyTwo.Length; j++)
            {
                if (
                    AnyTwo[j].Value.SequenceEqual(new int[] { int.Parse(digits[0].ToString()), int.Parse(digits[1].ToString()) })
                    )
                {
                    return AnyTwo[j];
                }
            }
        }
        else
        {
            print("error any two");
        }
        return null;
    }

    public SicboBetButton GetAnyOne(int i)
    {
        if (AnyOne.Length == 6)
        {
            return AnyOne[i - 1];
        }
        else
        {
            print("error any one");
        }
        return null;
    }

    public void ClearBet()
    {
        GameObject [] buttons = GameObject.FindGameObjectsWithTag("BetButton");

        // Resets every tagged button's stake to zero and removes its chips.
        foreach (GameObject b in buttons)
        {
            b.GetComponent<SicboBetButton>().ClearBet();
        }
    }

    public void Rebet()
    {

    }

    public void StartBetting(bool b)
    {
        if(b)
        {
            
        }

        EnableBetButton(true);
    }

    public void NoMoreBet()
    {
        EnableBetButton(false);
    }

    /// <summary>
    /// Codes are read with Contains, so the order of the checks matters. "atd" and "aod" must come
    /// before "at", "tt" and "d", because "atd12" also contains "at" and "d". "at" and "tt" must
    /// come before "t". For example, "atd12" strips to "12" for GetAnyTwo, and "tt10" becomes
    /// GetTotal(10).
    /// </summary>
    public void DisplayWin(string wintype)
    {
        string[] winarray = wintype.Split(',');

        for (int i = 0; i < winarray.Length; i++ )
        {
            if (winarray[i].Contains("atd"))
            {
                GetAnyTwo(winarray[i].Replace("atd", string.Empty)).GetPayout();
            }
            else if (winarray[i].Contains("aod"))
            {
                GetAnyOne(int.Parse(winarray[i].Replace("aod", string.Empty))).GetPayout();
            }
            else if (winarray[i].Contains("at"))
            {
                GetAnyTriple().GetPayout();
            }
            else if (winarray[i].Contains("tt"))
            {
                GetTotal(int.Parse(winarray[i].Replace("tt", string.Empty))).GetPayout();
            }
            else if (winarray[i].Contains("d"))
            {
                GetDouble(int.Parse(winarray[i].Replace("d", string.Empty))).GetPayout();
            }
            else if (winarray[i].Contains("t"))
            {
                GetTriple(int.Parse(winarray[i].Replace("t", string.Empty))).GetPayout();
            }
            else if (winarray[i].Contains("s"))
            {
                GetBigSmall(0).GetPayout();
            }
            else if (winarray[i].Contains("b"))
            {
                GetBigSmall(1).GetPayout();
            }
        }
    }

    void EnableBetButton(bool bet)
    {
        // Each button's Animator is also set back to its Normal state, so a Win animation from the
        // last round stops when betting opens or closes.
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("BetButton");

        foreach (GameObject b in buttons)
        {
            b.GetComponent<UnityEngine.UI.Button>().enabled = bet;
            b.GetComponent<Animator>().Play("Normal");
        }
    }

	/// <summary>
	/// Builds a code from the bet type's prefix plus each Value entry as digits. AnyTwo {1, 2}
	/// gives "atd12" and Total {10} gives "tt10"; DisplayWin parses these same prefixes.
	/// </summary>
	string BetTypeToString(SicboBetButton b)
    {
        string s = string.Empty;

        switch(b.CurrentBetType)
        {
            case SicboBetButton.BetType.Big:
                s = "b";
                break;
            case SicboBetButton.BetType.Small:
                s = "s";
                break;
            case SicboBetButton.BetType.Double:
                s = "d";
                break;
            case SicboBetButton.BetType.Triple:
                s = "t";
                break;
            case SicboBetButton.BetType.AnyTriple:
                s = "at";
                break;
            case SicboBetButton.BetType.AnyTwo:
                s = "atd";
                break;
            case SicboBetButton.BetType.Total:
                s = "tt";
                break;
            case SicboBetButton.BetType.AnyOne:
                s = "aod";
                break;
        }

        for (int i = 0; i < b.Value.Length; i++ )
        {
            s += (string.Empty) + b.Value[i];
        }

        return s;
    }
}
