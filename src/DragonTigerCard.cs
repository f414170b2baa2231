/*
 * A playing card that slides in and out and flips face up to a given suit and rank. Start gives
 * both faces unlit transparent materials, scales the front texture to one cell of a 13 by 4 sheet,
 * and parks the card 10 units to the side given by Direction. Reveal stores the suit and rank and
 * turns the card edge-on. NumberShift runs when that turn ends: it moves the texture offset to the
 * right cell and then completes the turn.
 */
using UnityEngine;

public class DragonTigerCard : MonoBehaviour {
	private const int SPADE = 3;
	private const int HEART = 2;
	private const int DIAMOND = 0;
	private const int CLUB = 1;
	
	public AudioClip CardFlip;
	public int Direction;
	public Shader UnlitTransparent;
	public Texture DeckCover;
	public Texture SuittTexture;
	private int[] Number = new int[2];

	public Vector3 position = new Vector3(4,2.6f,0f);
	// Use this for initialization
	void Start () {
		transform.FindChild("Back").GetComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
		transform.FindChild("Back").GetComponent<MeshRenderer>().material.mainTexture = DeckCover;
		
		transform.FindChild("Front").GetComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
		transform.FindChild("Front").GetComponent<MeshRenderer>().material.mainTexture = SuittTexture;
		transform.FindChild("Front").GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1.0f/ 13, 1.0f / 4);
		
		// With position x 4, Direction -1 starts the card at x -6 and Direction 1 at x 14;
		// CardMoveIn tweens x back to 4.
		transform.position = this.position + new Vector3(10*Direction,0,0);
	}

	public void Reset(){
		transform.rotation = Quaternion.Euler(Vector3.zero);
		transform.position = this.position + new Vector3(10*Direction,0,0);
	}

	public void CardMoveIn(){
		iTween.MoveTo(gameObject, iTween.Hash("x", position.x,
		                                      "time",0.4f,
		                                      "easetype","linear"));
	}

	public void CardMoveOut(){
	
		iTween.MoveTo(gameObject, iTween.Hash("y", 9,
		                                      "time",0.4f,
		                                      "easetype","linear"));
	}
	
	
	public void Reveal(int type, int number){
		Number[0] = type;
		Number[1] = number;
		iTween.RotateTo(gameObject, iTween.Hash("y", -90,
		                                        "time", 0.1f,
		                                        "easetype", "linear",
		                                        "oncomplete", "NumberShift"));
		GetComponent<AudioSource>().PlayOneShot(CardFlip);

	}
	void NumberShift(){
		
		float v = 0;
		switch(Number[0]){
		case SPADE:
			v = DragonTigerMain.SuitHeight * 3;
            	break;
		case HEART:
			    v = DragonTigerMain.SuitHeight * 2;
                break;
		case DIAMOND:
			    v = DragonTigerMain.SuitHeight * 0; 
                break;
		case CLUB:
			v = DragonTigerMain.SuitHeight * 1;
				break;
		}
		// Rank 1 maps to offset 0, and each higher rank adds one SuitWidth; the suit constant
		// picks the row.
		float u = DragonTigerMain.SuitWidth * ((Number[1]) - 1);
		transform.FindChild("Front").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(u, v));
		// Jumps from -90 to the mirrored edge-on angle 90, so the next tween carries on to 180
		// instead of turning back.
		transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
		
		iTween.RotateTo(gameObject,iTween.Hash("y", 180,
		                                       "time",0.1f,
		                                       "easetype", "linear"));
		
	}
}
