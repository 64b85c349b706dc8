/*
 * Stores one puzzle cell's open sides, connected flag and rotating flag, all read and written by
 * its HideMiniGame, and passes each click to that game to rotate the cell.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class SquareHide : MonoBehaviour, IPointerClickHandler
{
    public Image selfImage;
    public Image shapeImage;

    public HideMiniGame hideMiniGame;
    public Constants.HideMiniGamePieceType hideMiniGamePieceType;

    public bool top = false;
    public bool bottom = false;
    public bool left = false;
    public bool right = false;

    public bool active = false;

    public bool rotating = false;

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        hideMiniGame.RotateSquare(this);
    }
}
