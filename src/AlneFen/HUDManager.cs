/*
 * Drives the in-game HUD: two input actions toggle a pause menu and a control-scheme panel, and
 * public calls spawn notification icons pinned to a world position. Each icon is moved every frame
 * by a coroutine that maps the point onto canvas coordinates, or clamps it to the screen edge when
 * the point is off screen or behind the camera. An icon is destroyed five seconds after it is
 * first seen on screen, or thirty seconds after it was spawned, whichever comes first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class HUDManager : MonoBehaviour
{
    private UIOverlapManager uIOverlapManager;
    [SerializeField] private GameObject HUDControlScheme;
    [SerializeField] private GameObject pauseMenu;
    private GameObject pauseMenuInstance;
    [SerializeField] private InputActionReference pauseButton;
    [SerializeField] private InputActionReference hideControlSchemeButton;
    /// <summary>
    /// Mirrors whether the pause menu instance is shown; ManagePause flips this together with the
    /// menu's active state.
    /// </summary>
    private bool gamePaused = false;

    [SerializeField] private GameObject HUDrefineIcon;
    [SerializeField] private GameObject HUDattackIcon;
    [SerializeField] private GameObject HUDmerchantIcon;
    [SerializeField] private GameObject HUDshipIcon;

    private Canvas mainCanvas;
    private RectTransform mainCavasRectTransform;

    private Camera mainCamera;

    [SerializeField] GameObject Player;

    private void OnEnable()
    {
        // Handlers are attached and the actions enabled here, then removed and disabled in
        // OnDisable, so input stops reaching this component while it is disabled.
        pauseButton.action.performed += ManagePause;
        pauseButton.action.Enable();
        hideControlSchemeButton.action.performed += ManageHideControlScheme;
        hideControlSchemeButton.action.Enable();
    }

    private void OnDisable()
    {
        pauseButton.action.performed -= ManagePause;
        pauseButton.action.Disable();
        hideControlSchemeButton.action.performed -= ManageHideControlScheme;
        hideControlSchemeButton.action.Disable();
    }

    private void ManageHideControlScheme(InputAction.CallbackContext context) // hide and enable pause controls
    {
        if (HUDControlScheme.activeSelf)
        {
            HUDControlScheme.SetActive(false);
        }
        else
        {
            HUDControlScheme.SetActive(true);
        }
    }

    private void ManagePause(InputAction.CallbackContext context)  // enable or disable pause menu
    {
        if (gamePaused)
        {
            pauseMenuInstance.SetActive(false);
            gamePaused = false;
        }
        else
        {
            pauseMenuInstance.SetActive(true);
            gamePaused = true;
        }
    }

    private void Start()
    {
        mainCanvas = gameObject.GetComponent<Canvas>();
        if (!mainCanvas) Debug.LogError("didnt find mainCanvas");

        mainCavasRectTransform = mainCanvas.GetComponent<RectTransform>();

        // Whichever camera is found here is the one used for all world-to-screen projection of
        // icons.
        mainCamera = FindObjectOfType<Camera>();
        if (!mainCamera) Debug.LogError("didnt find mainCamera");

        uIOverlapManager = FindObjectOfType<UIOverlapManager>();
        if (!uIOverlapManager) Debug.LogError("didnt find uIOverlapManager");

        // The pause menu is created once under the canvas and moved to the last sibling so it
        // draws above the canvas's other children; it starts hidden.
        pauseMenuInstance = Instantiate(pauseMenu, mainCanvas.transform);
        pauseMenuInstance.transform.SetAsLastSibling();
        pauseMenuInstance.SetActive(false);
    }

    /* 
        following 4 functions are instantiating notifications with the given position in world 
         */
    public void makeShipHUDnotification(Vector3 position)
    {
        GameObject icon = Instantiate(HUDshipIcon, gameObject.transform);

        // The icon is anchored four world units above the given position.
        StartCoroutine(ShowIcon(icon, position + new Vector3(0, 4, 0)));

    }

    public void makeRefineHUDnotification(Vector3 position)
    {
        GameObject icon = Instantiate(HUDrefineIcon, gameObject.transform);

        StartCoroutine(ShowIcon(icon, position + new Vector3(0, 4, 0)));
    }

    public void makeAttackHUDnotification(Vector3 position)
    {
        GameObject icon = Instantiate(HUDattackIcon, gameObject.transform);

        StartCoroutine(ShowIcon(icon, position + new Vector3(0, 4, 0)));
    }
    public void makeMErchantHUDnotification(Vector3 position)
    {
        GameObject icon = Instantiate(HUDmerchantIcon, gameObject.transform);

        StartCoroutine(ShowIcon(icon, position + new Vector3(0, 4, 0)));

    }
    /* 
        creates the notification to display in the hud
         */
    private IEnumerator ShowIcon(GameObject icon, Vector3 position)
    {

        bool destroying = false; // bool to prevent multiple instances of Destroy()
        RectTransform iconRect = icon.GetComponent<RectTransform>();

        // This thirty-second timer runs whether or not the icon is ever on screen, so an icon that
        // never becomes visible is still removed.
        StartCoroutine(SlowlyDestroy(icon)); // this coroutine destroys the icon after a longer time

        // After either timer destroys the icon, Unity's overloaded null check makes this true and
        // the loop ends.
        while (icon != null)
        {
            Vector3 viewportPosition = mainCamera.WorldToViewportPoint(position); // get the position of the object in viewport and screen relative to the camera
            var width = mainCavasRectTransform.sizeDelta.x;
            var height = mainCavasRectTransform.sizeDelta.y;
            // Converts the 0 to 1 viewport range into coordinates centred on the canvas; for
            // example, with a canvas width of 1920 and viewport x of 0.75, x becomes 1440 - 960 =
            // 480.
            Vector2 iconPosition = new Vector2(viewportPosition.x * width - width / 2, viewportPosition.y * height - height / 2);

            // z > 0 means the point is in front of the camera; the bounds check keeps the centred
            // coordinates inside the canvas.
            if (viewportPosition.z > 0 && iconPosition.x <= width / 2 && iconPosition.x >= -width / 2 && iconPosition.y <= height / 2 && iconPosition.y >= -height / 2) // if the position is displayable in the screen, display it and start the destroy coroutine
            {
                iconRect.anchoredPosition = iconPosition;
                if (!destroying) // prevent multiple instances of the icon
                {
                    // The five-second timer starts only on the first frame the icon is visible.
                    StartCoroutine(Destroy(icon));
                    destroying = true;
                }
            }
            else  // else comtinue to camera to follow the point and display the position at the edge
            {
                // The projected screen point is divided by the screen size to get a viewport-style
                // fraction, which stays usable when the point is behind the camera.
                viewportPosition = WorldToScreenPointProjected(mainCamera, position) / new Vector2(Screen.width, Screen.height);
                iconPosition = new Vector2(viewportPosition.x * width - width / 2, viewportPosition.y * height - height / 2);

                if (iconPosition.x > width / 2)
                {
                    // Clamping insets by half the icon's size so the whole icon stays visible; for
                    // example, with width 1920 and a 100-wide icon, x becomes 910.
                    iconPosition.x = width / 2 - iconRect.rect.width / 2;
                }
                if (iconPosition.x < -width / 2)
                {
                    iconPosition.x = -width / 2 + iconRect.rect.width / 2;
                }
                if (iconPosition.y > height / 2)
                {
                    iconPosition.y = height / 2 - iconRect.rect.height / 2;
                }
                if (iconPosition.y < -height / 2)
                {
                    iconPosition.y = -height / 2 + iconRect.rect.height / 2;
                }

                iconRect.anchoredPosition = iconPosition;
            }

            yield return null;
        }
    }

    /// <summary>
    /// When the point is on or behind the camera plane (dot &lt;= 0), 1.01 times its forward
    /// component is removed, leaving it just in front of the camera while keeping its sideways
    /// direction; for example, dot -10 leaves a forward component of 0.1.
    /// </summary>
    public static Vector2 WorldToScreenPointProjected(Camera camera, Vector3 worldPos) // projected the world point in the screen
    {
        Vector3 fromCamera = camera.transform.forward;
        Vector3 toPoint = worldPos - camera.transform.position;
        float dot = Vector3.Dot(fromCamera, toPoint);
        if (dot <= 0)
        {
            Vector3 projectedPointOnCameraPlane = fromCamera * dot * 1.01f;
            worldPos = camera.transform.position + (toPoint - projectedPointOnCameraPlane);
        }
        return RectTransformUtility.WorldToScreenPoint(camera, worldPos);
    }

    private IEnumerator Destroy(GameObject icon) // destroy the icon after some time
    {
        // The icon may already have been destroyed by the thirty-second timer, hence the null
        // check below.
        yield return new WaitForSeconds(5f);

        if (icon != null)
        {
            DestroyImmediate(icon.gameObject);
        }
    }

    private IEnumerator SlowlyDestroy(GameObject icon) // destroy the icon after a longer period of time
    {
        // The null check below covers an icon already removed by the five-second timer.
        yield return new WaitForSeconds(30f);

        if (icon != null)
        {
            DestroyImmediate(icon);
        }
    }
}
