/*
 * Formats a remaining time span as short text on a text mesh, and shows or hides the timer's
 * hierarchy.
 */
using System;
using UnityEngine;

public class CountdownTimerDisplay : MonoBehaviour
{
    [SerializeField] private tk2dTextMesh m_counterTextMesh;
    [SerializeField] private GameObject m_enableHierarchy;
    [SerializeField] private bool m_alwaysShowFullFormat;

    public void SetTimerText(TimeSpan timeRemaining)
    {
        m_counterTextMesh.text = GetTimeRemainingText(timeRemaining);
        m_enableHierarchy.SetActive(true);

    }

    public void SetTimerDisabled()
    {
        m_enableHierarchy.SetActive(false);
    }

    private string GetTimeRemainingText(TimeSpan timeRemaining)
    {
        // Negative spans are clamped to zero before formatting.
        TimeSpan ts = new TimeSpan(0, 0, 0);
        if (timeRemaining > ts)
        {
            ts = timeRemaining;
        }

        string textToDisplay = ts.ToString();
        if (m_alwaysShowFullFormat)
        {
            // Zero-pads minutes and seconds, so 1 h 5 min 3 s gives "1h:05min:03sec".
            textToDisplay = string.Format("{0}h:{1:D2}min:{2:D2}sec", ts.Hours, ts.Minutes, ts.Seconds);
        }
        else if (ts.Days < 1)
        {
            if (ts.Hours < 1)
            {
                // Seconds appear only at two minutes or less: 2:30 gives "2min:30sec", while 3:10
                // gives "3min".
                if (ts.Minutes <= 2)
                {
                    textToDisplay = string.Format("{0}min:{1}sec", ts.Minutes, ts.Seconds);
                }
                else
                {
                    textToDisplay = string.Format("{0}min", ts.Minutes);
                }
            }
            else
            {
                textToDisplay = string.Format("{0}h:{1}min", ts.Hours, ts.Minutes);
            }
        }
        else
        {
            // A span of a day or more shows days and hours, so 1 day 5 h 20 min gives "1d:5h".
            textToDisplay = string.Format("{0}d:{1}h", ts.Days, ts.Hours);
        }

        return textToDisplay;

    }
}
