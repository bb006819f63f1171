/*
 * Quits the application when the assigned button is clicked; with no button assigned, nothing is
 * wired.
 */
using UnityEngine;
using UnityEngine.UI;

public class ApplicationClose : MonoBehaviour
{
    [SerializeField]
    private Button closeButton;

    private void Start()
    {
        if(closeButton != null)
        {
            closeButton.onClick.AddListener(OnClickButton);
        }
    }

    private void OnClickButton()
    {
        Application.Quit();
    }
}
