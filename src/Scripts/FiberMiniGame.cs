/*
 * Runs a timing mini-game: a marker circles a ring, and the player must press an input while the
 * marker overlaps each square placed on that ring. Start picks the square count from the player's
 * gathering skill and spawns the squares, Update moves the marker, and the input handler scores
 * each press. A hit darkens that square so it cannot score twice, and a miss restores every square
 * and clears the score. Hitting all squares gathers resources and destroys this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class FiberMiniGame : MonoBehaviour
{
    [SerializeField] private RectTransform line;
    [SerializeField] private GameObject square;
    [SerializeField] private Transform circleTransform;
    [SerializeField] private InputActionReference playerAction;

    /// <summary>
    /// One entry per spawned square: its ring position, its hit distance of width/√2 (a 40-wide
    /// square gives about 28.3), and its image, whose color shows whether it has been scored.
    /// </summary>
    private List<(Vector2, double, Image)> squarePositions = new List<(Vector2, double, Image)>();

    private float squareWidth;
    private float radius = 126f;

    /// <summary>
    /// Radians per second of game time, so at 8 the marker goes round about 1.27 times a second.
    /// </summary>
    private float speed = 8f;

    private int currentPoints = 0;

    private int requiredPoints = 3;

    private Color baseColor;

    public BaseResourceSpawnPointManager baseResourceSpawnPointManager;

    void Start()
    {
        Player player = FindObjectOfType<Player>();

        if (player)
        {
            // Stays 3 when no player is found or no level matches, and the same count sets how
            // many squares spawn, so every square must be hit.
            if(player.gatheringSkillLevel == Constants.SkillLevel.Inexperienced)
            {
                requiredPoints = 3;
            }
            else if(player.gatheringSkillLevel == Constants.SkillLevel.Proficient)
            {
                requiredPoints = 2;
            }
            else if(player.gatheringSkillLevel == Constants.SkillLevel.Masterful)
            {
                requiredPoints = 1;
            } 
        }
        else
        {
            Debug.LogError("player not found");
        }

        spawnSquares(requiredPoints);
    }

    void Update()
    {
        float angle = Time.time * speed;

        float x = radius * Mathf.Cos(angle);
        float y = radius * Mathf.Sin(angle);

        line.anchoredPosition = new Vector2(x, y);

        // Perpendicular turns the radius vector a quarter turn counterclockwise, so its angle lays
        // the marker along the tangent. At t=0 the marker sits at (126, 0), giving (0, 126) and 90
        // degrees.
        Vector2 perpendicularDirection = Vector2.Perpendicular(line.anchoredPosition);

        float angleToCenter = Mathf.Atan2(perpendicularDirection.y, perpendicularDirection.x) * Mathf.Rad2Deg;

        Quaternion rotationToCenter = Quaternion.Euler(0f, 0f, angleToCenter);
        line.transform.rotation = rotationToCenter;
    }

    void OnEnable()
    {
        playerAction.action.performed += HandlePlayerInput;
        playerAction.action.Enable();
    }

    private void HandlePlayerInput(InputAction.CallbackContext context)
    {
        bool addedPoints = false;

        for (int i = 0; i < squarePositions.Count; i++)
        {
            // A hit needs the marker within the square's distance and the square still at the base
            // color. Only the first such square scores per press, and a press on a scored square
            // counts as a miss.
            if(Vector2.Distance(line.anchoredPosition, squarePositions[i].Item1) <= squarePositions[i].Item2 && squarePositions[i].Item3.color == baseColor) {
                addedPoints = true;
                squarePositions[i].Item3.color = squarePositions[i].Item3.color * 0.6f;
                currentPoints++;
                break;
            }
        }

        if (!addedPoints)
        {
            for (int i = 0;i < squarePositions.Count; i++)
            {
                squarePositions[i].Item3.color = baseColor;
            }

            currentPoints = 0;
        } 

        if(currentPoints == requiredPoints)
        {
            baseResourceSpawnPointManager.GatherResources();
            Destroy(gameObject);
        }
    }

    void OnDisable()
    {
        playerAction.action.performed -= HandlePlayerInput;
        playerAction.action.Disable();
    }

    private void spawnSquares(int squareCount)
    {
        for(int i = 0;i < squareCount; i++)
        {
            GameObject square = Instantiate(this.square, circleTransform);
            RectTransform rectTransformSquare = square.GetComponent<RectTransform>();

            // The angle is drawn between 0 and radius in radians, so it can wrap several times
            // around the circle before cosine and sine place the square.
            float angle = UnityEngine.Random.Range(0f, radius);

            float x = radius * Mathf.Cos(angle);
            float y = radius * Mathf.Sin(angle);

            bool unique = false;

            while(!unique) {
                if(squarePositions.Count == 0)
                {
                    unique = true;
                    break;
                }

                bool result = true;

                // A candidate is rejected when its center is within one square width of any
                // earlier square, and new angles are drawn until none is that close.
                for(int j = 0;j < squarePositions.Count; j++)
                {
                    if(Vector2.Distance(new Vector2(x, y), squarePositions[j].Item1) <= rectTransformSquare.rect.width)
                    {
                        result = false;
                        break;
                    }
                }

                if (result)
                {
                    unique = true;
                    break;
                }

                angle = UnityEngine.Random.Range(0f, radius);

                x = radius * Mathf.Cos(angle);
                y = radius * Mathf.Sin(angle);
            }

            rectTransformSquare.anchoredPosition = new Vector2(x, y);

            Vector2 perpendicularDirection = Vector2.Perpendicular(rectTransformSquare.anchoredPosition);

            float angleToCenter = Mathf.Atan2(perpendicularDirection.y, perpendicularDirection.x) * Mathf.Rad2Deg;

            Quaternion rotationToCenter = Quaternion.Euler(0f, 0f, angleToCenter);
            rectTransformSquare.transform.rotation = rotationToCenter;

            Image image = square.GetComponent<Image>();
            // Overwritten for each square, so it ends as the last spawned image's color, the value
            // that the hit test and the reset compare against.
            baseColor = image.color;

            squarePositions.Add((rectTransformSquare.anchoredPosition, Math.Sqrt(Math.Pow(rectTransformSquare.rect.width, 2) / 2), image));
        }

    }
}
