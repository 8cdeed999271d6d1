using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Date button of the catch-up selector; a click shows that day's programmes, and the day
/// matching DetailManager.selectedDate is highlighted.
/// </summary>
public class CatchUpDateBtn : EnhancedScrollerCellView
{
    private CatchupDate dateData;

    [Header("Components")]
    [SerializeField] private Button dateButton;
    [SerializeField] private TMP_Text dateText;

    // _________ UNITY FUNCTIONS _________ //

    // Start is called before the first frame update
    private void Start()
    {
        dateButton.onClick.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        Debug.Log("CatchUp Date Button Click");
        DetailManager.Instance.CatchupDateButtonClick(dateData.dateNumber);
    }

    public void SetDateValue(CatchupDate date)
    {
        dateData = date;
        dateText.text = FormatDate(date.date);
        RefreshCellView();
    }

    /// <summary>
    /// Labels today and yesterday by name and other days with day and month, e.g. "12 March". A
    /// date that is not "dd-MM-yyyy", such as "Unknown", is shown as it is.
    /// </summary>
    private string FormatDate(string date)
    {
        if (!System.DateTime.TryParseExact(date, "dd-MM-yyyy", null, System.Globalization.DateTimeStyles.None, out System.DateTime day))
        {
            return date ?? "";
        }

        System.DateTime today = System.DateTime.Today;
        if (day == today)
        {
            return "Today";
        }
        if (day == today.AddDays(-1))
        {
            return "Yesterday";
        }
        return $"{day:dd MMMM}";
    }

    /// <summary>
    /// Called on RefreshActiveCellViews after a date is picked, to move the highlight.
    /// </summary>
    public override void RefreshCellView()
    {
        if (dateData != null)
        {
            dateText.color = dateData.dateNumber == DetailManager.Instance.selectedDate ? ScreenManager.Instance.theme3Color : new Color32(255, 255, 255, 255);
        }
        base.RefreshCellView();
    }

    private void OnDestroy()
    {
        dateButton.onClick.RemoveListener(OnButtonClick);
        dateData = null;
        dateText.text = "";
        Destroy(gameObject);
    }
}
