using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Short message shown over every screen for a few seconds.
/// </summary>
public class ToastMessage : MonoBehaviour
{
    [SerializeField] private GameObject toastPanel;
    [SerializeField] private TMP_Text toastText;

    public static ToastMessage Instance { get; private set; }

    private Coroutine hideRoutine;

    private void Awake()
    {
        Instance = this;
    }

    public static void ShowToast(string message, float seconds)
    {
        // With no ToastMessage in the scene the message is dropped silently.
        if (Instance != null)
        {
            Instance.Show(message, seconds);
        }
    }

    private void Show(string message, float seconds)
    {
        toastText.text = message;
        toastPanel.SetActive(true);
        // Stopping the earlier timer lets a new toast stay for its full time instead of being
        // hidden by the previous one's countdown.
        if (hideRoutine != null)
        {
            StopCoroutine(hideRoutine);
        }
        hideRoutine = StartCoroutine(HideAfter(seconds));
    }

    private IEnumerator HideAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        toastPanel.SetActive(false);
        // Cleared so Show does not stop a coroutine that has already finished.
        hideRoutine = null;
    }
}
