/*
 * Keeps a local game build in step with a remote one and launches it. One second after start,
 * CheckForUpdates compares the remote version string with the version file beside the launcher,
 * and a missing or different version, or a missing executable, leads to InstallGameFiles. That
 * starts an asynchronous zip download whose progress events drive the slider and megabyte text,
 * and whose completion replaces the Build folder, writes the version file and reveals the play
 * button. Each stage records its outcome in Status and shows any exception in messageText.
 */
using CommonSystem.Common.Base.Scripts.Scripts;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameLaunher : MonoBehaviour
{
    [SerializeField]
    private string onlineGameFilePath = "https://launcher.example/Build.zip";

    [SerializeField]
    private string onlineVersionFilePath = "https://launcher.example/Version.txt";

    [SerializeField]
    private Button downloadButton;

    [SerializeField]
    private TextMeshProUGUI versionText;

    [SerializeField]
    private TextMeshProUGUI messageText;

    /// <summary>
    /// Holds ready once the play button is shown, failed after any caught exception, and
    /// downloadingUpdate while the zip downloads.
    /// </summary>
    internal LauncherStatus Status { get; set; }

    private string rootPath;
    private string gamePath;
    private string gameZip;
    private string gameExe;
    private string versionFile;

    private WebClient webClient;
    private Version onlineVersion;

    [SerializeField]
    private TextMeshProUGUI progressText;

    [SerializeField]
    private Slider progressBar;

    [SerializeField]
    private TextMeshProUGUI downloadDataText;

    /// <summary>
    /// Download size in whole megabytes, cached from the first progress event that gives a non-zero
    /// value.
    /// </summary>
    private long totalSize;

    private void Start()
    {
        // All paths hang off the process working directory, so the launcher must be started from
        // its own folder for the version file and build to be found.
        rootPath = Directory.GetCurrentDirectory();
        versionFile = Path.Combine(rootPath, "Version.txt");

        gameZip = Path.Combine(rootPath, "Build.zip");
        gamePath = Path.Combine(rootPath, "Build");
        gameExe = Path.Combine(gamePath, "Cylanex Games.exe");

        downloadButton.onClick.AddListener(PlayButton_Click);
        downloadButton.gameObject.SetActive(false);
        // Invoke calls CheckForUpdates one second later on the main thread, so it may update the
        // UI.
        Invoke(nameof(CheckForUpdates), 1);
    }

    private void PlayButton_Click()
    {
        // The game runs with Build as its working directory so its relative paths resolve there;
        // the launcher then quits with exit code 200.
        ProcessStartInfo startInfo = new ProcessStartInfo(gameExe)
        {
            WorkingDirectory = Path.Combine(rootPath, "Build"),
        };
        Process.Start(startInfo);
        Application.Quit(200);
    }

    private void CheckForUpdates()
    {
        messageText.text = "Checking for update";

        try
        {
            using (webClient = new WebClient())
            {
                // A remote string that cannot be parsed as a version throws and lands in the catch
                // below.
                onlineVersion = new Version(webClient.DownloadString(onlineVersionFilePath));
            }

            if (File.Exists(versionFile))
            {
                Version localVersion = new Version(File.ReadAllText(versionFile));
                versionText.text = localVersion.ToString();

                // Versions differ, so reinstall; versions match but the executable is gone, so
                // reinstall; otherwise the game is ready to play.
                if (onlineVersion.IsDifferentThan(localVersion))
                {
                    messageText.text = "Game Updating...";
                    InstallGameFiles();
                }
                else if (!File.Exists(gameExe))
                {
                    messageText.text = "Game Downloading...";
                    InstallGameFiles();
                }
                else
                {
                    messageText.text = "";
                    Status = LauncherStatus.ready;

                    downloadButton.gameObject.SetActive(true);
                }
            }
            else
            {
                messageText.text = "Game Downloading...";
                InstallGameFiles();
            }
        }
        catch (Exception ex)
        {
            Status = LauncherStatus.failed;
            messageText.text = string.Format("Error checking for game updates: {0}", ex);
        }
    }

    private void InstallGameFiles()
    {
        try
        {
            using (webClient = new WebClient())
            {
                Status = LauncherStatus.downloadingUpdate;
                progressBar.gameObject.SetActive(true);

                onlineVersion = new Version(webClient.DownloadString(onlineVersionFilePath));
                webClient.DownloadFileCompleted +=
                    new AsyncCompletedEventHandler(DownloadGameCompletedCallback);
                webClient.DownloadProgressChanged +=
                    new DownloadProgressChangedEventHandler(DownloadProgressChangedCallback);
                // The download is asynchronous, so this returns at once; results arrive through
                // the two handlers, with onlineVersion passed as the user token.
                webClient.DownloadFileAsync(new Uri(onlineGameFilePath), gameZip, onlineVersion);
            }
        }
        catch (Exception ex)
        {
            Status = LauncherStatus.failed;
            messageText.text = string.Format("Error installing game files: {0}", ex);
        }
    }



    private void DownloadGameCompletedCallback(object sender, AsyncCompletedEventArgs e)
    {
        try
        {
            if (e.Error != null)
            {
                // Rethrowing sends a transfer error to the same catch as extraction failures.
                throw e.Error;
            }

            if (Directory.Exists(gamePath))
            {
                // The old Build folder is removed first because extracting over existing files
                // throws.
                Directory.Delete(gamePath, true);
            }

            // Extraction targets the launcher root, so the archive must hold a top-level Build
            // folder for gameExe to exist afterwards.
            ZipFile.ExtractToDirectory(gameZip, rootPath);
            File.Delete(gameZip);

            // The version file is written only after a successful extraction, so a failed install
            // is retried on the next check.
            File.WriteAllText(versionFile, onlineVersion.ToString());
            versionText.text = onlineVersion.ToString();

            Status = LauncherStatus.ready;

            messageText.text = "";

            downloadButton.gameObject.SetActive(true);
        }
        catch (Exception ex)
        {
            Status = LauncherStatus.failed;
            messageText.text = string.Format("Error finishing download: {0}", ex);
        }
    }


    private void SetProgressBarText(float value)
    {
        progressText.SetText("{0}%", progressBar.value);
    }

    /// <summary>
    /// Display Download data
    /// </summary>
    /// <param name="downloadMb">Download Data</param>
    /// <param name="totalMb">Total data</param>
    private void SetDownloadSizeDetails(long downloadMb, long totalMb)
    {
        downloadDataText.SetText("{0}/{1} Mb", downloadMb, totalMb);
    }

    /// <summary>
    /// Set the slider value
    /// </summary>
    /// <param name="progressValue">Value form Slider</param>
    private void SliderValue(int progressValue)
    {
        progressBar.value = progressValue;
    }

    // Tracks the download progress and updates the progress UI.
    void DownloadProgressChangedCallback(object sender, DownloadProgressChangedEventArgs e)
    {
        SliderValue(e.ProgressPercentage);
        SetProgressBarText(progressBar.value);
        if (totalSize == 0)
        {
            // Integer division by 1048576 (1024 × 1024) truncates to whole megabytes: 5,500,000
            // bytes becomes 5. Below 1 MB the result stays 0, so it is recomputed on the next
            // event.
            totalSize = e.TotalBytesToReceive / 1048576; //convert to MB
        }
        SetDownloadSizeDetails(e.BytesReceived / 1048576, totalSize);
    }

}
public enum LauncherStatus
{
    ready,
    failed,
    downloadingGame,
    downloadingUpdate
}
