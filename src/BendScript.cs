/*
 * Runs the squeeze reveal of one card: a pressed drag pulls the card mesh up from a start offset,
 * and once it passes local y 0 the card is revealed. BaccaratBendCardEvent feeds the press state
 * through SetMouseDown. Update turns pointer or touch motion into movement clamped between the
 * active Max value and 0. RevealCard tweens the card home and calls BendDone, which shows the
 * NumberRef objects; Reset and HideBendGroup then run on timers. HideBendGroup needs a
 * BaccaratMain on the same GameObject.
 */
using UnityEngine;

public class BendScript : MonoBehaviour {
    public GameObject Card;
    public GameObject BendWarp;
    public float BendWarpVertical;
    public float BendWarpHorizontal;
    public float MaxVertical;
    public float MaxHorizontal;
    public GameObject NumberHolder;
    public Texture2D DeckBackground;
    public Texture2D HiddenSuit;
    public Material FrontMat;
    public Material BackMat;
    public GameObject[] NumberRef;
    private bool isHorizontal;
    /// <summary>
    /// -99999 marks that the desktop path has no pointer sample yet.
    /// </summary>
    private float previousPos = -99999;
    private bool mouseDown = false;
    /// <summary>
    /// Set once the card is revealed; Update ignores input until Reset clears it.
    /// </summary>
    private bool end;
    Material[] thisMaterial;
    string[] shaders;
    void Start () 
    {
        Reset();
        print(Card.GetComponent<MeshRenderer>().materials[0].shader);

        //reset the cards' renderer shader
        thisMaterial = Card.GetComponent<MeshRenderer>().sharedMaterials; //just for convenience in the next few lines
        shaders = new string[thisMaterial.Length];
        for (int i = 0; i < thisMaterial.Length; i++) //loops through the shared materials
        {
            shaders[i] = thisMaterial[i].shader.name; //records the shader to use it in the next lines
        }
        for (int i = 0; i < thisMaterial.Length; i++) //again loops through the shared materials
        {
            // sharedMaterials returns a new array, but its elements are the shared Material
            // objects. Assigning a shader here therefore changes that material for every renderer
            // using it.
            Card.GetComponent<MeshRenderer>().sharedMaterials[i].shader = Shader.Find(shaders[i]); //reloads it back to the correct shader
        }

        //repeat for numberRef cards
        foreach (GameObject card in NumberRef)
        {
            thisMaterial = card.GetComponent<MeshRenderer>().sharedMaterials;
            shaders = new string[thisMaterial.Length];
            for (int i = 0; i < thisMaterial.Length; i++)
            {
                shaders[i] = thisMaterial[i].shader.name;
            }
            for (int i = 0; i < thisMaterial.Length; i++)
            {
                card.GetComponent<MeshRenderer>().sharedMaterials[i].shader = Shader.Find(shaders[i]);
            }
        }
    }
	void Update () 
    {
        if (end)
        {
            return;
        }

        // Only desktop players and editors, and below them Android and iOS, are handled; on any
        // other platform Update moves nothing.
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.OSXEditor
            || Application.platform == RuntimePlatform.OSXPlayer
            || Application.platform == RuntimePlatform.LinuxEditor
            || Application.platform == RuntimePlatform.LinuxPlayer)
        {

            if (mouseDown)
            {
                if (previousPos == -99999)
                {
                    // The first pressed frame only records a sample, so the card does not jump by
                    // the distance the pointer moved since the last press.
                    previousPos = Input.mousePosition.y;
                }
                else
                {
                    // Moving the mouse up moves the card up. 50 pixels up gives offsetY 0.5, so a
                    // card at -2 goes to -1.5; from -0.3 the same move passes 0 and reveals the
                    // card.
                    float offsetY = -(previousPos - Input.mousePosition.y) * 0.01f;
                    if (Card.transform.localPosition.y + offsetY > 0)
                    {
                        Card.transform.localPosition = Vector3.zero;
                        RevealCard();
                    }
                    else
                    {
                        // Moving down past the active limit pins the card at MaxHorizontal or
                        // MaxVertical.
                        if (Card.transform.localPosition.y + offsetY < (isHorizontal ? MaxHorizontal : MaxVertical))
                        {
                            Card.transform.localPosition = new Vector3(0, isHorizontal ? MaxHorizontal: MaxVertical, 0);
                        }
                        else
                        {
                            Card.transform.localPosition = Card.transform.localPosition + new Vector3(0, offsetY, 0);
                        }
                    }
                    previousPos = Input.mousePosition.y;
                }
            }
        }
        else if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (mouseDown)
            {
                if (Input.touchCount > 0) // any touch on mobile
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        // Touch uses the first touch's frame delta instead of previousPos, scaled
                        // by 0.05, so 10 pixels up moves the card 0.5.
                        float offsetY = Input.GetTouch(0).deltaPosition.y * 0.05f;
                        if (Card.transform.localPosition.y + offsetY > 0)
                        {
                            Card.transform.localPosition = Vector3.zero;
                            RevealCard();
                        }
                        else
                        {
                            if (Card.transform.localPosition.y + offsetY < (isHorizontal ? MaxHorizontal : MaxVertical))
                            {
                                Card.transform.localPosition = new Vector3(0, isHorizontal ? MaxHorizontal : MaxVertical, 0);
                            }
                            else
                            {
                                Card.transform.localPosition = Card.transform.localPosition + new Vector3(0, offsetY, 0);
                            }
                        }
                    }
                }
            }
        }
    }

    public void RevealCard()
    {
        end = true;
        mouseDown = false;
        // y 0 is the fully revealed spot, and BendDone runs on this object when the tween
        // completes.
        iTween.MoveTo(Card, iTween.Hash("y", 0, "islocal", true, "speed", 10, "easetype", "linear", "oncomplete", "BendDone", "oncompletetarget", gameObject));
    }

    public void BendDone()
    {
        foreach (GameObject item in NumberRef)
        {
            item.SetActive(true);
        }
        // Reset at 1.8 s hides the NumberRef objects again before the group itself is hidden at
        // 2.0 s.
        Invoke("Reset", 1.8f);
        Invoke("HideBendGroup", 2.0f);
    }

    public void HideBendGroup()
    {
        GetComponent<BaccaratMain>().Halt = false;
        GetComponent<BaccaratMain>().BendCardGroup.SetActive(false);
    }

    public void GenerateCard()
    {
        Card.transform.localPosition = Vector3.zero;
        int suit = Random.Range(0, 4);
        int cardNumber = Random.Range(0, 13);
        // FrontMat is a shared material, so this random cell shows on every renderer that uses it.
        // number runs from 0 to 12 and suit from 0 to 3.
        FrontMat.mainTextureOffset = new Vector2(0.07692308f * cardNumber, 0.25f * suit);

    }

    public void SetCard(int num, int suit)
    {
        // num is 0-based here. Reading materials gives this renderer its own material copies, so
        // the change stays on this object. The rows differ between the card and NumberRef: suit 1
        // gives y -0.5 on the card and 0.25 on NumberRef.
        Card.GetComponent<MeshRenderer>().materials[0].mainTextureOffset = new Vector2(0.07692308f * num, -0.25f * (3 - suit));
        
        foreach (var item in NumberRef)
        {
            item.GetComponent<MeshRenderer>().materials[0].mainTextureOffset = new Vector2(0.07692308f * num, 0.25f * suit);
        }
    }

    public void Reset()
    {
        // isHorizontal is cleared first, so the lines below always use the vertical values.
        isHorizontal = false;
        end = false;
        Card.GetComponent<MeshRenderer>().materials[0].mainTexture = HiddenSuit;
        Card.transform.localPosition = new Vector3(0, isHorizontal? MaxHorizontal : MaxVertical, 0);
        BendWarp.transform.localPosition = new Vector3(BendWarp.transform.localPosition.x, BendWarpVertical, BendWarp.transform.localPosition.z);
        NumberHolder.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        Card.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        foreach (GameObject item in NumberRef)
        {
            item.SetActive(false);
        }
    }

    public void Rotate()
    {
        isHorizontal = !isHorizontal;
        // Each switch puts the card back at the new start offset, so a partly pulled card starts
        // over.
        Card.transform.localPosition = new Vector3(0, isHorizontal ? MaxHorizontal : MaxVertical, 0);
        BendWarp.transform.localPosition = new Vector3(BendWarp.transform.localPosition.x, isHorizontal ? BendWarpHorizontal : BendWarpVertical, BendWarp.transform.localPosition.z);
        NumberHolder.transform.rotation = isHorizontal ? Quaternion.Euler(new Vector3(0, 0, 90)) : Quaternion.Euler(new Vector3(0, 0, 0));
        Card.transform.rotation = isHorizontal ? Quaternion.Euler(new Vector3(0, 180, 90)) : Quaternion.Euler(new Vector3(0, 180, 0));
    }

    public void SetMouseDown(bool b)
    {
        mouseDown = b;
        if (!b)
        {
            // Release clears the sample so the next press starts measuring afresh.
            previousPos = -99999;
        }
    }
}
