/*
 * Each test drives the game through text commands sent to Driver, then checks the scene's
 * GameObjects and singletons. Helpers chain commands into common sequences like starting a match,
 * rolling and tapping a tile, or answering a question. Reflection reaches the per-country question
 * lists and option buttons by name. All tests share one global scene and the same singletons, so
 * parallel runs are turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's tests, one a feature, driven by the example's typed lines on a fresh scene 0.</summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reload runs before each Fact and no test
    /// sees another's state.
    /// </summary>
    public GameTests() => Driver.Load();

    /// <summary>
    /// Both are re-read on every access, so once a scene reload makes a new instance, the helpers
    /// use it.
    /// </summary>
    static UIHandler UI => UIHandler.Instance;
    static GameplayHandler Game => GameplayHandler.Instance;

    /// <summary>
    /// Commands run in the given order, and each one acts on whatever the one before it left in the
    /// scene.
    /// </summary>
    static void Do(params string[] lines)
    {
        foreach (var line in lines) Driver.Do(line);
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so this is true only while the named object is
    /// active.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// A lit tile is any Node with isTarget set after a roll.
    /// </summary>
    static Node[] Lit() => Object.FindObjectsOfType<Node>().Where(n => n.isTarget).ToArray();
    static Player[] Pawns() => Object.FindObjectsOfType<Player>();

    /// <summary>Ana starts a match (Host unless other lines are given) on Hungary, then rolls and taps.</summary>
    static Node StartAndTap(bool black, params string[] start)
    {
        Do("click btnPlay", "type inputPlayerName Ana");
        // Any lines passed in replace the Host click, e.g. joining as a client.
        Do(start.Length > 0 ? start : new[] { "click hostButton" });
        Do("click hungaryBtn");
        return RollAndTap(black);
    }

    /// <summary>Rolls and taps a lit tile, black or not (from Hungary's start tile every roll lights both).</summary>
    static Node RollAndTap(bool black)
    {
        Do("key space");
        // First throws if no lit tile has the asked colour, so the test fails right here.
        var tile = Lit().First(n => n.isBlackNode == black);
        Do("tap " + tile.gameObject.name);
        return tile;
    }

    /// <summary>
    /// Searches every country's list for the question whose text, after the "Q. " prefix, fills the
    /// first line of the label; it throws if none matches.
    /// </summary>
    static Question ShownQuestion() => Scene.Countries
        .SelectMany(Questions).First(q => UI.txtquestionText.text.StartsWith("Q. " + q.question + "\n"));

    /// <summary>
    /// Builds the field name from the country, e.g. "Spain" gives "spainQuestions", and reads that
    /// public field off the manager.
    /// </summary>
    static List<Question> Questions(string country) =>
        (List<Question>)typeof(QuestionsManager).GetField(country.ToLower() + "Questions").GetValue(QuestionsManager.Instance);

    /// <summary>Clicks the right option of the shown question, or a wrong one.</summary>
    static Button Answer(bool right)
    {
        var correct = ShownQuestion().correctOption;
        // A wrong option is 'B' when 'A' is right and 'A' otherwise, e.g. a right 'C' gives 'A'.
        var option = right ? correct : correct == 'A' ? 'B' : 'A';
        Do("click btnOp" + option);
        // Returns the clicked button so callers can check the colour it was given.
        return (Button)typeof(UIHandler).GetField("btnOp" + option).GetValue(UI);
    }

    [Fact]
    public void MainMenuTogglesLobbyAndInstructionsAndReturnQuits()
    {
        Do("click btnPlay");
        Assert.True(Shown("pnlLobbyList") && Shown("pnlPlayerName") && Shown("btnAuthenticate"));
        Do("click btnPlay");
        Assert.False(Shown("pnlLobbyList") || Shown("pnlPlayerName") || Shown("btnAuthenticate"));
        Do("click btnOptions");
        Assert.True(Shown("pnlInstructionBoard"));
        Do("click btnOptions");
        Assert.False(Shown("pnlInstructionBoard"));

        bool quit = false;
        Action onQuit = () => quit = true;
        // The handler is removed right after the click so it does not outlive this test.
        Application.quitting += onQuit;
        Do("click btnReturn");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void InstructionBoardNextClosesOnLastPanelAndRewinds()
    {
        // The label is looked up again on each call, so every check reads its current text.
        TMP_Text label() => GameObject.Find("nextButtonLabel").GetComponent<TMP_Text>();
        Do("click btnOptions", "click nextButton");
        Assert.True(Shown("instructionPanel2") && !Shown("instructionPanel1"));
        Do("click nextButton");
        Assert.True(Shown("instructionPanel3"));
        Assert.Equal("Close", label().text);
        Do("click nextButton");
        Assert.False(Shown("pnlInstructionBoard"));
        Do("click btnOptions");
        Assert.True(Shown("instructionPanel1") && !Shown("instructionPanel3"));
        Assert.Equal("Next", label().text);
    }

    [Fact]
    public void HostStartsTheMatchAsPlayerOne()
    {
        // No country is picked, so the country popup must still be open.
        Do("click btnPlay", "type inputPlayerName Ana", "click hostButton");
        var pawn = Pawns().Single();
        // Assert.Same checks that the renderer holds the very same material object, not just an
        // equal one.
        Assert.Same(Game.P1_Color, pawn.GetComponentInChildren<Renderer>().material);
        // Unity's Vector3 == compares within a small tolerance, which is why this does not use
        // Assert.Equal.
        Assert.True(pawn.transform.position == Game.P1_Position.position);
        Assert.Equal("Ana", NetworkDataHandler.Instance.P1_Name.Value.ToString());
        Assert.Equal(Game.P1_Color.color, UI.pnlPlayerNameBG.GetComponent<Image>().color);
        Assert.False(Shown("pnlMainMenu"));
        Assert.True(Shown("pnlGameplay") && Shown("countrySelectPanel"));
        Assert.Equal("Your Turn!", UI.txtPlayerTurn.text);
    }

    [Fact]
    public void ClientJoinsAndAWrongAnswerGivesTheTurnToTheNextPlayer()
    {
        // The two lines join as a client named Bob, whose pawn is owned by client id 1.
        StartAndTap(false, "click clientButton", "join Bob");
        var second = Pawns().Single(p => p.OwnerClientId == 1);
        Assert.Same(Game.P2_Color, second.GetComponentInChildren<Renderer>().material);
        Assert.True(second.transform.position == Game.P2_Position.position);
        Assert.Equal("Ana", NetworkDataHandler.Instance.P1_Name.Value.ToString());
        Assert.True(Shown("pnlGameplay"));

        Answer(false);
        Assert.Equal(1, NetworkDataHandler.Instance.playerTurn.Value);
        Assert.Equal("Bob Turn!", UI.txtPlayerTurn.text);
        // The roll now belongs to the other player, so the key lights no tile.
        Do("key space");
        Assert.Empty(Lit());
    }

    [Fact]
    public void CountryButtonSetsTheStartTileAndClosesThePopup()
    {
        // No name is typed first; the country pick alone sets the start tile.
        Do("click btnPlay", "click hostButton", "click spainBtn");
        Assert.Same(StartCountrySelector.Instance.spainNode, RouteHandler.Instance.stNode);
        Assert.False(Shown("countrySelectPanel"));
    }

    [Fact]
    public void RollShowsTheDieAndLightsTheTilesThatManyStepsAway()
    {
        Do("click btnPlay", "click hostButton", "click hungaryBtn", "key space");
        var steps = Pawns().Single().steps;
        // The die's sprite is named after the rolled step count.
        Assert.Equal(steps.ToString(), UI.diceRenderer.sprite.name);
        var lit = Lit();
        Assert.NotEmpty(lit);
        Assert.All(RouteHandler.Instance.allPaths, path => Assert.Equal(steps, path.Count));
        // Both sides are sorted by name so they compare as sets: each path's end, counted once.
        Assert.Equal(RouteHandler.Instance.allPaths.Select(p => p.Last()).Distinct().OrderBy(n => n.gameObject.name), lit.OrderBy(n => n.gameObject.name));

        var paths = RouteHandler.Instance.allPaths;
        Do("key space"); // rolling is no longer allowed
        // The same list reference shows the second key press did not replace the paths.
        Assert.Same(paths, RouteHandler.Instance.allPaths);
    }

    [Fact]
    public void TappingALitTileWalksThePawnThere()
    {
        var tile = StartAndTap(false);
        Assert.True(Pawns().Single().transform.position == tile.transform.position);
        Assert.Same(tile, RouteHandler.Instance.stNode);
    }

    [Fact]
    public void RightAnswerWinsTheSliceAndAnotherRollWrongOneAsksAgainLater()
    {
        var tile = StartAndTap(false);
        Assert.True(Shown("pnlQuestion"));
        Assert.Contains(ShownQuestion(), Questions(tile.country));
        var button = Answer(true);
        Assert.Equal(Color.green, button.image.color);
        Assert.False(Shown("pnlQuestion"));
        Assert.True(Shown("slice" + tile.country));
        Assert.False(Shown("pnlGameOver"));
        Assert.True(Game.canRoll);

        RollAndTap(false);
        button = Answer(false);
        Assert.Equal(Color.red, button.image.color);
        Assert.Equal("Your Turn!", UI.txtPlayerTurn.text); // one player: the turn stays
    }

    [Fact]
    public void BlackTileAsksNothingAndRollsAgain()
    {
        StartAndTap(true);
        Assert.False(Shown("pnlQuestion"));
        Assert.True(Game.canRoll);
        Do("key space");
        Assert.NotEmpty(Lit());
    }

    [Fact]
    public void SeventhSliceOpensTheGameOverPopupAndMainMenuLeaves()
    {
        var tile = StartAndTap(false);
        // Every public field starting with "has" becomes true except the tapped country's, so one
        // right answer gives the final slice.
        foreach (var field in typeof(GameplayHandler).GetFields().Where(f => f.Name.StartsWith("has")))
            field.SetValue(Game, field.Name != "has" + tile.country);
        Answer(true);
        Assert.True(Shown("pnlGameOver"));
        Assert.Contains("Ana", UI.txtGameOver.text);

        Do("click btnMainMenu");
        Assert.True(Shown("pnlMainMenu"));
        Assert.False(Shown("pnlGameOver"));
    }

    [Fact]
    public void LeaveEndsTheSessionAndBringsBackAFreshMainMenu()
    {
        Do("click btnPlay", "click hostButton");
        // The old handler is kept to show that leaving creates a new UI instance.
        var before = UI;
        Do("click btnLeave");
        Assert.Empty(Pawns());
        Assert.Empty(NetworkManager.Singleton.ConnectedClientsIds);
        Assert.NotSame(before, UI);
        Assert.True(Shown("pnlMainMenu") && !Shown("pnlGameplay"));

        Do("click btnPlay", "click hostButton");
        // The second host start shows the turn text is set again after a leave.
        Assert.Equal("Your Turn!", UI.txtPlayerTurn.text);
    }

    [Fact]
    public void QuestionsLoadFromCsvSkippingHeaderAndShortLines()
    {
        Assert.All(Scene.Countries, c => Assert.NotEmpty(Questions(c)));

        var file = Path.Combine(AppContext.BaseDirectory, "Resources", "Questions", "testland.csv");
        // The file uses '<' as separator and mixes "\n" and "\r\n". Q0 sits on the header line and
        // must be dropped, as must the two-field line.
        File.WriteAllText(file, "Q0<a<b<c<d<A\nQ1<a<b<c<d<B\r\nshort<line\nQ2<a<b<c<d<C\nQ3<a<b<c<d<D\nQ4<a<b<c<d<A\nQ5<a<b<c<d<B\n");
        var loaded = QuestionsManager.Instance.LoadQuestions("testland");
        // An even shuffle puts each of the five first in about 40 of 200 loads.
        var firsts = Enumerable.Range(0, 200).Select(_ => QuestionsManager.Instance.LoadQuestions("testland")[0].question).ToList();
        // The file is deleted before any assert, so a failed check does not leave it behind.
        File.Delete(file);
        Assert.Equal(new[] { "Q1", "Q2", "Q3", "Q4", "Q5" }, loaded.Select(q => q.question).OrderBy(q => q));
        // The bound of more than 10 firsts out of 200 leaves wide room for chance while still
        // catching a list that is never shuffled.
        Assert.All(loaded, q => Assert.True(firsts.Count(f => f == q.question) > 10, q.question));
        // Q1's line ends in "\r\n", so this also checks the carriage return is not read into the
        // option.
        Assert.Equal('B', loaded.Single(q => q.question == "Q1").correctOption);
        // A country with no file gives null rather than an empty list.
        Assert.Null(QuestionsManager.Instance.LoadQuestions("nowhere"));
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrAnError()
    {
        TMP_Text text() => GameObject.Find("text").GetComponent<TMP_Text>();
        Do("click dropdownButton");
        // With nothing selected, the button shows the error instead of values.
        Assert.Equal("Error: Please make a selection", text().text);
        Do("pick dropdownWithoutPlaceholder 1", "pick dropdownWithPlaceholder 2", "click dropdownButton");
        Assert.Equal("Selected values:\n1 - 2", text().text);
    }

    [Fact]
    public void PathsHaveExactlyTheRollAndNeverRepeatATile()
    {
        var route = RouteHandler.Instance;
        // Two tiles are next to each other when one is reached from the other by one of its four
        // links.
        bool next(Node a, Node b) => b == a.up || b == a.down || b == a.left || b == a.right;

        route.stNode = StartCountrySelector.Instance.hungaryNode;
        route.FindAllPaths(4);
        Assert.NotEmpty(route.allPaths);
        Assert.All(route.allPaths, path =>
        {
            // Adding the start to a four-step path and getting five distinct tiles shows there are
            // no repeats and no return to the start.
            Assert.Equal(5, path.Append(route.stNode).Distinct().Count());
            // The first tile touches the start, and each tile after it touches the one before it.
            Assert.True(next(route.stNode, path[0]) && Enumerable.Range(1, 3).All(i => next(path[i - 1], path[i])));
        });

        // With no start tile: from every country's start tile, moving only up and right.
        route.stNode = null;
        route.FindAllPaths(3);
        // Each country's start tile must begin at least one path, through its up or right
        // neighbour.
        Assert.All(route.countriesStNodes, s => Assert.Contains(route.allPaths, p => p[0] == s.up || p[0] == s.right));
        Assert.All(route.allPaths, path =>
        {
            Assert.Equal(3, path.Count);
            Assert.True(Enumerable.Range(1, 2).All(i => path[i] == path[i - 1].up || path[i] == path[i - 1].right));
        });
    }

    [Fact]
    public void QuestionIndexWrapsAfterTheLastQuestion()
    {
        QuestionsManager.Instance.selectedCountry = "Spain";
        var count = QuestionsManager.Instance.spainQuestions.Count;
        UI.ShowQuestion();
        var first = UI.txtquestionText.text;
        // Each call moves spainIndex on by one; with three questions, one call plus two more bring
        // it back to 0.
        for (int i = 1; i < count; i++) UI.ShowQuestion();
        Assert.Equal(0, QuestionsManager.Instance.spainIndex);
        // After the wrap, the next call must show the first question again.
        UI.ShowQuestion();
        Assert.Equal(first, UI.txtquestionText.text);
    }
}
