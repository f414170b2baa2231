/*
 * Finds the number and indicator objects for each line by the child names "1" to MaxLine and
 * starts them hidden. Callers then toggle them by 1-based line number.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlotMachineLineController : MonoBehaviour {
	public GameObject LineNumber;
	public GameObject LineIndicator;
	
	private List<GameObject> number = new List<GameObject> ();
	private List<GameObject> indicator = new List<GameObject>();
	private GameObject previous;
	
	private void Awake()
	{
		
		// Reads MaxLine from the main controller's instance, so that instance must already be
		// assigned when this Awake runs.
		for(int i =1; i <= SlotMachineMainController.Instance().MaxLine; i++)
		{
			GameObject numberObject = LineNumber.transform.FindChild(string.Empty + i).gameObject;
			number.Add(numberObject);
			numberObject.SetActive(false);
			
			GameObject indicatorObject = LineIndicator.transform.FindChild(string.Empty + i).gameObject;
			indicator.Add(indicatorObject);
			indicatorObject.SetActive(false);
		}
	}
	
	
	public void ShowLine(bool show, int i)
	{
		
		int index = i - 1;
		number[index].SetActive(show ); 
		indicator[index].SetActive(show);
	}
	
	public void ShowOnlyLine(bool show, int i)
	{
		int index =i - 1;
		indicator[index].SetActive(show);
	}
	
	public void ShowOnlyNumber(bool show, int i)
	{
		int index =i - 1;
		number[index].SetActive(show ); 
	}
}
