using TMPro;
using UnityEngine;

/// <summary>
/// Sits on the player-name panel and hands out the name typed into its input field.
/// </summary>
public class EditPlayerName : MonoBehaviour
{
    public static EditPlayerName Instance { get; private set; }

    public TMP_InputField inputPlayerName;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    public string GetPlayerName()
    {
        return inputPlayerName.text;
    }
}
