/*
 * World-space progress bar with a countdown that turns toward the camera each frame, its yaw held
 * between 130 and 212 degrees; refineMenuManager feeds it progress and remaining time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpawnPointUiManager : MonoBehaviour
{
    private Camera mainCamera;
    [SerializeField] private Slider slider;
    [SerializeField] private TMP_Text timerText;

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = FindObjectOfType<Camera>();
        if (!mainCamera)
        {
            Debug.LogError("didnt find mainCamera");
        }
        // Replaces the serialized references with the first Slider and TMP_Text found on this
        // object or its children.
        slider = GetComponentInChildren<Slider>();
        if (!slider)
        {
            Debug.LogError("didnt find slider");
        }
        timerText = GetComponentInChildren<TMP_Text>();
        if (!timerText)
        {
            Debug.LogError("didnt find timerText");
        }

    }


    public void UpdateProgressBar(float progress, float remainingTime)
    {

        slider.value = progress;

        var remainingTimeSpan = System.TimeSpan.FromSeconds(remainingTime);
        // Minutes, then zero-padded seconds: 75.4 seconds shows as 1:15.
        string formattedTime = string.Format("{0}:{1:D2}", (int)remainingTimeSpan.TotalMinutes, remainingTimeSpan.Seconds);

        timerText.text = formattedTime;
    }

    private float ClampAngle(float angle, float min, float max)
    {
        // Maps 181 to 360 onto -179 to 0 before clamping, so 350 clamps as -10.
        if (angle > 180)
        {
            angle -= 360;
        }

        return Mathf.Clamp(angle, min, max);
    }

    // Update is called once per frame
    void Update()
    {
        var direction = mainCamera.transform.position - transform.position;
        direction.Normalize();

        var targetRotation = Quaternion.LookRotation(direction, Vector3.up);

        Vector3 targetEulerAngles = targetRotation.eulerAngles;
        // Euler y comes in the range 0 to 360, so a yaw of 20 becomes 130 and one of 300 becomes
        // 212.
        if (targetEulerAngles.y < 130)
        {
            targetEulerAngles.y = 130;
        }
        else if(targetEulerAngles.y > 212)
        {
            targetEulerAngles.y = 212;
        }
        targetRotation = Quaternion.Euler(targetEulerAngles);
        transform.rotation = targetRotation;
    }
}
