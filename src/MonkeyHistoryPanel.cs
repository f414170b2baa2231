using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the Monkey race history: the first and second monkeys, and the free monkey when
/// there was one.
/// </summary>
public class MonkeyHistoryPanel : MonoBehaviour {

	public Text PairText;
	public Text FreeText;

	/// <summary>
	/// result is one result as the server writes it, "first_second_free", e.g. "3_5_0" (free 0 = none).
	/// </summary>
	public void Assign(string result) {
		string[] parts = result.Split('_');
		int first = int.Parse(parts[0]);
		int second = int.Parse(parts[1]);
		int free = parts.Length > 2 ? int.Parse(parts[2]) : 0;

		// Same "a - b" form as the result banner.
		PairText.text = first + " - " + second;
		FreeText.gameObject.SetActive(free > 0);
		FreeText.text = free > 0 ? free.ToString() : string.Empty;
	}
}
