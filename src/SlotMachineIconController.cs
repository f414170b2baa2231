/*
 * Shows one slot icon by picking a cell of a 4x4 texture atlas on its own RawImage, and loops a
 * frame animation by stepping the horizontal UV offset of MainSprite and an optional background.
 * PlayAnimation restarts the Animate coroutine by name, and StopAnimation halts it and returns the
 * icon to column zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SlotMachineIconController : MonoBehaviour {
	public int TotalIcon = 12;
	
	public RawImage BackgroundASP;
	public RawImage MainSprite;
	public float FPS;
	public int TotalFrame;
	
	private RawImage icon;
	private bool animating;
	
	private void Start()
	{
		icon = GetComponent<RawImage>();
		
		if(MainSprite == null)
		{
			print(name + " MainSprite is not assigned!");
		}
		
		if(BackgroundASP != null)
			BackgroundASP.enabled = false;
	}
	
	public void AssignImage(int i)
	{
		// Icon index maps row by row onto the 4x4 grid: i = 6 gives x 0.5 and y 0.25.
		icon.uvRect = new Rect(0.25f * (i % 4),0.25f * (i/4),0.25f,0.25f);		
	}
	
	public void PlayAnimation()
	{
		StopCoroutine("Animate");
		// Cleared so the restarted coroutine passes its guard.
		animating = false;
		
		if(BackgroundASP != null)
			BackgroundASP.enabled = true; 
		
		StartCoroutine("Animate");
	}	
	
	
	public void StopAnimation()
	{
		StopCoroutine("Animate");
		if(BackgroundASP != null)
			BackgroundASP.enabled = false;
		icon.uvRect = new Rect(0f,icon.uvRect.y,0.25f,0.25f);
	}
	
	private IEnumerator Animate()
	{
		int i = 0;
		
		if(!animating)
		{
			animating = true;
			MainSprite.uvRect = new Rect(0f,MainSprite.uvRect.y,1f/TotalFrame,1f / (TotalIcon + 1));
		
			while(animating)
			{
				if(i >= TotalFrame)
				{
					i = 0;
				}
				
				if(BackgroundASP != null)
				{	
					BackgroundASP.uvRect = new Rect( (float)i / TotalFrame , BackgroundASP.uvRect.y , BackgroundASP.uvRect.width, BackgroundASP.uvRect.height);
				}
				
				// Frame i sets x to i / TotalFrame: with TotalFrame 8, frame 3 gives 0.375. It
				// then waits 1 / FPS seconds before the next frame.
				MainSprite.uvRect = new Rect((float)i / TotalFrame,MainSprite.uvRect.y,MainSprite.uvRect.width,MainSprite.uvRect.height);
						
				yield return new WaitForSeconds ( 1f / FPS );
				
				i++;
			}
		}
	}
}
