/*
 * Shows one catch-up programme as a clickable row. The scroller controller binds a programme entry
 * through SetCatchUpValue, which shows the title decoded from Base64 as UTF-8 and the start and
 * stop Unix times as a local 12-hour range. A click hands the stored entry to
 * DetailManager.OnClickCatchUpDetail, so the row must be bound before it is clicked.
 */
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class CatchUpDetailBtn : EnhancedScrollerCellView
{
    private EpgDataClass epgData;

    [Header("Components")]
    [SerializeField] private Button catchUpDetailButton;


    [SerializeField] private TMP_Text catchUpDetail;
    [SerializeField] private TMP_Text catchUpTime;

    // _________ UNITY FUNCTIONS _________ //

    // Start is called before the first frame update
    private void Start()
    {
        catchUpDetailButton.onClick.AddListener(OnButtonClick);
    }
    private void OnButtonClick()
    {
        Debug.Log("CatchUpDetail Button Click");
        DetailManager.Instance.OnClickCatchUpDetail(epgData);
    }

    public void SetCatchUpValue(EpgDataClass epg)
    {
        epgData = epg;
        // FromBase64String throws on a null or non-Base64 title, and the time label is then left
        // unset for this bind.
        byte[] decodedBytes = System.Convert.FromBase64String(epgData.title);
        string proNameText = System.Text.Encoding.UTF8.GetString(decodedBytes);
        catchUpDetail.text = proNameText ?? "";

        System.DateTime startDateTime = System.DateTimeOffset.FromUnixTimeSeconds(epgData.start_timestamp).LocalDateTime;
        System.DateTime stopDateTime = System.DateTimeOffset.FromUnixTimeSeconds(epgData.stop_timestamp).LocalDateTime;
        // Uses a 12-hour clock with AM/PM, so a start at 13:05 local time shows as "01:05 PM".
        string startTimeString = startDateTime.ToString("hh:mm tt");
        string stopTimeString = stopDateTime.ToString("hh:mm tt");
        catchUpTime.text = startTimeString + " - " + stopTimeString;
    }

    private void OnDestroy()
    {
        catchUpDetailButton.onClick.RemoveListener(OnButtonClick);
        epgData = null;
        catchUpDetail.text = catchUpTime.text = "";
        Destroy(gameObject);
    }

}
