/*
 * Represents one bet spot. It keeps the amount staked, shows that stake as chip images under its
 * child Holder, and plays a Win animation when paid. AddBet adds to the stake and rebuilds the
 * chips from scratch; ClearBet zeroes the stake and removes the chips.
 */
using UnityEngine;

public class SicboBetButton : MonoBehaviour {

    public enum BetType
    {
        Small, Big, Double, Triple, AnyTriple, Total, AnyTwo, AnyOne
    }
    public int PayRate;
    public BetType CurrentBetType;

    public int [] Value;

    int currentBet = 0;

    GameObject chipHolder;
    public int GetPayout()
    {
        GetComponent<Animator>().Play("Win");
        // The stake comes back with the winnings: a stake of 10 at PayRate 5 returns 60. TwoToOne
        // and ThreeToOne do the same with fixed rates of 2 and 3.
        return (currentBet * (PayRate+1));
    }

    public int TwoToOne()
    {
        GetComponent<Animator>().Play("Win");
        return (currentBet * ((2) + 1));
    } 

    public int ThreeToOne()
    {
        GetComponent<Animator>().Play("Win");
        return (currentBet * ((3) + 1));
    }

    public int GetCurrentBet()
    {
        return currentBet;
    }

    public void AddBet(int v)
    {
        currentBet += v;

        ClearChip();
        ManageChip();
    }

	public void ClearBet()
    {
        currentBet = 0;
        ClearChip();
    }

	public void AddChipBoard(int i)
	{
        if(chipHolder == null)
        {
            // Holder is looked up once, on the first chip, and cached for later calls.
            chipHolder = transform.FindChild("Holder").gameObject;
        }

		GameObject chip = Instantiate (SicboAssetManager.Instance.ChipBoardPrefab);

		chip.transform.SetParent (chipHolder.transform);
        chip.transform.localPosition = Vector3.zero;
        chip.transform.localScale = new Vector3(1, 1, 1);
		chip.GetComponent<UnityEngine.UI.Image> ().sprite = SicboAssetManager.Instance.Chips [i];

	}

	/// <summary>
	/// Works from the highest ValueInterval index down, adding as many chips of each level as fit
	/// into what remains. Index 0 gets one chip per remaining unit. For example, with ValueInterval
	/// {1, 5, 10} and matching BetValue entries, a stake of 27 gives two chips of index 2, one of
	/// index 1 and two of index 0.
	/// </summary>
	void ManageChip()
	{
		int l = SicboAssetManager.Instance.ValueInterval.Length - 1;

		int remaining = currentBet;
		for (; l >= 0; l--)
        {
			if (l == 0)
            {
				for (; remaining > 0; remaining--)
					AddChipBoard (l);
			}
			else
            {
				int count = remaining / SicboAssetManager.Instance.ValueInterval [l];

				remaining -= count * SicboController.Instance.BetValue[l];

				for (; count > 0; count--)
					AddChipBoard (l);
            }
        }
    }

    void ClearChip()
    {       
        // Until a first chip has been added, Holder is not yet cached, so this removes nothing.
        if (chipHolder != null)
            foreach (Transform ts in chipHolder.transform)
            {           
                Destroy(ts.gameObject);
            }
     }
}
