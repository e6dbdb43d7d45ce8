/*
 * Scene UI controller that wires the menu, lobby, network and leave buttons, animates the dice and
 * runs the question popup. A roll goes from Player to ShuffleDice to DisplayResult, which asks
 * RouteHandler for reachable squares and clears canRoll. After a walk, Player calls ShowQuestion,
 * which takes the next question for QuestionsManager.selectedCountry from that country's shuffled
 * list. An answer click either calls GameplayHandler.CheckWin or asks the server to advance the
 * turn; it then resets the turn flags and hides the popup half a second later. Other scripts reach
 * this class through the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class UIHandler : MonoBehaviour
{
    public CameraTransformController cameraTransformController;

    [Header("Main Menu")]
    public GameObject pnlMainMenu;
    public Button btnPlay;
    public Button btnOptions;
    public Button btnReturn;
    public GameObject pnlInstructionBoard;

    [Header("Lobby UI")]
    public GameObject pnlLobbyList;
    public GameObject btnAuthenticate; 
    public GameObject pnlPlayerName;
    public GameObject pnlPlayerNameBG;

    [Header("Game UI")]
    public GameObject pnlGameplay;
    public TMP_Text txtPlayerTurn;
    public TMP_Text txtAllScores;
    public Button btnLeave;

    [Space]
    public Image diceRenderer;
    public Sprite[] diceSides;
    public float shuffleSpeed = 0.1f;

    [Space]
    public GameObject sliceCyprus;
    public GameObject sliceGermany;
    public GameObject sliceGreece;
    public GameObject sliceRomania;
    public GameObject sliceHungary;
    public GameObject sliceLithuania;
    public GameObject sliceSpain;

    [Header("Local Network Buttons")]
    public Button hostButton;
    public Button clientButton;

    [Header("Game Over Popup")]
    public GameObject pnlGameOver;
    public TMP_Text txtGameOver;
    public Button btnMainMenu;

    [Header("Question Popup")]
    public GameObject pnlQuestion;
    public TMP_Text txtquestionText;
    public Button btnOpA;
    public Button btnOpB;
    public Button btnOpC;
    public Button btnOpD;

    private Question activeQuestion;
    public static UIHandler Instance { get; private set; }

    /// <summary>
    /// A second UIHandler destroys only its own component, not its GameObject, and OnDestroy clears
    /// Instance only if it still points here.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        AssembleButtons();
    }

    void AssembleButtons()
    {
        // Host and client buttons start Netcode directly on the scene's NetworkManager.
        hostButton.onClick.AddListener(() =>
        {
            NetworkManager.Singleton.StartHost();
        });

        clientButton.onClick.AddListener(() =>
        {
            NetworkManager.Singleton.StartClient();
        });

        btnPlay.onClick.AddListener(() =>
        {
            // Play toggles the lobby list and the name panel. The sign-in button is toggled too,
            // but only while not signed in to Unity Authentication, so once signed in it keeps its
            // last state.
            pnlLobbyList.SetActive(!pnlLobbyList.activeInHierarchy);
            pnlPlayerName.SetActive(!pnlPlayerName.activeInHierarchy);
            if (!Unity.Services.Authentication.AuthenticationService.Instance.IsSignedIn)
            {
                btnAuthenticate.SetActive(!btnAuthenticate.activeInHierarchy);
            }
        });

        btnOptions.onClick.AddListener(() =>
        {
            pnlInstructionBoard.SetActive(!pnlInstructionBoard.activeInHierarchy);
        });

        // Both the game-over button and the in-game leave button go through
        // GameplayHandler.LeaveMatch.
        btnMainMenu.onClick.AddListener(() =>
        {
            GameplayHandler.Instance.LeaveMatch();
        });

        btnLeave.onClick.AddListener(() =>
        {
            GameplayHandler.Instance.LeaveMatch();
        });

        btnReturn.onClick.AddListener(() =>
        {
            Application.Quit();
        });
    }

    public void ShowQuestion()
    {

        // This blank Question is what shows when selectedCountry matches none of the seven cases,
        // which are case-sensitive, so "cyprus" would not match. Its null fields print as empty
        // text and its correctOption is '\0', so no button counts as correct.
        activeQuestion = new Question();
        switch (QuestionsManager.Instance.selectedCountry)
        {
            case "Cyprus":
                {
                    // Each country keeps its own cursor in QuestionsManager, and the modulo wraps
                    // it: with 5 questions the index runs 3, 4, 0, so questions repeat in their
                    // shuffled order. An empty or unloaded list throws at the indexing.
                    activeQuestion = QuestionsManager.Instance.cyprusQuestions[QuestionsManager.Instance.cyprusIndex];

                    QuestionsManager.Instance.cyprusIndex = (QuestionsManager.Instance.cyprusIndex + 1) % QuestionsManager.Instance.cyprusQuestions.Count;
                }
                break;

            case "Germany":
                {
                    activeQuestion = QuestionsManager.Instance.germanyQuestions[QuestionsManager.Instance.germanyIndex];

                    QuestionsManager.Instance.germanyIndex = (QuestionsManager.Instance.germanyIndex + 1) % QuestionsManager.Instance.germanyQuestions.Count;
                }
                break;

            case "Greece":
                {
                    activeQuestion = QuestionsManager.Instance.greeceQuestions[QuestionsManager.Instance.greeceIndex];

                    QuestionsManager.Instance.greeceIndex = (QuestionsManager.Instance.greeceIndex + 1) % QuestionsManager.Instance.greeceQuestions.Count;
                }
                break;

            case "Hungary":
                {
                    activeQuestion = QuestionsManager.Instance.hungaryQuestions[QuestionsManager.Instance.hungaryIndex];

                    QuestionsManager.Instance.hungaryIndex = (QuestionsManager.Instance.hungaryIndex + 1) % QuestionsManager.Instance.hungaryQuestions.Count;
                }
                break;

            case "Lithuania":
                {
                    activeQuestion = QuestionsManager.Instance.lithuaniaQuestions[QuestionsManager.Instance.lithuaniaIndex];

                    QuestionsManager.Instance.lithuaniaIndex = (QuestionsManager.Instance.lithuaniaIndex + 1) % QuestionsManager.Instance.lithuaniaQuestions.Count;
                }
                break;

            case "Romania":
                {
                    activeQuestion = QuestionsManager.Instance.romaniaQuestions[QuestionsManager.Instance.romaniaIndex];

                    QuestionsManager.Instance.romaniaIndex = (QuestionsManager.Instance.romaniaIndex + 1) % QuestionsManager.Instance.romaniaQuestions.Count;
                }
                break;

            case "Spain":
                {
                    activeQuestion = QuestionsManager.Instance.spainQuestions[QuestionsManager.Instance.spainIndex];

                    QuestionsManager.Instance.spainIndex = (QuestionsManager.Instance.spainIndex + 1) % QuestionsManager.Instance.spainQuestions.Count;
                }
                break;
        }

        txtquestionText.text = "Q. " + activeQuestion.question + "\nA) " + activeQuestion.optionA + "\nB) " + activeQuestion.optionB + "\nC) " + activeQuestion.optionC + "\nD) " + activeQuestion.optionD;
        // Re-enables all four buttons and resets them to black, undoing the disabling and the
        // green or red tint from the previous answer.
        btnOpA.enabled = btnOpB.enabled = btnOpC.enabled = btnOpD.enabled = true;
        btnOpA.image.color = btnOpB.image.color = btnOpC.image.color = btnOpD.image.color = Color.black;

        // Old listeners are removed first; otherwise each ShowQuestion would add another copy, and
        // one click would run OptionClickListener several times.
        btnOpA.onClick.RemoveAllListeners();
        btnOpB.onClick.RemoveAllListeners();
        btnOpC.onClick.RemoveAllListeners();
        btnOpD.onClick.RemoveAllListeners();

        btnOpA.onClick.AddListener(() => { OptionClickListener('A', btnOpA); });
        btnOpB.onClick.AddListener(() => { OptionClickListener('B', btnOpB); });
        btnOpC.onClick.AddListener(() => { OptionClickListener('C', btnOpC); });
        btnOpD.onClick.AddListener(() => { OptionClickListener('D', btnOpD); });

        pnlQuestion.SetActive(true);
        // Cleared so Player opens no further question; OptionClickListener sets it back.
        GameplayHandler.Instance.canShowQuestion = false;
    }

    /// <summary>
    /// The char comparison is case-sensitive, so the question data must hold 'A' to 'D' in upper
    /// case. A correct answer calls CheckWin, and a wrong one sends this client's id to
    /// PlayerTurn_ServerRpc.
    /// </summary>
    void OptionClickListener(char op, Button btn)
    {
        Debug.Log("Button Clicked!");
        if (op == activeQuestion.correctOption)
        {
            Debug.Log("Correct-Answer");
            // green bg
            btn.image.color = Color.green;
            GameplayHandler.Instance.CheckWin();
        }
        else
        {
            Debug.Log("Wrong-Answer");
            // red bg
            btn.image.color = Color.red;
            NetworkDataHandler.Instance.PlayerTurn_ServerRpc((int)NetworkManager.Singleton.LocalClientId);
        }
        // Disabled buttons block a second answer during the half second before the popup hides;
        // the flags let the next roll start.
        btnOpA.enabled = btnOpB.enabled = btnOpC.enabled = btnOpD.enabled = false;
        GameplayHandler.Instance.canPlayerMove = false;
        GameplayHandler.Instance.canRoll = true;
        GameplayHandler.Instance.canShowQuestion = true;
        // The delay keeps the green or red highlight visible briefly.
        Invoke(nameof(HideQuestion), 0.5f);
    }

    void HideQuestion()
    {
        pnlQuestion.SetActive(false);
    }

    /// <summary>
    /// Only switches slices on, one for each country flag set on GameplayHandler; nothing here
    /// hides a slice.
    /// </summary>
    public void UpdateSlices()
    {
        if (GameplayHandler.Instance.hasCyprus)
        {
            sliceCyprus.SetActive(true);
        }
        if (GameplayHandler.Instance.hasGermany)
        {
            sliceGermany.SetActive(true);
        }
        if (GameplayHandler.Instance.hasGermany)
        {
            sliceGermany.SetActive(true);
        }
        if (GameplayHandler.Instance.hasGreece)
        {
            sliceGreece.SetActive(true);
        }
        if (GameplayHandler.Instance.hasHungary)
        {
            sliceHungary.SetActive(true);
        }
        if (GameplayHandler.Instance.hasRomania)
        {
            sliceRomania.SetActive(true);
        }
        if (GameplayHandler.Instance.hasLithuania)
        {
            sliceLithuania.SetActive(true);
        }
        if (GameplayHandler.Instance.hasSpain)
        {
            sliceSpain.SetActive(true);
        }
    }

    public IEnumerator ShuffleDice(int val)
    {
        // Ten random faces at shuffleSpeed each, about one second at the default 0.1, come before
        // the real value.
        for (int i = 0; i < 10; i++)
        {
            var rand = Random.Range(1, 7); // 7 is exclusive, so it generates 1-6
            // rand is 1 to 6 and diceSides is indexed from 0, so it needs at least six sprites.
            diceRenderer.sprite = diceSides[rand - 1];
            yield return new WaitForSeconds(shuffleSpeed);
        }
        // After the shuffling is complete, display the final result
        DisplayResult(val);
    }

    void DisplayResult(int value)
    {
        // value must be 1 to 6 to index diceSides; Player passes Random.Range(1, 7).
        diceRenderer.sprite = diceSides[value - 1];
        Debug.Log("Dice rolled: " + value.ToString());
        // The route search runs only once the final face shows, so targets light up with it.
        // Clearing canRoll then blocks another roll until an answer or a black node sets it again.
        RouteHandler.Instance.FindAllPaths(value);
        GameplayHandler.Instance.canRoll = false;
    }

    bool IsRolling()
    {
        return false;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }
}
