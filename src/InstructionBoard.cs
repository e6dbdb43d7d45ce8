/*
 * Pages through a list of instruction panels with one button. Each click hides every panel,
 * advances the counter and shows the next panel. Clicking past the last panel hides the whole
 * board and resets it to the first panel with the "Next" label, ready to be reopened.
 */
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class InstructionBoard : MonoBehaviour
{
    public Button nextButton;
    public List<GameObject> instructionPanels;
    /// <summary>
    /// Index of the panel on show. Start never activates panel 0, so its first visibility comes
    /// from the scene.
    /// </summary>
    int panelsCounter = 0;
    void Start()
    {
        nextButton.onClick.AddListener(() =>
        {
            HideAll();
            panelsCounter++;
            // With 3 panels, the clicks give counter 1 (panel 1 shown), then 2 (panel 2 shown with
            // the "Close" label), then 3 (the board closes and resets).
            if (panelsCounter == instructionPanels.Count - 1)
            {
                nextButton.gameObject.transform.GetChild(0).GetComponent<TMP_Text>().text = "Close";
            }
            if (panelsCounter < instructionPanels.Count)
            {
                instructionPanels[panelsCounter].SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
                panelsCounter = 0;
                instructionPanels[panelsCounter].SetActive(true);
                nextButton.gameObject.transform.GetChild(0).GetComponent<TMP_Text>().text = "Next";
            }
        });
    }

    public void HideAll()
    {
        foreach (var item in instructionPanels)
        {
            item.SetActive(false);
        }
    }
    void Update()
    {

    }
}
