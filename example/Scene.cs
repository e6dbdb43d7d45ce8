/*
 * Builds the game scene in code: the singleton managers first, then the UI panels wired into
 * UIHandler's fields, the 7 by 4 board of linked tiles, the four player slots and a dropdown
 * sample. Build is registered as scene 0 and runs again on every scene load, after the old objects
 * are destroyed. Each behaviour's Awake runs as soon as it is added to an object that is active in
 * the hierarchy, so the managers set their Instance in creation order. Fields are filled either
 * directly or by name through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds scene 0 in code, as the engine would load it from the scene file: each object is named
/// after the field that holds it, and the art is a blank placeholder. The board is 7 columns, one a
/// country, of 4 tiles; row 0 holds the start tiles, and three tiles are black.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Column c of the board belongs to Countries[c]. The same strings build tile names such as
    /// "Greece2" and the field names "sliceGreece", "greeceNode" and "greeceBtn", so each built
    /// field name must exist.
    /// </summary>
    public static readonly string[] Countries = { "Cyprus", "Germany", "Greece", "Hungary", "Lithuania", "Romania", "Spain" };

    /// <summary>The panels, popups and slices, listed on the screen while shown.</summary>
    public static readonly List<GameObject> Panels = new List<GameObject>();

    public static void Build()
    {
        // Build runs again after each scene load, by which time the old panels are destroyed;
        // clearing keeps only this build's panels in the list.
        Panels.Clear();
        Add<NetworkManager>("NetworkManager").PlayerPrefab = Pawn;
        Add<NetworkDataHandler>("NetworkDataHandler");
        Add<QuestionsManager>("QuestionsManager");
        var ui = Add<UIHandler>("UIHandler");
        var gameplay = Add<GameplayHandler>("GameplayHandler");
        var route = Add<RouteHandler>("RouteHandler");
        var selector = Add<StartCountrySelector>("StartCountrySelector");

        ui.pnlMainMenu = Panel("pnlMainMenu", null, true);
        ui.btnPlay = Btn("btnPlay", ui.pnlMainMenu);
        ui.btnOptions = Btn("btnOptions", ui.pnlMainMenu);
        ui.btnReturn = Btn("btnReturn", ui.pnlMainMenu);
        ui.pnlLobbyList = Panel("pnlLobbyList", ui.pnlMainMenu, false);
        ui.hostButton = Btn("hostButton", ui.pnlLobbyList);
        ui.clientButton = Btn("clientButton", ui.pnlLobbyList);
        ui.pnlPlayerName = Panel("pnlPlayerName", ui.pnlMainMenu, false);
        // pnlPlayerName is hidden, so EditPlayerName's Awake, and with it EditPlayerName.Instance,
        // waits until the panel is first shown.
        ui.pnlPlayerName.AddComponent<EditPlayerName>().inputPlayerName = Add<TMP_InputField>("inputPlayerName", ui.pnlPlayerName);
        ui.btnAuthenticate = Btn("btnAuthenticate", ui.pnlMainMenu, false).gameObject;

        ui.pnlInstructionBoard = Panel("pnlInstructionBoard", null, false);
        var board = ui.pnlInstructionBoard.AddComponent<InstructionBoard>();
        board.instructionPanels = new List<GameObject>();
        for (int i = 1; i <= 3; i++) board.instructionPanels.Add(Panel("instructionPanel" + i, ui.pnlInstructionBoard, i == 1));
        board.nextButton = Btn("nextButton", ui.pnlInstructionBoard);
        Text("nextButtonLabel", board.nextButton.gameObject).text = "Next";

        ui.pnlGameplay = Panel("pnlGameplay", null, false);
        ui.txtPlayerTurn = Text("txtPlayerTurn", ui.pnlGameplay);
        ui.pnlPlayerNameBG = Add<Image>("pnlPlayerNameBG", ui.pnlGameplay).gameObject;
        ui.btnLeave = Btn("btnLeave", ui.pnlGameplay);
        ui.diceRenderer = Add<Image>("diceRenderer", ui.pnlGameplay);
        ui.diceSides = new Sprite[6];
        // The face sprites are named "1" to "6", so diceSides[i] shows face i + 1 and the screen
        // prints the face as the sprite name.
        for (int i = 0; i < 6; i++) ui.diceSides[i] = new Sprite { name = (i + 1).ToString() };
        // Set finds the field by name; a name UIHandler lacks makes GetField return null, and
        // Build then throws.
        foreach (var country in Countries) Set(ui, "slice" + country, Panel("slice" + country, ui.pnlGameplay, false));

        ui.pnlGameOver = Panel("pnlGameOver", null, false);
        ui.txtGameOver = Text("txtGameOver", ui.pnlGameOver);
        ui.btnMainMenu = Btn("btnMainMenu", ui.pnlGameOver);

        ui.pnlQuestion = Panel("pnlQuestion", null, false);
        ui.txtquestionText = Text("txtquestionText", ui.pnlQuestion);
        foreach (var option in "ABCD") Set(ui, "btnOp" + option, Btn("btnOp" + option, ui.pnlQuestion));

        selector.countrySelectPanel = Panel("countrySelectPanel", null, false);
        route.normalMaterial = new Material("normal") { color = Color.white };
        route.highlightMaterial = new Material("highlight") { color = Color.green };
        route.currentMaterial = new Material("current") { color = Color.red };
        route.countriesStNodes = new List<Node>();
        var blackMaterial = new Material("black") { color = Color.black };
        var tiles = new Node[7, 4];
        int blackCount = 0;
        var boardRoot = Make("Board", null, true);
        for (int c = 0; c < 7; c++)
        {
            for (int r = 0; r < 4; r++)
            {
                // Three tiles are black: columns 2 and 3 at row 1, and column 5 at row 3. With
                // columns outer and rows inner, they are named Black1, Black2 and Black3 in that
                // order.
                bool black = (r == 1 && (c == 2 || c == 3)) || (r == 3 && c == 5);
                var tile = Make(black ? "Black" + ++blackCount : Countries[c] + r, boardRoot, true);
                // The screen matches pawns against the position (column, 0, row), so each tile
                // needs its own spot.
                tile.transform.position = new Vector3(c, 0, r);
                tile.AddComponent<Renderer>().material = black ? blackMaterial : route.normalMaterial;
                var node = tiles[c, r] = tile.AddComponent<Node>();
                node.country = black ? "" : Countries[c];
                node.isBlackNode = black;
                // Tiles are made column by column, bottom row first, so the neighbour below and
                // the one to the left already exist. Each link is set both ways: Germany1 gets
                // down Germany0 and left Cyprus1, and those two get it as up and right.
                if (r > 0) (node.down = tiles[c, r - 1]).up = node;
                if (c > 0) (node.left = tiles[c - 1, r]).right = node;
            }
            // Row 0 of each column is that country's start node, listed in Countries order.
            route.countriesStNodes.Add(tiles[c, 0]);
            var name = Countries[c].ToLower();
            Set(selector, name + "Node", tiles[c, 0]);
            Set(selector, name + "Btn", Btn(name + "Btn", selector.countrySelectPanel));
        }

        var colors = new[] { Color.red, new Color(0, 0, 1), Color.green, new Color(1, 1, 0) };
        for (int i = 1; i <= 4; i++)
        {
            Set(gameplay, $"P{i}_Color", new Material($"P{i}_Color") { color = colors[i - 1] });
            var spot = Make($"P{i}_Position", null, true);
            // The start spots sit at x = -1, left of column 0, one per row, so they never coincide
            // with a tile.
            spot.transform.position = new Vector3(-1, 0, i - 1);
            Set(gameplay, $"P{i}_Position", spot.transform);
        }

        var sample = Add<DropdownSample>("DropdownSample");
        Set(sample, "text", Add<TextMeshProUGUI>("text", sample.gameObject));
        Set(sample, "dropdownWithoutPlaceholder", Add<TMP_Dropdown>("dropdownWithoutPlaceholder", sample.gameObject));
        var withPlaceholder = Add<TMP_Dropdown>("dropdownWithPlaceholder", sample.gameObject);
        withPlaceholder.value = -1;
        Set(sample, "dropdownWithPlaceholder", withPlaceholder);
        // The sample's button is wired here to its OnButtonClick, so "click dropdownButton"
        // reaches it.
        Btn("dropdownButton", sample.gameObject).onClick.AddListener(sample.OnButtonClick);
    }

    /// <summary>The pawn spawned for each client: a Player with a child Renderer.</summary>
    static GameObject Pawn()
    {
        var pawn = Make("Player", null, true);
        // The body is made before Player is added, so it already exists when Player's Awake runs.
        // The screen reads the pawn's colour from this child Renderer's material.
        Make("PlayerBody", pawn, true).AddComponent<Renderer>();
        pawn.AddComponent<Player>();
        return pawn;
    }

    /// <summary>Sets a field by name, public or serialized private, as the scene file would.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Activation is set before parenting. SetParent wakes the object again under its parent, so an
    /// object put under a hidden panel gets no Awake yet.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool shown)
    {
        var g = new GameObject(name);
        g.SetActive(shown);
        g.transform.SetParent(parent?.transform);
        return g;
    }

    static GameObject Panel(string name, GameObject parent, bool shown)
    {
        var panel = Make(name, parent, shown);
        Panels.Add(panel);
        return panel;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => Make(name, parent, true).AddComponent<T>();

    static TMP_Text Text(string name, GameObject parent) => Add<TextMeshProUGUI>(name, parent);

    static Button Btn(string name, GameObject parent, bool shown = true)
    {
        var g = Make(name, parent, shown);
        g.AddComponent<Image>();
        return g.AddComponent<Button>();
    }
}
