/*
 * Runs a sawing minigame: Update sweeps Polygon up and down, the first press of playerAction drops
 * a cut image at Polygon's height, and each later press inside the cut's vertical span widens it.
 * Start sets hitNeeded from the player's gathering skill to 4, 3 or 2, counting the placing press.
 * A press outside the span removes the cut and starts over, and the press that brings currentHit
 * to hitNeeded calls GatherResources and destroys the minigame.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class WoodMiniGame : MonoBehaviour
{
    [SerializeField] private RectTransform Polygon;
    [SerializeField] private RectTransform Rectangle;
    [SerializeField] private GameObject cut;
    private bool up = true;
    private float speed = 800f;

    /// <summary>
    /// This is taken from Rectangle's width in Start, and Polygon reverses at ±half of it.
    /// </summary>
    private float RectangleHeight;
    private int hitNeeded = 4;
    private int currentHit = 0;
    private float pointY1;
    private float pointY2;
    private RectTransform cutRectTransform;
    /// <summary>
    /// The cut's target width, computed on its first widening press. A value of 0 means it is not
    /// computed yet, and a miss resets it to 0.
    /// </summary>
    private float maxSize;
    public BaseResourceSpawnPointManager baseResourceSpawnPointManager;

    [SerializeField] private InputActionReference playerAction;

    void Start()
    {
        RectangleHeight = Rectangle.rect.width;
        Player player = FindObjectOfType<Player>();

        if (player)
        {
            if (player.gatheringSkillLevel == Constants.SkillLevel.Inexperienced)
            {
                hitNeeded = 4;
            }
            else if (player.gatheringSkillLevel == Constants.SkillLevel.Proficient)
            {
                hitNeeded = 3;
            }
            else if (player.gatheringSkillLevel == Constants.SkillLevel.Masterful)
            {
                hitNeeded = 2;
            }
        }
        else
        {
            Debug.LogError("player not found");
        }
    }

    private void OnEnable()
    {
        playerAction.action.performed += HandlePlayerInput;
        playerAction.action.Enable();
    }

    private void HandlePlayerInput(InputAction.CallbackContext context)
    {
        if (currentHit == 0)
        {
            GameObject cutGameObject = Instantiate(cut, transform);
            RectTransform rectTransform = cutGameObject.GetComponent<RectTransform>();
            // The cut's x is a linear function of |y| plus 44, so at y 0 it sits at 30 + 44 = 74.
            rectTransform.anchoredPosition = new Vector2(getXCoord(Polygon.anchoredPosition.y) + 44f, Polygon.anchoredPosition.y);
            pointY1 = rectTransform.anchoredPosition.y + rectTransform.rect.height / 2;
            pointY2 = rectTransform.anchoredPosition.y - rectTransform.rect.height / 2;
            cutRectTransform = rectTransform;
            currentHit++;
            return;
        }
        else
        {
            bool successfulHit = false;
            if (Polygon.anchoredPosition.y >= pointY2 && Polygon.anchoredPosition.y <= pointY1)
            {
                if (maxSize == 0)
                {
                    maxSize = getYSize(cutRectTransform.anchoredPosition.x);
                }
                float ySizeDiff = maxSize - cutRectTransform.sizeDelta.x;

                // Each hit closes the remaining gap divided by the hits still needed, so the last
                // hit lands exactly on maxSize. With hitNeeded 4, the widening presses close 1/3
                // of the gap, then 1/2, then all that remains.
                cutRectTransform.sizeDelta += new Vector2(ySizeDiff / (hitNeeded - currentHit), 0);
                currentHit++;
                if (currentHit == hitNeeded)
                {
                    baseResourceSpawnPointManager.GatherResources();
                    Destroy(this.gameObject);
                }
                successfulHit = true;

            }
            if (!successfulHit)
            {
                Destroy(cutRectTransform.gameObject);
                currentHit = 0;
                maxSize = 0;
            }
            return;
        }




    }

    private float getYSize(float x)
    {
        // Linear in |x|: x 74 gives (67830 + 6512) / 255 ≈ 291.5.
        return (67830 + 88f * Math.Abs(x)) / 255;
    }

    private float getXCoord(float x)
    {
        // Linear in |x|: 0 gives 30, and each unit of |x| adds 45/255.
        return (7650f + 45f * Math.Abs(x)) / 255;
    }




    void OnDisable()
    {
        playerAction.action.performed -= HandlePlayerInput;
        playerAction.action.Disable();
    }

    void Update()
    {

        if (up)
        {
            Polygon.anchoredPosition += new Vector2(0f, speed) * Time.deltaTime;
        }
        else
        {
            Polygon.anchoredPosition += new Vector2(0f, -speed) * Time.deltaTime;
        }
        if (Polygon.anchoredPosition.y <= -RectangleHeight / 2)
        {
            up = true;
        }
        else if (Polygon.anchoredPosition.y >= RectangleHeight / 2)
        {
            up = false;
        }
    }
}
