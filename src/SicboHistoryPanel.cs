using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SicboHistoryPanel : MonoBehaviour {
	public Image[] Dice;
	public TextMeshProUGUI TextTotal;

	public void Assign(int[] r)
	{
		int total = 0;
		// The value count must match the number of die images; otherwise the panel is left
		// unchanged.
		if(r.Length != Dice.Length)
		{
			print("History panel assign error!");
			return;
		}

		for(int i = 0; i < r.Length; i++)
		{
			// Die values are 1-based, so 1 maps to sprite 0.
			Dice[i].sprite = SicboAssetManager.Instance.NormalDie[r[i] - 1];
			total += r[i];
		}

		TextTotal.text = total.ToString();
	}
}
