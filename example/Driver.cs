/*
 * Reads one command line at a time, applies it to the live scene as the matching input, then
 * advances the engine three seconds and prints a text snapshot of what is visible. Do parses and
 * dispatches the line by the names that Scene gave its objects, and it relies on Load having run
 * first so that every Awake and Start has happened. Screen reads the same objects back through the
 * engine's finders, which see only active objects.
 */
using System;
using System.Linq;
using System.Text;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The engine's input and screen: turns a typed line into a click, tap, key press, typing, pick or
/// another machine joining, runs 3 s of frames, and tells what the screen shows.
/// </summary>
public static class Driver
{
    public const string Help = "lines: click NAME | tap NAME | key space | type NAME TEXT | pick NAME N | join NAME\n";

    /// <summary>Registers and loads scene 0, then runs one frame so that every Start has run.</summary>
    public static void Load()
    {
        Engine.AddScene(0, Scene.Build);
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    public static string Do(string line)
    {
        // Splitting into at most three parts keeps the rest of the line whole, so "type
        // inputPlayerName red fox" sets the text "red fox".
        var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length < 2) return Help;
        var target = GameObject.Find(words[1]);
        var button = target?.GetComponent<Button>();
        switch (words[0])
        {
            case "click" when button != null && button.isActiveAndEnabled:
                button.onClick.Invoke();
                break;
            case "tap" when target?.GetComponent<Node>() != null:
                target.SendMessage("OnMouseDown");
                break;
            // Joining needs an open session. The new client's slot is the count after it connects,
            // so with only the host connected the joiner is slot 2 and P2_Name_ServerRpc gets the
            // name. Past slot 4 no such method exists, GetMethod gives null, and no name is set.
            case "join" when NetworkManager.Singleton.ConnectedClientsIds.Count > 0:
                // Another machine joins; its pawn would send its name from there.
                NetworkManager.Singleton.StartClient();
                var slot = NetworkManager.Singleton.ConnectedClientsIds.Count;
                typeof(NetworkDataHandler).GetMethod($"P{slot}_Name_ServerRpc")?.Invoke(NetworkDataHandler.Instance, new object[] { words[1] });
                break;
            case "key" when words[1] == "space":
                Engine.Press(KeyCode.Space);
                break;
            case "type" when target?.GetComponent<TMP_InputField>() != null:
                target.GetComponent<TMP_InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "pick" when target?.GetComponent<TMP_Dropdown>() != null && words.Length > 2 && int.TryParse(words[2], out int value):
                target.GetComponent<TMP_Dropdown>().value = value;
                break;
            // A known verb whose guard failed lands here, as "click btnPlay" does while its panel
            // is hidden. "key" with anything but space falls to default and gives the help text.
            case "click":
            case "tap":
            case "type":
            case "pick":
            case "join":
                return $"{words[1]} cannot be {words[0]}ed here\n";
            default:
                return Help;
        }
        // Only a line that acted reaches here. Three seconds at the fixed 1/60 s step comes to
        // about 180 frames.
        Engine.Run(3f);
        return Screen();
    }

    /// <summary>The shown panels and buttons, each shown text by name, the die, the lit tiles and the pawns.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        screen.AppendLine("shown: " + string.Join(" ", Scene.Panels.Where(p => p != null && p.activeInHierarchy).Select(p => p.name)));
        screen.AppendLine("buttons: " + string.Join(" ", Object.FindObjectsOfType<Button>().Where(b => b.enabled).Select(b => b.gameObject.name)));
        foreach (var text in Object.FindObjectsOfType<TMP_Text>().Where(t => t.text != ""))
            screen.AppendLine($"{text.gameObject.name}: {text.text.Replace("\n", "\n    ")}");
        foreach (var input in Object.FindObjectsOfType<TMP_InputField>())
            screen.AppendLine($"{input.gameObject.name}: [{input.text}]");
        var die = UIHandler.Instance.diceRenderer;
        if (die.isActiveAndEnabled) screen.AppendLine("die: " + (die.sprite?.name ?? "-"));
        var tiles = Object.FindObjectsOfType<Node>();
        screen.AppendLine("lit: " + string.Join(" ", tiles.Where(n => n.isTarget).Select(n => n.gameObject.name)));
        foreach (var pawn in Object.FindObjectsOfType<Player>())
        {
            // A pawn is placed by a position match against every tile and the four start spots.
            // Vector3 equality allows only a 1e-5 gap, so a pawn still moving reads as between
            // tiles.
            var at = tiles.Select(n => n.gameObject).Concat(Enumerable.Range(1, 4).Select(i => GameObject.Find($"P{i}_Position")))
                .FirstOrDefault(g => g.transform.position == pawn.transform.position)?.name ?? "between tiles";
            screen.AppendLine($"pawn of player {pawn.OwnerClientId + 1} ({pawn.GetComponentInChildren<Renderer>().material?.name}): {at}");
        }
        return screen.ToString();
    }
}
