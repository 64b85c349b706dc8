/*
 * Start subscribes ClickedButton to button, so each click passes this square to
 * hideMiniGame.RotateSquare.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class SquareHide : MonoBehaviour
{

    public Button button;
    public CanvasGroup canvasGroup;


    void Start()
    {
        button.onClick.AddListener(ClickedButton);
    }

    private void ClickedButton()
    {
        hideMiniGame.RotateSquare(this);
    }
}
