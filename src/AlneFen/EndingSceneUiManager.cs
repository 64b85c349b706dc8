/*
 * Wires the ending scene's two buttons: one loads the scene at build index 0, the other quits the
 * application, which has no effect when running in the Editor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EndingSceneUiManager : MonoBehaviour
{
    [SerializeField] Button MainManuButton;
    [SerializeField] Button quitButton;

    private void Start()
    {
        MainManuButton.onClick.AddListener(handleMainManuButton);
        quitButton.onClick.AddListener(handleQuitButton);
    }

    private void handleQuitButton()
    {
        Application.Quit();
    }
    void handleMainManuButton()
    {
        SceneManager.LoadScene(0);
    }
}
