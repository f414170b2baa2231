/*
 * Collects three die faces from AssignNumber calls, then hides Dice and sends the faces to
 * SicboController.DemoResult. OpenTest closes betting and shows Dice first.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiceTest : MonoBehaviour {

    public GameObject Dice;

    public List<int> DNumber = new List<int>();

    public void AssignNumber(int face)
    {
        // A fourth call starts a new set, so the list passed to DemoResult is emptied by the next
        // call.
        if (DNumber.Count == 3)
            DNumber.Clear();

        print(face);
        DNumber.Add(face);

        if(DNumber.Count == 3)
        {
            Dice.SetActive(false);
            SicboController.Instance.DemoResult(DNumber);
        }
    }

    public void OpenTest()
    {
        SicboController.Instance.Board.NoMoreBet();
        Dice.SetActive(true);
    }
}
