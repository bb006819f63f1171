// Plays the Unity player's part for the launcher scene, drawn every 0.1 s; typed commands click its buttons.
// Its one argument: the update server's base URL.
using System;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Each button gets its own GameObject from the stub, so hiding or showing one never affects the
// others.
Button play = new Button(), close = new Button(), minimize = new Button();
// drawn holds the last printed value of each text, in the same order as names and texts; because
// it starts empty, a text is printed only once it becomes non-empty.
string[] names = { "version", "message", "progress", "download" }, drawn = { "", "", "", "" };
TextMeshProUGUI[] texts = Array.ConvertAll(names, name => new TextMeshProUGUI());
// args[0] must be an absolute URI, because the file names below are resolved against it; a base
// without a trailing slash loses its last path segment.
Uri server = new Uri(args[0]);
MonoBehaviour[] scene =
{
    new GameManager(),
    new GameLaunher()
        .SetField("onlineVersionFilePath", new Uri(server, "Version.txt").AbsoluteUri)
        .SetField("onlineGameFilePath", new Uri(server, "Build.zip").AbsoluteUri)
        .SetField("downloadButton", play).SetField("versionText", texts[0]).SetField("messageText", texts[1])
        .SetField("progressText", texts[2]).SetField("downloadDataText", texts[3]).SetField("progressBar", new Slider()),
    new ApplicationClose().SetField("closeButton", close),
    new Minimize().SetField("button", minimize),
};
// The stub's Quit only stores the exit code and raises quitting, so this handler is what ends the
// process, using that stored code.
Application.quitting += () => Environment.Exit(Environment.ExitCode);
// Every Awake runs before any Start, matching the order of a scene load.
Array.ForEach(scene, behaviour => behaviour.SendMessage("Awake"));
Array.ForEach(scene, behaviour => behaviour.SendMessage("Start"));

bool playShown = false;
using Timer frames = new Timer(_ =>
{
    // Runs every 100 ms on a thread-pool thread and prints only the texts that changed since the
    // last tick.
    for (int i = 0; i < texts.Length; i++)
    {
        if (drawn[i] != texts[i].text)
        {
            drawn[i] = texts[i].text;
            Console.WriteLine($"{names[i]}: {drawn[i]}");
        }
    }
    if (playShown != play.gameObject.activeSelf)
    {
        playShown = !playShown;
        Console.WriteLine(playShown ? "Play button shows" : "Play button hidden");
    }
}, null, 0, 100);

// The loop ends when standard input closes, and the using then disposes the timer.
for (string line; (line = Console.ReadLine()) != null;)
{
    Button button = line.Trim() switch { "play" => play, "close" => close, "minimize" => minimize, _ => null };
    // Unknown words give null, and a hidden button ignores its command.
    if (button != null && button.gameObject.activeSelf)
    {
        button.onClick.Invoke();
    }
}
