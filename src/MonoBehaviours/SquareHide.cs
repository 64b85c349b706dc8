using UnityEngine;
using UnityEngine.UI;

public class SquareHide : MonoBehaviour
{

    public Image selfImage;
    public Constants.HideMiniGamePieceType hideMiniGamePieceType;
    public bool active;
    public Image shapeImage;

    public Button button;
    public HideMiniGame hideMiniGame;
    public bool top, bottom, left, right;

    public bool rotating = false;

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
