using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The Monkey race's history drawer: one row per past result, newest first, and a slide in and
/// out between its hidden and shown positions.
/// </summary>
public class MonkeyHistoryPanelController : MonoBehaviour {

	public GameObject RowPrefab;
	public Transform Holder;
	public int MaxHistory;
	public float HiddenPosY;
	public float ShownPosY;
	public float SlideTime = 0.25f;

	private List<MonkeyHistoryPanel> rows;
	private bool open;

	void Start() {
		open = false;
		MovingPanel(HiddenPosY);
	}

	/// <summary>
	/// history is the server's history: results "first_second_free" separated by commas, newest first,
	/// e.g. "3_5_0,2_6_4". An empty history leaves the rows as they are. At most MaxHistory rows
	/// are shown; rows left over from a longer history are hidden.
	/// </summary>
	public void UpdateHistory(string history) {
		if (rows == null) {
			rows = new List<MonkeyHistoryPanel>();
		}
		if (string.IsNullOrEmpty(history)) {
			return;
		}

		List<string> entries = new List<string>();
		foreach (string e in history.Split(',')) {
			if (e.Trim() != string.Empty) {
				entries.Add(e.Trim());
			}
		}

		int count = entries.Count < MaxHistory ? entries.Count : MaxHistory;
		for (int i = 0; i < count; i++) {
			if (i == rows.Count) {
				AddRow();
			}
			rows[i].gameObject.SetActive(true);
			rows[i].Assign(entries[i]);
		}
		for (int i = count; i < rows.Count; i++) {
			rows[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The history button: slides the drawer in when hidden, out when shown.
	/// </summary>
	public void ShowHistory() {
		float fromY = open ? ShownPosY : HiddenPosY;
		float toY = open ? HiddenPosY : ShownPosY;
		open = !open;
		iTween.ValueTo(gameObject, iTween.Hash("from", fromY,
		                                       "to", toY,
		                                       "time", SlideTime,
		                                       "easetype", "linear",
		                                       "onupdate", "MovingPanel"));
	}

	void MovingPanel(float v) {
		RectTransform rt = GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, v);
	}

	void AddRow() {
		GameObject row = Instantiate(RowPrefab);
		row.transform.SetParent(Holder);
		row.transform.localScale = new Vector3(1, 1, 1);
		row.name = "History " + rows.Count;
		rows.Add(row.GetComponent<MonkeyHistoryPanel>());
	}
}
