/*
 * Minimizes the active window through user32 calls when the button is clicked, hiding the button
 * on Android.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
public class Minimize : MonoBehaviour
{
    [SerializeField] private Button button;
    [DllImport("user32.dll")]
    static extern bool ShowWindow(System.IntPtr hwnd, int nCmdShow);
    [DllImport("user32.dll")]
    static extern System.IntPtr GetActiveWindow();

    private void Start()
    {
        if (button != null)
        {
            // user32.dll is a Windows library, so on Android the button is hidden instead of
            // wired.
            if (Application.platform == RuntimePlatform.Android)
            {
                button.gameObject.SetActive(false);
            }
            else
            {
                button.gameObject.SetActive(true);
                button.onClick.AddListener(OnMinimizeButtonClick); 
            }
        }

    }
    private void OnMinimizeButtonClick()
    {
        // 2 is the Win32 show command that minimizes the window.
        ShowWindow(GetActiveWindow(), 2);
    }
}
