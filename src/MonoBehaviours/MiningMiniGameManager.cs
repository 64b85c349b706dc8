/*
 * Runs a timing minigame: Update sweeps Polygon left and right across Rectangle's width, and each
 * press of playerAction checks whether Polygon's x lies inside the current ore rectangle's span.
 * Start sets the number of hits needed from the player's gathering skill and spawns the first ore.
 * Hits count OreCount down and a miss restores it to BaseOreCount, and any press that does not
 * finish the game replaces the ore with a new, randomly placed one. Reaching zero calls
 * GatherResources on baseResourceSpawnPointManager and destroys the minigame.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class MiningMiniGameManager : MonoBehaviour
{
    [SerializeField] private RectTransform Polygon;
    [SerializeField] private RectTransform Rectangle;
    [SerializeField] private GameObject oreRectanglePrefab;
    private bool left = true;
    private float speed = 900f;
    private float RectangleWidth;
    private int BaseOreCount = 3;
    private int OreCount = 3;
    private float oreX1;
    private float oreX2;
    private GameObject currentOre;
    public BaseResourceSpawnPointManager baseResourceSpawnPointManager;
    [SerializeField] private InputActionReference playerAction;
    int currentLevel = 1;

    void Start()
    {
        RectangleWidth = Rectangle.rect.width;
        Player player = FindObjectOfType<Player>();
        if (player)
        {
            // Higher skill needs fewer hits (3, 2 or 1), and any other level keeps the defaults of
            // 3.
            if (player.gatheringSkillLevel == Constants.SkillLevel.Inexperienced)
            {
                OreCount = 3;
                BaseOreCount = 3;
            }
            else if (player.gatheringSkillLevel == Constants.SkillLevel.Proficient)
            {
                OreCount = 2;
                BaseOreCount = 2;
            }
            else if (player.gatheringSkillLevel == Constants.SkillLevel.Masterful)
            {
                OreCount = 1;
                BaseOreCount = 1;
            }
        }
        else
        {
            Debug.LogError("player not found");
        }
        SpawnRectangle();
    }

    private void OnEnable()
    {
        playerAction.action.performed += HandlePlayerInput;
        playerAction.action.Enable();
    }

    private void HandlePlayerInput(InputAction.CallbackContext context)
    {
        // oreX1 and oreX2 are the left and right edges that SpawnRectangle recorded for
        // currentOre.
        if (Polygon.anchoredPosition.x >= oreX1 && Polygon.anchoredPosition.x <= oreX2)
        {
            OreCount--;
            if (OreCount <= 0)
            {
                baseResourceSpawnPointManager.GatherResources();
                Destroy(this.gameObject);
            }
            else
            {
                Destroy(currentOre.gameObject);
                SpawnRectangle();
            }
        }
        else
        {
            OreCount = BaseOreCount;
            Destroy(currentOre.gameObject);
            SpawnRectangle();
        }

    }

    void OnDisable()
    {
        playerAction.action.performed -= HandlePlayerInput;
        playerAction.action.Disable();
    }

    void Update()
    {
        if (left)
        {
            Polygon.anchoredPosition += new Vector2(-speed, 0f) * Time.deltaTime;
        }
        else
        {
            Polygon.anchoredPosition += new Vector2(speed, 0f) * Time.deltaTime;
        }
        // The turn is checked after the step, so Polygon can pass an edge by up to one frame's
        // movement before heading back.
        if (Polygon.anchoredPosition.x <= -RectangleWidth / 2)
        {
            left = false;
        }
        else if (Polygon.anchoredPosition.x >= RectangleWidth / 2)
        {
            left = true;
        }
    }

    private void SpawnRectangle()
    {
        float randomPosition = UnityEngine.Random.Range(-RectangleWidth / 2, RectangleWidth / 2);
        GameObject rectangle = Instantiate(oreRectanglePrefab, transform);
        currentOre = rectangle;
        RectTransform spawnedRectangle = rectangle.GetComponent<RectTransform>();

        if (spawnedRectangle)
        {
            // Each ore is narrower than the prefab by 15 times (hits already landed plus one).
            // With BaseOreCount 3, the first ore loses 15, and after one hit (OreCount 2) the next
            // one loses 30.
            spawnedRectangle.sizeDelta = new Vector2(spawnedRectangle.sizeDelta.x - (BaseOreCount - OreCount + 1) * 15, spawnedRectangle.sizeDelta.y);
            spawnedRectangle.anchoredPosition = new Vector2(randomPosition, 0);
            oreX1 = spawnedRectangle.anchoredPosition.x - spawnedRectangle.rect.width / 2;
            oreX2 = spawnedRectangle.anchoredPosition.x + spawnedRectangle.rect.width / 2;
        }
    }


}
