using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part. It loads the first scene, runs frames, and reads the player's
/// input from standard input, one command a line:
///   click NAME | type NAME TEXT | drag NAME DX DY | wait SECONDS | show NAME | quit
/// The first argument without '=' is the save folder (default: the working folder); arguments such
/// as netMode=client are the game's own.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Engine.Reset();
        Engine.Platform = RuntimePlatform.Android;
        Engine.SaveFolder = args.FirstOrDefault(a => !a.Contains('=')) ?? Directory.GetCurrentDirectory();
        Configs.SeedTitleData();
        Scenes.Register(new Configs());
        Engine.LoadScene(Scenes.Consent);
        Engine.Seconds(1);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            Command(line);
            Engine.Frames(2);
        }
    }

    /// <summary>Delivers one line of the player's input.</summary>
    public static void Command(string line)
    {
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var target = words.Length > 1 ? Engine.Find(words[1]) : null;
        switch (words[0])
        {
            case "wait" when words.Length > 1:
                Engine.Seconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "click" when target != null:
                target.GetComponent<Button>()?.OnSubmit(null);
                target.GetComponent<Toggle>()?.OnSubmit(null);
                target.GetComponent<EventTrigger>()?.OnPointerDown(null);
                return;
            case "type" when target?.GetComponent<TMP_InputField>() != null:
                var field = target.GetComponent<TMP_InputField>();
                field.text = words.Length > 2 ? words[2] : "";
                field.OnDeselect(null);
                return;
            case "drag" when target?.GetComponent<OnscreenJoyStick>() != null && words.Length > 2:
                // Lets go of the last drag, then presses and drags by DX, DY pixels and holds there.
                var stick = target.GetComponent<OnscreenJoyStick>();
                var by = words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                stick.OnPointerUp(null);
                if (by[0] == 0 && by[1] == 0) return;
                stick.OnPointerDown(new PointerEventData { position = Vector2.zero });
                stick.OnDrag(new PointerEventData { position = new Vector2(by[0], by[1]) });
                return;
            case "show" when target != null:
                Console.WriteLine($"{words[1]}: {(target.activeInHierarchy ? "shown" : "hidden")}{Describe(target)}");
                Show(target.transform, "  ");
                return;
            default:
                Console.WriteLine(target == null && words.Length > 1
                    ? $"Nothing named {words[1]} in this scene"
                    : "Commands: click NAME, type NAME TEXT, drag NAME DX DY, wait SECONDS, show NAME, quit");
                return;
        }
    }

    /// <summary>The objects under an object, one line each.</summary>
    static void Show(Transform parent, string indent)
    {
        for (var i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            var description = Describe(child.gameObject);
            Console.WriteLine($"{indent}{child.name}{(child.gameObject.activeInHierarchy ? "" : " (hidden)")}{(description.Length > 0 ? ":" : "")}{description}");
            Show(child, indent + "  ");
        }
    }

    /// <summary>An object's text, or where it is when it is not UI.</summary>
    static string Describe(GameObject target)
    {
        var text = target.GetComponent<TMP_Text>()?.text ?? target.GetComponent<Text>()?.text ?? target.GetComponent<TMP_InputField>()?.text;
        if (text != null) return $" \"{text}\"";
        return target.transform is RectTransform ? "" : $" at {target.transform.position}";
    }
}
