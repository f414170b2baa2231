using UnityEngine;
using System.Collections.Generic;

public class WukongHistoryController : MonoBehaviour {
	public GameObject HistoryMicro;
	public GameObject Holder;

	private List<GameObject> historyMicro;
	
	public void UpdateHistory (string history) {
		if (historyMicro == null) {
			historyMicro = new List<GameObject>();
		}
		// An empty string leaves the existing entries untouched.
		if (history.Length <= 0)	return;
		string[] resultArr = history.Split(',');

		// At most the first 8 comma-separated results are shown.
		int shownCount = resultArr.Length < 8 ? resultArr.Length : 8;
		int fieldCount = 0;
		for (int s=0; s<shownCount; ++s) {
			// An empty entry is skipped; its slot is still made below when a later entry needs it.
			if (resultArr[s] == string.Empty) continue;
			string[] fields = resultArr[s].Split('#');
			//split # to get type, color, pbt
			fieldCount = fields.Length;
			while (s >= historyMicro.Count) {
				AddHistoryMicro();
			}
			historyMicro[s].GetComponent<WuKongHistoryMicro>().SetProperties(fields);
		}
	}

	private void SetProperties (int i, int[] p) {

	}

	private void AddHistoryMicro () {
		GameObject micro = Instantiate(HistoryMicro);
		micro.transform.SetParent(Holder.transform);
		micro.transform.localScale = new Vector3(1, 1, 1);
		
		historyMicro.Add(micro);
	}
}
