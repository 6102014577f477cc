/*
 * Runs the title screen. It unlocks and shows the cursor, starts with both panels hidden, and lets
 * Controls and Credits toggle them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreenManager : MonoBehaviour
{
    public GameObject ControlsPanel;
    public GameObject CreditsPanel;
    private bool ControlsPanelVisible = false;
    private bool CreditsPanelVisible = false;

    void Start()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        ControlsPanel.SetActive(false);
        CreditsPanel.SetActive(false);
    }

    public void Play()
    {
        SceneManager.LoadScene("Game");
    }

    public void Controls()
    {
        // A second press hides the panel. Either button always hides the other panel, so the two
        // never show together.
        ControlsPanelVisible = !ControlsPanelVisible;
        CreditsPanelVisible = false;
        CreditsPanel.SetActive(false);
        ControlsPanel.SetActive(ControlsPanelVisible);
    }

    public void Credits()
    {
        CreditsPanelVisible = !CreditsPanelVisible;
        ControlsPanelVisible = false;
        ControlsPanel.SetActive(false);
        CreditsPanel.SetActive(CreditsPanelVisible);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
