/*
 * Runs a chiseling minigame with up to three chisels stacked vertically. A hammer image trails the
 * mouse or virtual cursor, and each press of playerAction scores the chisel it overlaps by how
 * much of the smaller circle the two cover. Chisels must be finished in order: reaching
 * requiredHits on one spawns the next, and a crack over each chisel grows with its score. Start
 * picks requiredHits from the player's skill and launches the MoveHammer coroutine, and
 * HandlePlayerInput scores presses through OverlapArea and ChangeCrackHeight. Finishing all three
 * calls GatherResources and destroys the minigame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using TMPro;
using System;

public class StoneMiniGame : MonoBehaviour
{
    private RectTransform virtualMousePos;
    private InputDeviceManager inputDeviceManager;
    [SerializeField] private RectTransform hammer;
    [SerializeField] private InputActionReference mousePosition;
    [SerializeField] private InputActionReference playerAction;
    [SerializeField] private RectTransform chisel1;
    [SerializeField] private RectTransform chisel2;
    [SerializeField] private RectTransform chisel3;
    [SerializeField] private GameObject crack;
    [SerializeField] private GameObject chisel;
    private GameObject mainCanvasGameObject;
    private Canvas mainCanvas;
    private RectTransform canvasRect;
    private Camera mainCamera;
    /// <summary>
    /// This is the score each chisel must reach. The per-chisel scores are floats because a press
    /// can add a fraction of a hit.
    /// </summary>
    private int requiredHits = 3;
    private float currentHitChisel1 = 0;
    private float currentHitChisel2 = 0;
    private float currentHitChisel3 = 0;

    private float chiselRadius;
    private float hammerRadius;

    private Vector2 velocity = Vector2.zero;

    /// <summary>
    /// Crack images over each chisel, each created on that chisel's first scoring press.
    /// </summary>
    private RectTransform crack1, crack2, crack3;


    public BaseResourceSpawnPointManager baseResourceSpawnPointManager;
    // Start is called before the first frame update
    void Start()
    {
        GameObject chiselGameObject1 = Instantiate(chisel, transform);
        chisel1 = chiselGameObject1.GetComponent<RectTransform>();
        // Only the first chisel exists at start; the others appear at y -67 and -201 as the
        // previous one is finished.
        chisel1.anchoredPosition = new Vector2(0, 67);

        // Hammer and chisel are treated as circles with a radius of half their width. All chisels
        // share chiselRadius because they come from one prefab.
        chiselRadius = chisel1.rect.width / 2;
        hammerRadius = hammer.rect.width / 2;

        mainCanvasGameObject = GameObject.Find("MainCanvas");
        if (mainCanvasGameObject)
        {
            mainCanvas = mainCanvasGameObject.GetComponent<Canvas>();
            if (!mainCanvas)
            {
                Debug.LogError("mainCanvas not found");
            }
            canvasRect = mainCanvas.GetComponent<RectTransform>();
            if (!canvasRect)
            {
                Debug.LogError("canvasRect not found");
            }
        }
      
        inputDeviceManager = FindObjectOfType<InputDeviceManager>();
        if (!inputDeviceManager)
        {
            Debug.LogError("inputDeviceManager not found");
        }

        VirtualMouseInput virtualMouseInput = FindObjectOfType<VirtualMouseInput>();
        if (!virtualMouseInput)
        {
            Debug.LogError("Didnt find virtualMouseInput");
        }

        // The virtual cursor's position is read from the RectTransform of its Image and is used
        // whenever the current device is not mouse and keyboard.
        Image virtualMouseInputImage = virtualMouseInput.GetComponentInChildren<Image>();

        if (!virtualMouseInputImage)
        {
            Debug.LogError("Didnt find virtualMouseInput cursor");
        }

        RectTransform rectTransform = virtualMouseInputImage.gameObject.GetComponent<RectTransform>();
        if (!rectTransform)
        {
            Debug.LogError("Didnt find virtualMouseInput cursor rectTransform");
        }

        virtualMousePos = rectTransform;

        mainCamera = FindObjectOfType<Camera>();
        if (!mainCamera)
        {
            Debug.LogError("mainCamera not found");
        }

        Player player = FindObjectOfType<Player>();
        if (player)
        {
            // Skill level maps to 3, 2 or 1 required hits, and other levels keep the default of 3.
            if (player.gatheringSkillLevel == Constants.SkillLevel.Inexperienced)
            {
                requiredHits = 3;
            }
            else if (player.gatheringSkillLevel == Constants.SkillLevel.Proficient)
            {
                requiredHits = 2;
            }
            else if (player.gatheringSkillLevel == Constants.SkillLevel.Masterful)
            {
                requiredHits = 1;
            }
        }
        else
        {
            Debug.LogError("player not found");
        }

        

        StartCoroutine(MoveHammer());
    }

    IEnumerator MoveHammer()
    {
        // Waits half a second, then places the hammer at the raw pointer position before following
        // the pointer each frame.
        yield return new WaitForSeconds(0.5f);
        if (inputDeviceManager.CurrentGameDevice == Constants.GameDevice.MouseKeyboard)
        {
            hammer.anchoredPosition = mousePosition.action.ReadValue<Vector2>();
        }
        else
        {
            hammer.anchoredPosition = virtualMousePos.position;
        }
        while (true)
        {
            Vector2 mousePos;

            if (inputDeviceManager.CurrentGameDevice == Constants.GameDevice.MouseKeyboard)
            {
                mousePos = mousePosition.action.ReadValue<Vector2>();
            }
            else
            {
                mousePos = virtualMousePos.position;
            }


            Vector2 mousePosInCanvas;
            // Converts the screen position into canvasRect's local space with no camera, as for a
            // screen-space overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, mousePos, null, out mousePosInCanvas);

            // At 50 units or more from the pointer, the hammer eases toward it by 2 × deltaTime of
            // the gap per frame (about 3% at 60 fps). Within 50, it takes the unit direction
            // toward the pointer once and slides that way at 450 units per second until it is 50
            // away again, which resets velocity.
            if (Vector2.Distance(hammer.anchoredPosition, mousePosInCanvas) >= 50)
            {
                velocity = Vector2.zero;
                hammer.anchoredPosition = Vector2.Lerp(hammer.anchoredPosition, mousePosInCanvas, Time.deltaTime * 2f);
            }
            else if (velocity == Vector2.zero)
            {
                velocity = (mousePosInCanvas - hammer.anchoredPosition).normalized;
            }
            else
            {
                hammer.anchoredPosition += velocity * Time.deltaTime * 450;
            }


            yield return null;
        }
    }

    /// <summary>
    /// Returns the percentage of the smaller circle lying inside the other. The result is 0 with no
    /// contact and 100 when one circle contains the other; otherwise it is the lens area over the
    /// smaller circle's area, clamped to 0–100. A distance of 0 always ends in the containment
    /// branch, so the later division by 2 × distance never sees zero.
    /// </summary>
    float OverlapArea(Vector2 c1, Vector2 c2, float r1, float r2)
    {
        // Calculate the distance between the centers of the circles

        float distance = Mathf.Sqrt(Mathf.Pow(c2.x - c1.x, 2) + Mathf.Pow(c2.y - c1.y, 2));

        // If the distance is greater than the sum of the radii, there is no overlap

        if (distance > r1 + r2) return 0f;

        // If one circle is contained within the other, return 100% overlap

        if (distance <= Mathf.Abs(r1 - r2) && distance + Mathf.Min(r1, r2) <= Mathf.Max(r1, r2)) return 100f;

        // Calculate the intersection area of the two circles

        float a = (Mathf.Pow(r1, 2) - Mathf.Pow(r2, 2) + Mathf.Pow(distance, 2)) / (2 * distance);
        // The lens area is two circular sectors (r² times the acos half-angle) minus twice the
        // triangle with sides r1, r2 and distance, whose area comes from Heron's formula with
        // semi-perimeter s. For example, r1 = r2 = 50 and distance 50 give a = 25, sectors 2 ×
        // 2618 and triangles 2 × 1083, so the lens is about 3071 of 7854, or about 39%.
        float s = (r1 + r2 + distance) / 2;
        float intersectionArea = r1 * r1 * Mathf.Acos(a / r1) + r2 * r2 * Mathf.Acos((distance - a) / r2) - 2 * Mathf.Sqrt(s * (s - r1) * (s - r2) * (s - distance));

        // Calculate the area of the smaller circle

        float smallerCircleArea = Mathf.PI * Mathf.Pow(Mathf.Min(r1, r2), 2);

        // Calculate the percentage overlap

        return Mathf.Clamp((intersectionArea / smallerCircleArea) * 100, 0f, 100f);
    }


    private void OnEnable()
    {
        playerAction.action.performed += HandlePlayerInput;
        playerAction.action.Enable();
    }

    private void HandlePlayerInput(InputAction.CallbackContext context)
    {
        // While chisel1's score is at most requiredHits, any press that overlaps it is spent on
        // chisel1. The chisel2 and chisel3 branches therefore run only when chisel1 is not touched
        // or its score has passed requiredHits.
        float percentageOverlap = OverlapArea(hammer.anchoredPosition, chisel1.anchoredPosition, hammerRadius, chiselRadius);
        if (percentageOverlap != 0 && currentHitChisel1 <= requiredHits)
        {
            // A press adds the overlap fraction, so full coverage counts as one hit and 39% as
            // 0.39. A score within 0.2 of requiredHits snaps to it: with requiredHits 2, 1.0 +
            // 0.85 = 1.85 becomes 2.
            currentHitChisel1 += 1 * percentageOverlap / 100;
            if (Math.Abs(requiredHits - currentHitChisel1) < 0.2f)
            {
                currentHitChisel1 = requiredHits;
            }
            if (crack1 == null)
            {
                GameObject crackGameObject = Instantiate(crack, transform);
                crack1 = crackGameObject.GetComponent<RectTransform>();
                // The crack is anchored at the chisel's top edge, half its height above the
                // centre.
                crack1.anchoredPosition = chisel1.anchoredPosition + new Vector2(0, chisel1.rect.height / 2);
                ChangeCrackHeight(currentHitChisel1, crack1);
            }
            else
            {
                ChangeCrackHeight(currentHitChisel1, crack1);
            }



            // Finishing chisel1 spawns chisel2 once, and the null check stops further presses from
            // duplicating it.
            if (currentHitChisel1 >= requiredHits && chisel2 == null)
            {
                GameObject chiselGameObject2 = Instantiate(chisel, transform);
                chisel2 = chiselGameObject2.GetComponent<RectTransform>();
                chisel2.anchoredPosition = new Vector2(0, -67);
            }
        }
        else
        {

            if (chisel2)
            {
                percentageOverlap = OverlapArea(hammer.anchoredPosition, chisel2.anchoredPosition, hammerRadius, chiselRadius);
            }
            else
            {
                percentageOverlap = 0;
            }
            
            // Chisel2 scores only after chisel1 is finished, using the same fraction, snapping and
            // crack rules.
            if (percentageOverlap != 0 && currentHitChisel2 <= requiredHits && currentHitChisel1 >= requiredHits)
            {
                currentHitChisel2 += 1 * percentageOverlap / 100;
                if (Math.Abs(requiredHits - currentHitChisel2) < 0.2f)
                {
                    currentHitChisel2 = requiredHits;
                }

                if (crack2 == null)
                {
                    GameObject crackGameObject = Instantiate(crack, transform);
                    crack2 = crackGameObject.GetComponent<RectTransform>();
                    crack2.anchoredPosition = chisel2.anchoredPosition + new Vector2(0, chisel2.rect.height / 2);
                    ChangeCrackHeight(currentHitChisel2, crack2);
                }
                else
                {
                    ChangeCrackHeight(currentHitChisel2, crack2);
                }

                // Chisel3 is spawned once, when both earlier chisels are finished.
                if (currentHitChisel1 >= requiredHits && currentHitChisel2 >= requiredHits && chisel3 == null)
                {
                    GameObject chiselGameObject3 = Instantiate(chisel, transform);
                    chisel3 = chiselGameObject3.GetComponent<RectTransform>();
                    chisel3.anchoredPosition = new Vector2(0, -201);
                }
            }
            else
            {

                if (chisel3)
                {
                    percentageOverlap = OverlapArea(hammer.anchoredPosition, chisel3.anchoredPosition, hammerRadius, chiselRadius);
                }
                else
                {
                    percentageOverlap = 0;
                }

                if (percentageOverlap != 0 && currentHitChisel3 <= requiredHits && currentHitChisel1 >= requiredHits && currentHitChisel2 >= requiredHits)
                {
                    currentHitChisel3 += 1 * percentageOverlap / 100;
                    if (Math.Abs(requiredHits - currentHitChisel3) < 0.2f)
                    {
                        currentHitChisel3 = requiredHits;
                    }

                    if (crack3 == null)
                    {
                        GameObject crackGameObject = Instantiate(crack, transform);
                        crack3 = crackGameObject.GetComponent<RectTransform>();
                        crack3.anchoredPosition = chisel3.anchoredPosition + new Vector2(0, chisel3.rect.height / 2);
                        ChangeCrackHeight(currentHitChisel3, crack3);
                    }
                    else
                    {
                        ChangeCrackHeight(currentHitChisel3, crack3);
                    }
                }
                
            }
        }

        // This check runs after every press, hit or miss, and ends the minigame once all three
        // scores reach requiredHits.
        if (currentHitChisel1 >= requiredHits && currentHitChisel2 >= requiredHits && currentHitChisel3 >= requiredHits)
        {
            baseResourceSpawnPointManager.GatherResources();
            Destroy(this.gameObject);
        }

    }


    /// <summary>
    /// Crack height grows linearly to 132 at requiredHits and is capped at 132 above it, while the
    /// width is kept. For example, requiredHits 3 and a score of 1.5 give a height of 66.
    /// </summary>
    private void ChangeCrackHeight(float currentHit, RectTransform rectTransform)
    {
        float height;

        if (currentHit > requiredHits)
        {
            height = 132;
        }
        else
        {
            height = 132f * currentHit / requiredHits;
        }

        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }

    void OnDisable()
    {
        // Detaching the handler means presses made after the object is disabled or destroyed no
        // longer score.
        playerAction.action.performed -= HandlePlayerInput;

    }


}
