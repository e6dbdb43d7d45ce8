/*
 * Lets the player pick a starting country from a popup panel of seven buttons, each tied to one
 * Node. A click stores that node as RouteHandler's start node, hides the panel, then asks
 * RouteHandler to find paths for its current dice roll. RouteHandler.Instance must exist whenever
 * a button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartCountrySelector : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach the selector without a scene reference.
    /// </summary>
    public static StartCountrySelector Instance { get; private set; }
    public Node spainNode;
    public Node cyprusNode;
    public Node germanyNode;
    public Node greeceNode;
    public Node hungaryNode;
    public Node lithuaniaNode;
    public Node romaniaNode;

    [Header("UI References")]
    public GameObject countrySelectPanel;
    public Button spainBtn;
    public Button cyprusBtn;
    public Button germanyBtn;
    public Button greeceBtn;
    public Button hungaryBtn;
    public Button lithuaniaBtn;
    public Button romaniaBtn;
    private void Awake()
    {
        // A second selector removes only its own component with Destroy(this), not its GameObject,
        // and returns so the first instance stays registered.
        if(Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        else
        {
            Instance = this;
        }
    }
    private void Start()
    {
        // Each listener assigns stNode before calling CommonClick, because path finding starts
        // from that node.
        spainBtn.onClick.AddListener(() =>
        {
            RouteHandler.Instance.stNode = spainNode;
            CommonClick();
        }
        );

        cyprusBtn.onClick.AddListener(() =>
        {
            RouteHandler.Instance.stNode = cyprusNode;
            CommonClick();
        }
        );

        germanyBtn.onClick.AddListener(() =>
        {
            RouteHandler.Instance.stNode = germanyNode;
            CommonClick();
        }
        );

        greeceBtn.onClick.AddListener(() =>
        {
            RouteHandler.Instance.stNode = greeceNode;
            CommonClick();
        }
        );

        hungaryBtn.onClick.AddListener(() =>
        {
            RouteHandler.Instance.stNode = hungaryNode;
            CommonClick();
        }
        );

        lithuaniaBtn.onClick.AddListener(() =>
        {
            RouteHandler.Instance.stNode = lithuaniaNode;
            CommonClick();
        }
        );

        romaniaBtn.onClick.AddListener(() =>
        {
            RouteHandler.Instance.stNode = romaniaNode;
            CommonClick();
        }
        );
    }

    /// <summary>
    /// Reopens the panel so the player can choose a country again.
    /// </summary>
    public void ShowCountrySelectPopup()
    {
        countrySelectPanel.SetActive(true);
    }

    private void CommonClick()
    {
        countrySelectPanel.SetActive(false);
        // Uses the dice roll RouteHandler already holds, so the roll must be set before a country
        // is chosen.
        RouteHandler.Instance.FindAllPaths(RouteHandler.Instance.diceRoll);
    }

}
