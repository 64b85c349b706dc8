/*
 * Wires the pause menu's two buttons in Start. The main menu button saves through the SaveManager
 * found in the scene and then loads the scene at build index 0, and the quit button calls
 * Application.Quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class PauseMenuManager : MonoBehaviour
{
    [SerializeField] private Button mainMenuButton;
    [SerializeField] private Button quitButton;
    private SaveManager saveManager;
    // Start is called before the first frame update
    void Start()
    {
        saveManager = FindObjectOfType<SaveManager>();
        if (!saveManager)
        {
            Debug.LogError("didnt find savemanager");
        }

        mainMenuButton.onClick.AddListener(handleMainMenuButton);
        quitButton.onClick.AddListener(handleQuitButton);
    }

    private void handleQuitButton()
    {
        Application.Quit();
    }

    private void handleMainMenuButton()
    {
        saveManager.SaveData();
        SceneManager.LoadScene(0);
    }
}
