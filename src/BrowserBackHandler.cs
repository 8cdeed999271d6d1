using UnityEngine;

/// <summary>
/// Receives the web player's host address sent in from the page.
/// </summary>
public class BrowserBackHandler : MonoBehaviour
{
    public string hostURL = string.Empty;  // The variable to store the received URL
    public static BrowserBackHandler Instace;

    private void Awake()
    {
        Instace = this;
    }

    // Use this for initialization
    void Start()
    {
        
    }
    /// <summary>
    /// Called by name from outside C#, so the method name and its single string parameter must stay
    /// as they are.
    /// </summary>
    public void onHostUrlGet(string url)
    {
        hostURL = url;
        Debug.Log("From WebPlayer: " + url);
    }
}
