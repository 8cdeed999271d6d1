/*
 * Shows one programme-guide entry: the decoded title and description, a now-playing marker, and a
 * start-to-stop time label. The scroller controller calls SetEpgValue on each bind. Both timestamp
 * helpers accept either seconds or milliseconds and convert to local time before comparing or
 * formatting.
 */
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class EpgListObj : EnhancedScrollerCellView
{
    private EpgDataClass epgData;

    [Header("Components")]
    [SerializeField] private TMP_Text proName;
    [SerializeField] private GameObject nowPlaying;
    [SerializeField] private TMP_Text proPlot;
    [SerializeField] private TMP_Text proTime;

    public void SetEpgValue(EpgDataClass epg)
    {
        epgData = epg;
        // Title and description are Base64 text decoded as UTF-8. Null or invalid input makes
        // FromBase64String throw and leaves the rest of the cell unset.
        byte[] decodedBytes = System.Convert.FromBase64String(epgData.title);
        string proNameText = System.Text.Encoding.UTF8.GetString(decodedBytes);
        proName.text = proNameText ?? "";

        nowPlaying.SetActive(IsCurrentlyRunning(epgData.start_timestamp, epgData.stop_timestamp));

        byte[] decodedBytesPlot = System.Convert.FromBase64String(epgData.description);
        string proPlotText = System.Text.Encoding.UTF8.GetString(decodedBytesPlot);
        proPlot.text = proPlotText ?? "";

        proTime.text = FormatTimeRange(epgData.start_timestamp, epgData.stop_timestamp);
    }

    private bool IsCurrentlyRunning(long startTimestamp, long stopTimestamp)
    {
        // A start value above 9999999999 is treated as milliseconds, and both values are divided
        // by 1000; for example, 1700000000000 becomes 1700000000. The stop value follows the
        // decision made for the start value.
        if (startTimestamp > 9999999999L)
        {
            startTimestamp /= 1000;
            stopTimestamp /= 1000;
        }

        System.DateTime startDateTime = System.DateTimeOffset.FromUnixTimeSeconds(startTimestamp).LocalDateTime;
        System.DateTime stopDateTime = System.DateTimeOffset.FromUnixTimeSeconds(stopTimestamp).LocalDateTime;
        System.DateTime now = System.DateTime.Now;

        // Both ends are inclusive, so a programme counts as running at its exact start and stop
        // second.
        return now >= startDateTime && now <= stopDateTime;
    }


    private string FormatTimeRange(long startTimestamp, long stopTimestamp)
    {
        if (startTimestamp > 9999999999L)
        {
            startTimestamp /= 1000;
            stopTimestamp /= 1000;
        }

        System.DateTime startDateTime = System.DateTimeOffset.FromUnixTimeSeconds(startTimestamp).LocalDateTime;
        System.DateTime stopDateTime = System.DateTimeOffset.FromUnixTimeSeconds(stopTimestamp).LocalDateTime;

        // Labels are relative to the device's local date. A start today at 21:30 reads "Today
        // 09:30 PM", tomorrow reads "Tomorrow 09:30 PM", and any other day, including past days,
        // shows the day number and full month name before the time.
        System.DateTime today = System.DateTime.Today;
        System.DateTime tomorrow = today.AddDays(1);

        string startLabel;
        if (startDateTime.Date == today)
        {
            startLabel = $"Today {startDateTime:hh:mm tt}";
        }
        else if (startDateTime.Date == tomorrow)
        {
            startLabel = $"Tomorrow {startDateTime:hh:mm tt}";
        }
        else
        {
            startLabel = $"{startDateTime:dd MMMM} | {startDateTime:hh:mm tt}";
        }

        string stopLabel;
        if (stopDateTime.Date == today)
        {
            stopLabel = $"Today {stopDateTime:hh:mm tt}";
        }
        else if (stopDateTime.Date == tomorrow)
        {
            stopLabel = $"Tomorrow {stopDateTime:hh:mm tt}";
        }
        else
        {
            stopLabel = $"{stopDateTime:dd MMMM} | {stopDateTime:hh:mm tt}";
        }

        return $"{startLabel} - {stopLabel}";
    }

    void OnDestroy()
    {
        epgData = null;
        proName.text = proPlot.text = proTime.text = "";
        nowPlaying.SetActive(false);
        Destroy(gameObject);
    }
}
