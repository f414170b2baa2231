/*
 * Fills one history row with a sprite for each die value and the sum of the values. If the value
 * count differs from the image count, the row is only logged and left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SicboHistoryPanel : MonoBehaviour {
	public Image[] Dice;
	public TextMeshProUGUI TextTotal;

	public void Assign(int[] values)
	{
		int total = 0;
		if(values.Length != Dice.Length)
		{
			print("History panel assign error!");
			return;
		}

		for(int i = 0; i < values.Length; i++)
		{
			// Values are 1-based faces, so a 6 uses sprite index 5.
			Dice[i].sprite = SicboAssetManager.Instance.NormalDie[values[i] - 1];
			total += values[i];
		}

		TextTotal.text = total.ToString();
	}
}
