/*
 * Builds and runs a rotation puzzle on a grid of clickable pieces: the start is the bottom-left
 * cell, the goal is the top-right, and the player turns straight and L-shaped pieces until a chain
 * links them. Start sizes the grid by gathering skill and lays a random up-or-right path of pieces
 * whose types can be turned into a connecting route. It then fills the other cells at random and
 * scrambles every piece with random quarter turns. Each piece's open sides and active flag live on
 * its SquareHide. Activation spreads from the start through facing open sides, and a rotation
 * first withdraws activation that no longer reaches the start, then spreads it again. Touching the
 * goal plays a color fade, then gathers resources and destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HideMiniGame : MonoBehaviour
{

    [SerializeField] private GameObject gridPiece;
    [SerializeField] private GridLayoutGroup gridLayoutGroup;
    [SerializeField] private RectTransform rectTransform;
    [SerializeField] private Sprite straightImage;
    [SerializeField] private Sprite lshapeImage;
    [SerializeField] private Sprite startImage;
    [SerializeField] private Sprite goalImage;
    [SerializeField] private Sprite straightActivatedImage;
    [SerializeField] private Sprite lshapeActivatedImage;
    private GameObject canvas;
    /// <summary>
    /// Indexed [row, column]: row 0 holds the goal, a piece's top neighbour is [x-1, y], and its
    /// right neighbour is [x, y+1].
    /// </summary>
    private SquareHide[,] gridPieces;

    public float rotationSpeed = 90f;

    /// <summary>
    /// Only Straight and Turn are listed, so FillRest picks each with equal chance.
    /// </summary>
    private List<Constants.HideMiniGamePieceType> pieceTypes = new List<Constants.HideMiniGamePieceType>();

    private int rows;
    private int cols;
    /// <summary>
    /// Set once the goal fade begins and never cleared, since this object is destroyed when the
    /// fade ends.
    /// </summary>
    private bool ending;

    public BaseResourceSpawnPointManager baseResourceSpawnPointManager;

    void Start()
    {
        Player player = FindObjectOfType<Player>();

        // Rows by columns are 4x4, 4x3 or 3x3. With no player, or any other level, rows and cols
        // stay 0, so no pieces are made and the path and fill steps do nothing.
        if (player) {
            if (player.gatheringSkillLevel == Constants.SkillLevel.Inexperienced) {
                rows = 4;
                cols = 4;
            } else if(player.gatheringSkillLevel == Constants.SkillLevel.Proficient) {
                rows = 4;
                cols = 3;
            } else if(player.gatheringSkillLevel == Constants.SkillLevel.Masterful) {
                rows = 3;
                cols = 3;
            }
        } else {
            Debug.LogError("player not found");
        }

        pieceTypes.Add(Constants.HideMiniGamePieceType.Straight);
        pieceTypes.Add(Constants.HideMiniGamePieceType.Turn);

        gridPieces = new SquareHide[rows, cols];

        // Pieces are instantiated row by row, so giving the layout cols per row makes each layout
        // row match one row of gridPieces.
        gridLayoutGroup.constraintCount = cols;

        // Parent for the temporary clone drawn while a piece rotates. If the canvas is missing,
        // this is only logged.
        canvas = GameObject.Find("MainCanvas");

        if (!canvas)
        {
            Debug.Log("canvas not found");
        }

        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                var instantiatedPiece = Instantiate(gridPiece, transform);

                if (instantiatedPiece)
                {
                    gridPieces[i, j] = instantiatedPiece.GetComponent<SquareHide>();
                    gridPieces[i, j].hideMiniGame = this;
                    // None marks a cell that FillRest still has to fill.
                    gridPieces[i, j].hideMiniGamePieceType = Constants.HideMiniGamePieceType.None;

                    // The start and goal get no open sides here, and the connection checks
                    // recognise them by their type.
                    if(i == rows - 1 && j == 0)
                    {
                        gridPieces[i, j].shapeImage.sprite = startImage;
                        gridPieces[i, j].hideMiniGamePieceType = Constants.HideMiniGamePieceType.Start;
                        gridPieces[i, j].shapeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(79, 79);
                    }

                    if (i == 0 && j == cols - 1)
                    {
                        gridPieces[i, j].shapeImage.sprite = goalImage;
                        gridPieces[i, j].hideMiniGamePieceType = Constants.HideMiniGamePieceType.Goal;
                        gridPieces[i, j].shapeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(79, 79);
                    }
                }
            }
        }

        // Passing the current cell as the previous one marks the first call, so the start cell
        // itself is not overwritten.
        CreateRightPath(rows - 1, 0, rows - 1, 0);

        // Runs after the path so that only cells the path left as None get random pieces.
        FillRest();

        // For example, 3 columns and 4 rows with a 100x100 cell give 300x400.
        rectTransform.sizeDelta = new Vector2(cols * gridLayoutGroup.cellSize.x, rows * gridLayoutGroup.cellSize.y);
    }

    /// <summary>
    /// Random walk that steps only up (x-1) or right (y+1) and recurses until neither step is
    /// possible, which happens only at row 0 in the last column, the goal. Each cell passed
    /// through, except the first, becomes a straight if the previous and next cells share a row or
    /// column, else a turn. In a 3x3 grid, from start (2,0) to (1,0), going on to (0,0) makes (1,0)
    /// a straight, while going to (1,1) makes it a turn.
    /// </summary>
    private void CreateRightPath(int x, int y, int prevX, int prevY)
    {
        var neighbours = new List<(int, int)>();

        if (x - 1 >= 0)
        {
            neighbours.Add((x - 1, y));
        }

        if(y + 1 < cols)
        {
            neighbours.Add((x, y + 1));
        }

        if(neighbours.Count > 0)
        {
            var neighbour = neighbours[UnityEngine.Random.Range(0, neighbours.Count)];
            int tmpX = neighbour.Item1;
            int tmpY = neighbour.Item2;

            if (prevX != x || prevY != y)
            {
                // Because steps only go up or right, previous and next share a row or column only
                // when the path runs straight through this cell.
                if (tmpX == prevX || tmpY == prevY)
                {
                    gridPieces[x, y].shapeImage.sprite = straightImage;
                    gridPieces[x, y].hideMiniGamePieceType = Constants.HideMiniGamePieceType.Straight;
                    // The straight shape keeps its height and takes a fixed narrow width. Its open
                    // sides start as top and bottom before the random turns.
                    gridPieces[x, y].shapeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(7.81f, gridPieces[x, y].shapeImage.GetComponent<RectTransform>().sizeDelta.y);

                    gridPieces[x, y].bottom = true;
                    gridPieces[x, y].top = true;

                    // Zero to three quarter turns scramble the piece. The same call connects it at
                    // once if it already fits an active neighbour.
                    RotateSquareWithoutInput(UnityEngine.Random.Range(0, 4), gridPieces[x, y].GetComponent<RectTransform>(), gridPieces[x, y]);
                }
                else
                {
                    gridPieces[x, y].shapeImage.sprite = lshapeImage;
                    gridPieces[x, y].hideMiniGamePieceType = Constants.HideMiniGamePieceType.Turn;
                    // An unturned L opens top and left, and its shape is pinned to the top-left
                    // corner at a fixed size.
                    gridPieces[x, y].top = true;
                    gridPieces[x, y].left = true;
                    gridPieces[x, y].shapeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(79, 79);
                    gridPieces[x, y].shapeImage.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                    gridPieces[x, y].shapeImage.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                    gridPieces[x, y].shapeImage.GetComponent<RectTransform>().pivot = new Vector2(0, 1);

                    RotateSquareWithoutInput(UnityEngine.Random.Range(0, 4), gridPieces[x, y].GetComponent<RectTransform>(), gridPieces[x, y]);
                }
            }

            CreateRightPath(tmpX, tmpY, x, y);
        }
    }

    /// <summary>
    /// Gives every cell still of type None a random straight or turn with a random rotation,
    /// visiting cells row by row, so path pieces, start and goal are untouched.
    /// </summary>
    private void FillRest()
    {
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0;j < cols; j++)
            {
                if(gridPieces[i, j].hideMiniGamePieceType == Constants.HideMiniGamePieceType.None)
                {
                    Constants.HideMiniGamePieceType pickedType = pieceTypes[UnityEngine.Random.Range(0, pieceTypes.Count)];

                    if(pickedType == Constants.HideMiniGamePieceType.Straight) {
                        gridPieces[i, j].shapeImage.sprite = straightImage;
                        gridPieces[i, j].hideMiniGamePieceType = Constants.HideMiniGamePieceType.Straight;
                        gridPieces[i, j].shapeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(7.81f, gridPieces[i, j].shapeImage.GetComponent<RectTransform>().sizeDelta.y);

                        gridPieces[i, j].bottom = true;
                        gridPieces[i, j].top = true;

                        RotateSquareWithoutInput(UnityEngine.Random.Range(0, 4), gridPieces[i, j].GetComponent<RectTransform>(), gridPieces[i, j]);
                    } else if (pickedType == Constants.HideMiniGamePieceType.Turn) {
                        gridPieces[i, j].shapeImage.sprite = lshapeImage;
                        gridPieces[i, j].hideMiniGamePieceType = Constants.HideMiniGamePieceType.Turn;
                        gridPieces[i, j].top = true;
                        gridPieces[i, j].left = true;
                        RectTransform rectTransform = gridPieces[i, j].shapeImage.GetComponent<RectTransform>();
                        rectTransform.sizeDelta = new Vector2(79, 79);
                        rectTransform.anchorMax = new Vector2(0, 1);
                        rectTransform.anchorMin = new Vector2(0, 1);
                        rectTransform.pivot = new Vector2(0, 1);

                        RotateSquareWithoutInput(UnityEngine.Random.Range(0, 4), gridPieces[i, j].GetComponent<RectTransform>(), gridPieces[i, j]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies quarter turns instantly, then connects the piece if it now fits. Each Rotate(0,0,90)
    /// turns counterclockwise, so the side that faced right now faces top, top faces left, left
    /// faces bottom, and bottom faces right. An L open at top and left is open at left and bottom
    /// after one turn.
    /// </summary>
    private void RotateSquareWithoutInput(int rotateTimes, RectTransform rectTransform, SquareHide squareHide)
    {
        for (int i = 0; i < rotateTimes; i++)
        {
            rectTransform.Rotate(0, 0, 90);

            bool tmpTop = squareHide.top;
            bool tmpBottom = squareHide.bottom;
            bool tmpLeft = squareHide.left;
            bool tmpRight = squareHide.right;

            squareHide.top = tmpRight;
            squareHide.left = tmpTop;
            squareHide.bottom = tmpLeft;
            squareHide.right = tmpBottom;
        }

        int x = -1;
        int y = -1;

        // Finds the piece's cell by reference. If the piece is not in the grid, x and y stay -1
        // and no connection is checked.
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                if(gridPieces[i, j] == squareHide)
                {
                    x = i;
                    y = j;
                    break;
                }
            }
        }

        if(x != -1 && y != -1) {
            bool result = false;

            // A side connects only when the neighbour there is active and opens back toward this
            // piece. The start counts on the left and bottom checks by type alone, since it is the
            // bottom-left cell and only those checks can face it.
            if (squareHide.top)
            {
                if(x - 1 >= 0 && gridPieces[x - 1, y].active)
                {
                    if (gridPieces[x - 1, y].bottom)
                    {
                        squareHide.active = true;

                        result = true;
                    }
                }
            }

            if (squareHide.left)
            {
                if (y - 1 >= 0 )
                {
                    if (gridPieces[x, y - 1].active && gridPieces[x, y - 1].right || gridPieces[x, y - 1].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Start)
                    {
                        squareHide.active = true;

                        result = true;
                    }
                }
            }

            if (squareHide.right)
            {
                if (y + 1 < cols)
                {
                    if (gridPieces[x, y + 1].active)
                    {
                        if (gridPieces[x, y + 1].left)
                        {
                            squareHide.active = true;

                            result = true;
                        }
                    }
                }
            }

            if (squareHide.bottom)
            {
                if (x + 1 < rows)
                {
                    if (gridPieces[x + 1, y].active && gridPieces[x + 1, y].top || gridPieces[x + 1, y].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Start)
                    {
                        squareHide.active = true;

                        result = true;
                    }
                }
            }

            // Once connected, the piece shows its activated sprite, and ActivateOthers spreads
            // activation onward.
            if (result)
            {
                if(squareHide.hideMiniGamePieceType == Constants.HideMiniGamePieceType.Straight) {
                    squareHide.shapeImage.sprite = straightActivatedImage;
                } else if(squareHide.hideMiniGamePieceType == Constants.HideMiniGamePieceType.Turn) {
                    squareHide.shapeImage.sprite = lshapeActivatedImage;
                }
                ActivateOthers(x, y, squareHide);
            }
        }
    }

    /// <summary>
    /// Animates one quarter turn, then updates connections. A clone of the piece is placed on the
    /// canvas at the same position and size and turned to +90 degrees over 0.2 seconds. Meanwhile
    /// the real piece's shape is hidden and its background made transparent. At the end the real
    /// piece jumps to the target angle and is shown again, and the clone is destroyed. Open sides
    /// are remapped only afterwards, so checks during those 0.2 seconds see the old orientation.
    /// </summary>
    private IEnumerator playRotationAnimation(RectTransform rectTransform, SquareHide squareHide, int x, int y)
    {
        Quaternion startRotation = rectTransform.rotation;
        Quaternion targetRotation = rectTransform.rotation * Quaternion.Euler(0, 0, 90);

        var tmpSquareHide = Instantiate(squareHide.gameObject, canvas.transform);
        RectTransform tmpSquareHideRectTransform = tmpSquareHide.GetComponent<RectTransform>();
        RectTransform SquareHideRectTransform = squareHide.GetComponent<RectTransform>();

        tmpSquareHideRectTransform.sizeDelta = SquareHideRectTransform.sizeDelta;
        tmpSquareHideRectTransform.position = SquareHideRectTransform.position;

        squareHide.shapeImage.gameObject.SetActive(false);

        Color color = squareHide.selfImage.color;
        color.a = 0;
        squareHide.selfImage.color = color;

        float rotationTime = rotationSpeed;
        float elapsedTime = 0f;

        float totalRotationTime = 0.2f;

        // Blocks further rotations of this piece until the animation ends, since RotateSquare
        // checks this flag.
        squareHide.rotating = true;

        while (elapsedTime < totalRotationTime)
        {
            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedTime / totalRotationTime);

            tmpSquareHideRectTransform.rotation = Quaternion.Lerp(startRotation, targetRotation, t);
            float rotationAmount = rotationTime * Time.deltaTime;
            tmpSquareHideRectTransform.Rotate(0, 0, rotationAmount);

            yield return null;
        }

        if (startRotation != targetRotation)
        {
            tmpSquareHideRectTransform.rotation = targetRotation;
        }

        SquareHideRectTransform.rotation = targetRotation;
        squareHide.rotating = false;
        squareHide.shapeImage.gameObject.SetActive(true);
        // The background returns fully opaque, whatever its alpha was before.
        color.a = 1f;
        squareHide.selfImage.color = color;

        Destroy(tmpSquareHide);

        bool tmpTop = squareHide.top;
        bool tmpBottom = squareHide.bottom;
        bool tmpLeft = squareHide.left;
        bool tmpRight = squareHide.right;

        // Same counterclockwise remap as in RotateSquareWithoutInput.
        squareHide.top = tmpRight;
        squareHide.left = tmpTop;
        squareHide.bottom = tmpLeft;
        squareHide.right = tmpBottom;

        // Activation is withdrawn first, from this piece and from pieces that reached the start
        // only through it, so the checks below work from what still connects.
        DisableOthers(x, y, squareHide, new List<(int, int)>());

        // The same four neighbour checks as in RotateSquareWithoutInput decide whether the new
        // orientation connects this piece, and a connection spreads through ActivateOthers.
        bool result = false;

        if (squareHide.top)
        {
            if (x - 1 >= 0 && gridPieces[x - 1, y].active)
            {
                if (gridPieces[x - 1, y].bottom)
                {
                    squareHide.active = true;

                    result = true;
                }
            }
        }

        if (squareHide.left)
        {
            if (y - 1 >= 0)
            {
                if (gridPieces[x, y - 1].active && gridPieces[x, y - 1].right || gridPieces[x, y - 1].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Start)
                {
                    squareHide.active = true;

                    result = true;
                }
            }
        }

        if (squareHide.right)
        {

            if (y + 1 < cols)
            {
                if (gridPieces[x, y + 1].active)
                {
                    if (gridPieces[x, y + 1].left)
                    {
                        squareHide.active = true;

                        result = true;
                    }
                }
            }
        }

        if (squareHide.bottom)
        {
            if (x + 1 < rows)
            {
                if (gridPieces[x + 1, y].active && gridPieces[x + 1, y].top || gridPieces[x + 1, y].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Start)
                {
                    squareHide.active = true;

                    result = true;
                }
            }
        }

        if (result)
        {
            if (squareHide.hideMiniGamePieceType == Constants.HideMiniGamePieceType.Straight)
            {
                squareHide.shapeImage.sprite = straightActivatedImage;
            }
            else if (squareHide.hideMiniGamePieceType == Constants.HideMiniGamePieceType.Turn)
            {
                squareHide.shapeImage.sprite = lshapeActivatedImage;
            }
            ActivateOthers(x, y, squareHide);
        }
    }

    /// <summary>
    /// Entry point for clicks. It finds the piece's cell by reference and starts the rotation
    /// animation. A piece not found in the grid, or one already rotating, makes the click do
    /// nothing.
    /// </summary>
    public void RotateSquare(SquareHide squareHide)
    {
        int x = -1;
        int y = -1;

        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                if (gridPieces[i, j] == squareHide)
                {
                    x = i;
                    y = j;
                    break;
                }
            }
        }

        if (x != -1 && y != -1)
        {
            RectTransform rectTransform = gridPieces[x, y].GetComponent<RectTransform>();
            
            if (!squareHide.rotating)
            {
                StartCoroutine(playRotationAnimation(rectTransform, squareHide, x, y));
            }
        }
    }

    /// <summary>
    /// Fades the goal's shape color to red over 1.5 seconds, then gathers resources and destroys
    /// the whole puzzle object.
    /// </summary>
    private IEnumerator EndAnimation(SquareHide end)
    {
        if (ending) // the goal is reached once, however many pieces lead to it
        {
            yield break;
        }
        ending = true;
        float transitionDuration = 1.5f;

        Color targetColor = Color.red;
        Color startColor = end.shapeImage.color;
        float elapsedTime = 0f;

        while (elapsedTime < transitionDuration)
        {
            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedTime / transitionDuration);

            end.shapeImage.color = Color.Lerp(startColor, targetColor, t);

            yield return null;
        }

        baseResourceSpawnPointManager.GatherResources();
        Destroy(gameObject);
    }

    /// <summary>
    /// Depth-first spread from an active piece. On each open side, a neighbour that opens back and
    /// is not yet active is activated, given its activated sprite, and expanded in turn. The
    /// not-yet-active test ends the recursion, because a piece activated once is never expanded
    /// again. A neighbour that fails the test but is the Goal starts EndAnimation, so the goal
    /// needs only this piece's side open toward it.
    /// </summary>
    private void ActivateOthers(int x, int y, SquareHide squareHide)
    {
        if (squareHide.top)
        {
            if(x - 1 >= 0 && gridPieces[x - 1, y].bottom && !gridPieces[x - 1, y].active)
            {
                gridPieces[x - 1, y].active = true;

                if (gridPieces[x - 1, y].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Straight) {
                    gridPieces[x - 1, y].shapeImage.sprite = straightActivatedImage;
                } else if (gridPieces[x - 1, y].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Turn) {
                    gridPieces[x - 1, y].shapeImage.sprite = lshapeActivatedImage;
                }

                ActivateOthers(x - 1, y, gridPieces[x - 1, y]);
            } else if (x - 1 >= 0 && gridPieces[x - 1, y].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Goal) {
                StartCoroutine(EndAnimation(gridPieces[x - 1, y]));
            }
        }

        if (squareHide.left )
        {
            if (y - 1 >= 0 && gridPieces[x, y - 1].right && !gridPieces[x, y - 1].active)
            {
                gridPieces[x, y - 1].active = true;

                if (gridPieces[x, y - 1].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Straight) {
                    gridPieces[x, y - 1].shapeImage.sprite = straightActivatedImage;
                } else if (gridPieces[x, y - 1].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Turn) {
                    gridPieces[x, y - 1].shapeImage.sprite = lshapeActivatedImage;
                }

                ActivateOthers(x, y - 1, gridPieces[x, y - 1]);
            } else if (y - 1 >= 0 && gridPieces[x, y - 1].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Goal) {
                StartCoroutine(EndAnimation(gridPieces[x, y - 1]));
            }
        }

        if (squareHide.right)
        {
            if (y + 1 < cols && gridPieces[x, y + 1].left && !gridPieces[x, y + 1].active)
            {
                gridPieces[x, y + 1].active = true;

                if (gridPieces[x, y + 1].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Straight) {
                    gridPieces[x, y + 1].shapeImage.sprite = straightActivatedImage;
                } else if (gridPieces[x, y + 1].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Turn) {
                    gridPieces[x, y + 1].shapeImage.sprite = lshapeActivatedImage;
                }

                ActivateOthers(x, y + 1, gridPieces[x, y + 1]);
            } else if (y + 1 < cols && gridPieces[x, y + 1].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Goal) {
                StartCoroutine(EndAnimation(gridPieces[x, y + 1]));
            }
        }

        if (squareHide.bottom)
        {
            if (x + 1 < rows && gridPieces[x + 1, y].top && !gridPieces[x + 1, y].active)
            {
                gridPieces[x + 1, y].active = true;

                if(gridPieces[x + 1, y].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Straight) {
                    gridPieces[x + 1, y].shapeImage.sprite = straightActivatedImage;
                } else if (gridPieces[x + 1, y].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Turn) {
                    gridPieces[x + 1, y].shapeImage.sprite = lshapeActivatedImage;
                }

                ActivateOthers(x + 1, y, gridPieces[x + 1, y]);
            } else if (x + 1 < rows && gridPieces[x + 1, y].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Goal) {
                StartCoroutine(EndAnimation(gridPieces[x + 1, y]));
            }
        }
    }

    /// <summary>
    /// Returns whether the piece at (x, y) still reaches Start through active pieces with facing
    /// open sides, and deactivates it when it does not. history holds every cell already entered
    /// and is shared by all recursive calls, so each cell is walked once per pass and cycles end. A
    /// neighbour is explored when it is active and opens toward this piece, or is Start, even if
    /// this piece's own side is closed. This lets a rotation cut off pieces that depended on it.
    /// </summary>
    private bool DisableOthers(int x, int y, SquareHide squareHide, List<(int, int)> history)
    {
        // Start ends the search with success and is never added to history, so it can be reached
        // from several sides.
        if(squareHide.hideMiniGamePieceType == Constants.HideMiniGamePieceType.Start)
        {
            return true;
        }

        history.Add((x, y));

        // An inactive piece cannot carry a connection, so it returns false without changing
        // anything or exploring further.
        if (squareHide.active)
        {
            bool top = false;
            bool bottom = false;
            bool left = false;
            bool right = false;

            if (x - 1 >= 0 && !history.Contains((x - 1, y)))
            {
                if (gridPieces[x - 1, y].bottom && gridPieces[x - 1, y].active || gridPieces[x - 1, y].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Start)
                {
                    if (DisableOthers(x - 1, y, gridPieces[x - 1, y], history))
                    {
                        if (squareHide.top)
                        {
                            top = true;
                        }
                    }
                }
            }

            if (y - 1 >= 0 && !history.Contains((x, y - 1)))
            {
                if (gridPieces[x, y - 1].right && gridPieces[x, y - 1].active || gridPieces[x, y - 1].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Start)
                {
                    if (DisableOthers(x, y - 1, gridPieces[x, y - 1], history))
                    {

                        if (squareHide.left)
                        {
                            left = true;
                        }
                    }
                }
            }

            if (y + 1 < cols && !history.Contains((x, y + 1)))
            {
                if (gridPieces[x, y + 1].left && gridPieces[x, y + 1].active || gridPieces[x, y + 1].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Start)
                {
                    if (DisableOthers(x, y + 1, gridPieces[x, y + 1], history))
                    {
                        if (squareHide.right)
                        {
                            right = true;
                        }
                    }
                }
            }

            if (x + 1 < rows && !history.Contains((x + 1, y)))
            {
                if (gridPieces[x + 1, y].top && gridPieces[x + 1, y].active || gridPieces[x + 1, y].hideMiniGamePieceType == Constants.HideMiniGamePieceType.Start)
                {
                    if (DisableOthers(x + 1, y, gridPieces[x + 1, y], history))
                    {
                        if (squareHide.bottom)
                        {
                            bottom = true;
                        }
                    }
                }
            }

            // No open side of this piece led to a neighbour that reached Start. For example, a
            // vertical straight just above Start that is turned horizontal still finds Start
            // below, but its bottom is closed now, so it is deactivated. The piece above it,
            // explored first with this cell already in history, loses its route too unless it has
            // another.
            if (!top && !bottom && !left && !right)
            {
                squareHide.active = false;

                if (squareHide.hideMiniGamePieceType == Constants.HideMiniGamePieceType.Straight)
                {
                    squareHide.shapeImage.sprite = straightImage;
                }
                else if (squareHide.hideMiniGamePieceType == Constants.HideMiniGamePieceType.Turn)
                {
                    squareHide.shapeImage.sprite = lshapeImage;
                }
                    return false;
            }
            else
            {
                 return true;
            }
        }
        else
        {
            return false;
        }
    }
}
