/*
 * Wires the main-menu buttons: Play loads scene index 1, New Game first deletes the saved player
 * and island files at the Constants paths and then loads the same scene, and Quit calls
 * Application.Quit.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class MainMenuManager : MonoBehaviour
{
    [SerializeField]
    private Button playButton;
    [SerializeField]
    private Button quitButton;
    [SerializeField]
    private Button newGameButton;
    void Start()
    {
        playButton.onClick.AddListener(handlePlayButton);
        quitButton.onClick.AddListener(handleQuitButton);
        newGameButton.onClick.AddListener(handleNewGameButton);
    }

    private void handleNewGameButton()
    {
        if (File.Exists(Constants.playerDataPath))
        {
            File.Delete(Constants.playerDataPath);
        }
        if (File.Exists(Constants.islandDataPath))
        {
            File.Delete(Constants.islandDataPath);
        }
        SceneManager.LoadScene(1);
    }

    private void handleQuitButton()
    {
        // Application.Quit has no effect in the Unity editor, only in a built player.
        Application.Quit();
    }

    private void handlePlayButton()
    {
        SceneManager.LoadScene(1);
    }
}
