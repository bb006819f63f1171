/*
 * Tests the launcher's scripts against the stub engine: private serialized fields are filled with
 * SetField, and Awake or Start is called through SendMessage, as a loaded scene would. ScriptTests
 * checks GameManager's settings, the close button and the minimize button, whose check calls
 * Windows user32 functions. GameLaunherTests builds a fake update server in a temp folder, points
 * the launcher at it with file URIs, and polls with SpinWait because downloading finishes on other
 * threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scripts share Application's state, and GameLaunher's tests change the current directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScriptTests
{
    /// <summary>
    /// Together with GetActiveWindow, this checks that a click minimized the window that was
    /// active.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool IsIconic(IntPtr hwnd);

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    [Fact]
    public void GameManagerAppliesTheSettingsOncePerRun()
    {
        new GameManager().SetField("frameRate", 60).SendMessage("Awake");
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.False(Input.multiTouchEnabled);
        Assert.True(Application.runInBackground);
        Assert.Equal(UnityEngine.ThreadPriority.High, Application.backgroundLoadingPriority);

        // A second GameManager's Awake leaves targetFrameRate at 60, so only the first instance in
        // the process applies its settings.
        new GameManager().SetField("frameRate", 10).SendMessage("Awake");
        Assert.Equal(60, Application.targetFrameRate);
    }

    [Fact]
    public void CloseButtonQuitsAndNoButtonPasses()
    {
        // Start with no closeButton set must not throw.
        new ApplicationClose().SendMessage("Start");
        Button button = new Button();
        new ApplicationClose().SetField("closeButton", button).SendMessage("Start");
        int quits = 0;
        // Counting from 0 right before the click shows that one click raised quitting exactly
        // once.
        Application.quitting += () => quits++;
        button.onClick.Invoke();
        Assert.Equal(1, quits);
    }

    [Fact]
    public void MinimizeButtonMinimizesTheActiveWindowAndHidesOnAndroid()
    {
        Button button = new Button();
        // The button is hidden first, so the assertion below proves that Start showed it.
        button.gameObject.SetActive(false);
        new Minimize().SetField("button", button).SendMessage("Start");
        Assert.True(button.gameObject.activeSelf);
        button.onClick.Invoke();
        Assert.True(IsIconic(GetActiveWindow()));

        // The platform is restored right after Start so later tests see LinuxPlayer again; the
        // reused button must end up hidden on Android.
        Application.platform = RuntimePlatform.Android;
        new Minimize().SetField("button", button).SendMessage("Start");
        Application.platform = RuntimePlatform.LinuxPlayer;
        Assert.False(button.gameObject.activeSelf);
    }
}

// Each test runs in an empty temp folder; server/ holds Version.txt (1.1) and Build.zip, whose game writes "ran".
public class GameLaunherTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so every test gets a
    /// fresh folder.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory().FullName;
    private readonly Button play = new Button();
    private readonly TextMeshProUGUI version = new TextMeshProUGUI();
    private readonly TextMeshProUGUI progress = new TextMeshProUGUI();
    private readonly RecordedText message = new RecordedText();

    public GameLaunherTests()
    {
        // The launcher's local Version.txt and Build folder are checked relative to this
        // directory.
        Directory.SetCurrentDirectory(root);
        Directory.CreateDirectory("game/Build");
        Directory.CreateDirectory("server");
        File.WriteAllText("server/Version.txt", "1.1");
        // The game is a shell script that creates ran in its working directory, and owner read and
        // execute permission lets it run; the test expecting Build/ran relies on this.
        File.WriteAllText("game/Build/Cylanex Games.exe", "#!/bin/sh\ntouch ran\n");
        File.SetUnixFileMode("game/Build/Cylanex Games.exe", UnixFileMode.UserRead | UnixFileMode.UserExecute);
        // CreateFromDirectory leaves out the folder named game itself, so the archive holds
        // Build/Cylanex Games.exe at its root.
        ZipFile.CreateFromDirectory("game", "server/Build.zip");
    }

    public void Dispose()
    {
        // Moving out first means root is no longer the current directory when it is deleted.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(root, true);
    }

    private void StartLauncher()
    {
        // Each call builds a new GameLaunher, but every launcher shares this test's button and
        // texts.
        new GameLaunher()
            .SetField("onlineVersionFilePath", new Uri(Path.GetFullPath("server/Version.txt")).AbsoluteUri)
            .SetField("onlineGameFilePath", new Uri(Path.GetFullPath("server/Build.zip")).AbsoluteUri)
            .SetField("downloadButton", play).SetField("versionText", version).SetField("messageText", message)
            .SetField("progressText", progress).SetField("downloadDataText", new TextMeshProUGUI())
            .SetField("progressBar", new Slider()).SendMessage("Start");
    }

    /// <summary>
    /// SpinUntil returns false after 10000 ms without success, which makes the Assert.True callers
    /// fail instead of hanging.
    /// </summary>
    private bool PlayShows() => SpinWait.SpinUntil(() => play.gameObject.activeSelf, 10000);

    private bool MessageStartsWith(string start) => SpinWait.SpinUntil(() => message.text.StartsWith(start), 10000);

    [Fact]
    public void WithoutLocalVersionDownloadsInstallsAndPlays()
    {
        StartLauncher();
        // Right after Start the play button is still hidden, before the version check or download
        // completes.
        Assert.False(play.gameObject.activeSelf);
        Assert.True(SpinWait.SpinUntil(() => play.gameObject.activeSelf && progress.text == "100%", 10000));
        // Shown records every assignment, so a message that was later cleared can still be found.
        Assert.Contains("Game Downloading...", message.Shown);
        // The downloaded archive is gone after extraction, and the server's version is saved
        // locally.
        Assert.False(File.Exists("Build.zip"));
        Assert.Equal("1.1", File.ReadAllText("Version.txt"));
        Assert.Equal("1.1", version.text);
        Assert.Equal("", message.text);

        int exitCode = 0;
        Application.quitting += () => exitCode = Environment.ExitCode;
        play.onClick.Invoke();
        // Quit stored 200 process-wide, so it is reset to keep the test run's own exit code
        // unaffected.
        Environment.ExitCode = 0;
        Assert.Equal(200, exitCode);
        Assert.True(SpinWait.SpinUntil(() => File.Exists("Build/ran"), 10000));
    }

    [Fact]
    public void SameVersionWithTheGamePlaysWithoutDownload()
    {
        File.WriteAllText("Version.txt", "1.1");
        Directory.CreateDirectory("Build");
        File.WriteAllText("Build/Cylanex Games.exe", "");
        StartLauncher();
        Assert.True(PlayShows());
        Assert.Equal("1.1", version.text);
        // The unchanged empty file shows that nothing was downloaded over it.
        Assert.Equal("", File.ReadAllText("Build/Cylanex Games.exe"));
    }

    [Fact]
    public void OlderVersionUpdatesAndReplacesTheBuild()
    {
        File.WriteAllText("Version.txt", "1.0");
        Directory.CreateDirectory("Build");
        File.WriteAllText("Build/old", "");
        StartLauncher();
        Assert.True(PlayShows());
        Assert.Contains("Game Updating...", message.Shown);
        // The old Build contents are removed rather than merged with the new files.
        Assert.False(File.Exists("Build/old"));
        Assert.True(File.Exists("Build/Cylanex Games.exe"));
    }

    [Fact]
    public void SameVersionWithoutTheGameDownloadsIt()
    {
        File.WriteAllText("Version.txt", "1.1");
        StartLauncher();
        Assert.True(PlayShows());
        Assert.Contains("Game Downloading...", message.Shown);
        Assert.True(File.Exists("Build/Cylanex Games.exe"));
    }

    [Fact]
    public void FailuresShowTheErrorHidePlayAndKeepTheGame()
    {
        // Three failures run in sequence on the same button and message: a corrupt archive, a
        // missing version file, then a missing archive while a Build folder exists.
        File.WriteAllText("server/Build.zip", "no zip");
        StartLauncher();
        Assert.True(MessageStartsWith("Error finishing download"));
        Assert.False(play.gameObject.activeSelf);

        File.Delete("server/Version.txt");
        StartLauncher();
        Assert.True(MessageStartsWith("Error checking"));

        File.WriteAllText("server/Version.txt", "1.1");
        File.Delete("server/Build.zip");
        Directory.CreateDirectory("Build");
        StartLauncher();
        Assert.True(MessageStartsWith("Error finishing download"));
        // A failed download leaves the existing Build folder in place.
        Assert.True(Directory.Exists("Build"));
    }

    private class RecordedText : TextMeshProUGUI
    {
        public readonly List<string> Shown = new List<string>();

        /// <summary>
        /// Only the setter is overridden, and the getter is inherited; each value is stored in the
        /// base first and then recorded.
        /// </summary>
        public override string text
        {
            set => Shown.Add(base.text = value);
        }
    }
}
