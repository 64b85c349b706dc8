/*
 * Keeps the child Slider found in Start, and UpdateProgressBar sets its value and shows the
 * remaining seconds as minutes:seconds.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressbarTimerManager : MonoBehaviour
{
    Slider slider;
    [SerializeField] private TMP_Text timerText;
    // Start is called before the first frame update
    void Start()
    {
        slider = GetComponentInChildren<Slider>();
        if (!slider)
        {
            Debug.LogError("didnt find slider");
        }
    }

    public void UpdateProgressBar(float progress, float remainingTime)
    {
        slider.value = progress;

        TimeSpan timeSpan = TimeSpan.FromSeconds(remainingTime);
        // Total minutes are not wrapped at an hour, so 3725 seconds shows as 62:05.
        string timeFormated = string.Format("{0}:{1:D2}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
        timerText.text = timeFormated;
    }
}
