/*
 * Shows face Value at start: the normal die sprite when Type is 0, otherwise red; Value counts
 * from 1.
 */
using UnityEngine;

public class BoardDieController : MonoBehaviour {

    public int Value = 0;
    public int Type = 0;

    void Start()
    {
        GetComponent<UnityEngine.UI.Image>().sprite = Type == 0? SicboAssetManager.Instance.NormalDie[Value-1] : SicboAssetManager.Instance.RedDie[Value - 1];
    }
}
