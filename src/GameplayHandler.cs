using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This machine's turn flags, the four player slots' colours and start spots, and the slices this
/// player holds.
/// </summary>
public class GameplayHandler : MonoBehaviour
{
    public static GameplayHandler Instance { get; private set; }

    [Header("Turn")]
    public bool canRoll;
    public bool canPlayerMove;
    public bool canShowQuestion;
    public bool isBlackNode;

    [Header("Player Slots")]
    public Material P1_Color;
    public Material P2_Color;
    public Material P3_Color;
    public Material P4_Color;
    public Transform P1_Position;
    public Transform P2_Position;
    public Transform P3_Position;
    public Transform P4_Position;

    [Header("Slices")]
    public bool hasCyprus;
    public bool hasGermany;
    public bool hasGreece;
    public bool hasHungary;
    public bool hasLithuania;
    public bool hasRomania;
    public bool hasSpain;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        NetworkManager.Singleton.OnClientStarted += StartMatch;
    }

    /// <summary>
    /// Once this machine's client has started, as host or client, the menu gives way to the
    /// gameplay panel and the start-country popup opens.
    /// </summary>
    void StartMatch()
    {
        UIHandler.Instance.pnlMainMenu.SetActive(false);
        UIHandler.Instance.pnlGameplay.SetActive(true);
        StartCountrySelector.Instance.ShowCountrySelectPopup();
    }

    /// <summary>
    /// Called on a right answer: wins the slice of the selected country. Holding all seven opens
    /// the game-over popup naming this player.
    /// </summary>
    public void CheckWin()
    {
        switch (QuestionsManager.Instance.selectedCountry)
        {
            case "Cyprus": hasCyprus = true; break;
            case "Germany": hasGermany = true; break;
            case "Greece": hasGreece = true; break;
            case "Hungary": hasHungary = true; break;
            case "Lithuania": hasLithuania = true; break;
            case "Romania": hasRomania = true; break;
            case "Spain": hasSpain = true; break;
        }
        UIHandler.Instance.UpdateSlices();

        if (hasCyprus && hasGermany && hasGreece && hasHungary && hasLithuania && hasRomania && hasSpain)
        {
            UIHandler.Instance.pnlGameOver.SetActive(true);
            UIHandler.Instance.txtGameOver.text = EditPlayerName.Instance.GetPlayerName() + " Wins!";
        }
    }

    /// <summary>
    /// Ends the network session and loads scene 0 again, which brings back a fresh main menu.
    /// </summary>
    public void LeaveMatch()
    {
        NetworkManager.Singleton.Shutdown();
        SceneManager.LoadScene(0);
    }
}
