using UnityEngine;

/// <summary>
/// Full-screen loader overlay, shown and hidden from anywhere through IsActive.
/// </summary>
public class ScreenLoader : MonoBehaviour
{
    [SerializeField] private GameObject loaderPanel;

    public static ScreenLoader Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public static void IsActive(bool active)
    {
        if (Instance != null)
        {
            Instance.loaderPanel.SetActive(active);
        }
    }
}
