using UnityEngine;
using System.Collections.Generic;

public class WukongHistoryController : MonoBehaviour {
	public GameObject HistoryMicro;
	public GameObject Holder;

	private List<GameObject> historyMicro;
	
	public void UpdateHistory (string h) {
		if (historyMicro == null) {
			historyMicro = new List<GameObject>();
		}
		// An empty string leaves the existing entries untouched.
		if (h.Length <= 0)	return;
		string[] resultArr = h.Split(',');

		int s = 0;
		// At most the first 8 comma-separated results are shown.
		int Leng = resultArr.Length < 8 ? resultArr.Length : 8;
		int Leng2 = 0;
		for (s=0; s<Leng; ++s) {
			// An empty entry is skipped; its slot is still made below when a later entry needs it.
			if (resultArr[s] == string.Empty) continue;
			string[] resultArr2 = resultArr[s].Split('#');
			//split # to get type, color, pbt
			Leng2 = resultArr2.Length;
			while (s >= historyMicro.Count) {
				AddHistoryMicro();
			}
			historyMicro[s].GetComponent<WuKongHistoryMicro>().SetProperties(resultArr2);
		}
	}

	private void SetProperties (int i, int[] p) {

	}

	private void AddHistoryMicro () {
		GameObject g = Instantiate(HistoryMicro);
		g.transform.SetParent(Holder.transform);
		g.transform.localScale = new Vector3(1, 1, 1);
		
		historyMicro.Add(g);
	}
}
