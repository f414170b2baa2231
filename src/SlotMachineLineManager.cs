/*
 * Holds the list of slot lines. Each line has a colour and a comma-separated row index for each
 * column, which GuidePayLineController reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlotMachineLineManager : MonoBehaviour
{
    [System.Serializable]
    public class SlotMachineLine
    {
        public GameObject GameObjectNumber;
        public Color ColourLine;
        public string PositionLine;
    }

	public bool Show;
	public bool ShowRoundedSquare;
	public float RoundSquareWidth;

	public List<SlotMachineLine> SlotLine = new List<SlotMachineLine> (0);

	void AddNew()
	{
		SlotLine.Add(new SlotMachineLine());
	}

	void Remove(int index)
	{
		SlotLine.RemoveAt(index);
	}
}
