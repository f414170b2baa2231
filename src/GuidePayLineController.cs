/*
 * Builds one legend entry for each line in the line manager, labels it "LINE n" and colours the
 * grid cells that line passes through. Each entry is then parented under this object at unit
 * scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuidePayLineController : MonoBehaviour {
	public GameObject PayLinePrefab;
	public SlotMachineLineManager LineManager;
	private List<GameObject> paylines;

	// Use this for initialization
	void Start () {
	
		if(paylines == null)
			paylines = new List<GameObject>();
		if(paylines.Count == 0)
		{
			Init();
		}
	}

	private void Init()
	{
		int lines = LineManager.SlotLine.Count;
		print(lines);
		for(int i = 0; i < lines; i++)
		{
			GameObject payline = Instantiate(PayLinePrefab);
			payline.GetComponent<GuidePayLineDisplay>().TextLine.text = "LINE " + (i + 1);
			
			string[] line = LineManager.SlotLine[i].PositionLine.Split(',');
			payline.SetActive(true);
			for(int j = 0; j < line.Length; j++)
			{
				// Grid children are named with 1-based numbers, three per column, so column j with
				// row value r maps to child j*3+r+1. For example, column 1 with value 2 finds
				// child "6".
				payline.GetComponent<GuidePayLineDisplay>().Grid.transform.FindChild((j * 3) + int.Parse(line[j]) + 1 + "").GetComponent<UnityEngine.UI.Image>().color = LineManager.SlotLine[i].ColourLine;
			}
			
			payline.transform.SetParent(transform);
			payline.transform.localScale = new Vector3(1f, 1f, 1f);
		}

	}
}
