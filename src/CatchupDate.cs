/// <summary>
/// One entry of the catch-up date selector: the day as "dd-MM-yyyy" and its position in the
/// newest-first list of grouped guide entries.
/// </summary>
[System.Serializable]
public class CatchupDate
{
    public string date;
    /// <summary>
    /// Index into DetailManager's grouped guide list; handed back to CatchupDateButtonClick.
    /// </summary>
    public int dateNumber;
}
