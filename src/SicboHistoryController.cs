/*
 * Keeps a capped list of past dice results as panels under this object and slides that list in and
 * out of view. AddHistory trims the oldest entries and recomputes the offset height. ShowHistory
 * toggles between that height and y = 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class SicboHistoryController : MonoBehaviour {
	public GameObject PrefabHistory;
	public float PrefabHeight;	
	public int MaxHistory;
	public int TweenSpeed;
	public GameObject Mask;

	private List<GameObject> historyList;
	private float height;
	private bool show = false;

	void Start()
	{
		historyList = new List<GameObject>();
	}

	public void ShowHistory()
	{
		// With no entries the call does nothing, and the show flag stays unchanged.
		if(historyList.Count == 0)
			return;
		
		if(!show)
		{
			GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, height);
			iTween.MoveTo(gameObject, iTween.Hash("y", 0, "islocal", true, "speed", TweenSpeed, "easetype", iTween.EaseType.easeOutQuad));
		}
		else
			iTween.MoveTo(gameObject, iTween.Hash("y", height, "islocal", true, "speed", TweenSpeed * 1.5f, "easetype", iTween.EaseType.linear));

		show = !show;
	}

	public void CloseHistory()
	{
		if(show)
			ShowHistory();
	}

	/// <summary>
	/// Expects comma-separated rounds with dice joined by underscores, such as "1_2_3,4_4_6". The
	/// rounds are added from the end, so the first round is added last and becomes the last
	/// sibling.
	/// </summary>
	public void PreviosHistory(string s)
	{
		string[] dices = s.Split(',');
		
		for(int i = dices.Length - 1; i >= 0; i--)
		{
			string[] dice = dices[i].Split('_');
			AddHistory(StringToInt(dice));
		}
	}

	public void AddHistory(int[] dice)
	{
		GameObject history = Instantiate(PrefabHistory);
		historyList.Add(history);
		history.transform.SetParent(transform);
		history.transform.localScale = new Vector3(1f, 1f, 1f);
		history.transform.SetAsLastSibling();
		history.GetComponent<SicboHistoryPanel>().Assign(dice);

		// Removes the oldest entries from the front until the count fits; a MaxHistory of 0
		// empties the list.
		while(historyList.Count > MaxHistory)
		{
			Destroy(historyList[0]);
			historyList.RemoveAt(0);
		}
		// For example, 10 panels at a PrefabHeight of 40 give 400. The list jumps to that height
		// whatever the show flag is.
		height =  historyList.Count * PrefabHeight;
		transform.localPosition = new Vector3(transform.localPosition.x, height, transform.localPosition.z);
	}

	private int[] StringToInt(string[] s)
	{
		int [] values = new int[s.Length];
		for(int j = 0; j < s.Length; j++)
			values[j] = int.Parse(s[j]);

		return values;
	}
}
