/*
 * Shows one playing card as a back mesh and a front mesh and flips it by tweening its y rotation.
 * The front shows one cell of a card sheet texture laid out as 13 columns by 4 rows.
 */
using UnityEngine;

public class BaccaratCard : MonoBehaviour
{
    public GameObject Front;
    public GameObject Back;
    public Texture DeckCover;
    public Texture SuittTexture;

    private const int SPADE = 0;
    private const int HEART = 1;
    private const int DIAMOND = 3;
    private const int CLUB = 2;
    void Start ()
    {
        //initalize both sides
        transform.Find("Back").gameObject.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
        transform.Find("Back").gameObject.GetComponent<MeshRenderer>().material.mainTexture = DeckCover;

        transform.Find("Front").gameObject.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
        transform.Find("Front").gameObject.GetComponent<MeshRenderer>().material.mainTexture = SuittTexture;
        // A scale of 1/13 by 1/4 shows exactly one cell; SetCardNumber then moves the offset to
        // pick which cell.
        transform.Find("Front").gameObject.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(0.07692308f, 0.25f);
    }

    public void Reset()
    {
        transform.rotation = Quaternion.identity;
    }

    public void RevealCard()
    {
        iTween.RotateTo(gameObject, iTween.Hash("y", 180, "time", 1));
        BaccaratMain.Instance().PlayFlipClip();
    }
    
    public void SetCardNumber(int suit, int num)
    {
        // num is 1-based. num 1 with suit 0 gives offset (0, 0), and num 13 with suit 3 gives
        // (12/13, 0.75).
        Front.GetComponent<MeshRenderer>().material.mainTextureOffset = new Vector2(0.07692308f * (num - 1), 0.25f * suit);
    }
}
