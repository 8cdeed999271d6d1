/*
 * Shows and auto-hides the live TV control panel, and toggles full screen on a double click. Each
 * frame, Update runs the mouse, auto-hide and double-click handlers; mouse movement or an Android
 * TV key press sets isMouseMoving and lastMouseMoveTime, and HandleAutoHide hides the panel once
 * hideDelay seconds pass without either. While the content scroll, track group or EPG list is
 * open, the panel is kept hidden, and each Close method closes one of them and brings the panel
 * back through ShowControllerPanel, which also restarts the hide timer.
 */
using UnityEngine;

public class LiveTvController : MonoBehaviour
{
    [SerializeField] private GameObject controllerPanel;
    [SerializeField] private GameObject contentScroll;
    [SerializeField] private GameObject trackGroup;
    [SerializeField] private GameObject epgListObj;

    /// <summary>
    /// Seconds without input before the panel hides, set in the inspector.
    /// </summary>
    [SerializeField] private float hideDelay;
    private float lastMouseMoveTime;
    private bool isMouseMoving;

    private float lastClickTime;
    private float doubleClickThreshold = 0.3f;

    private void OnEnable()
    {
        ShowControllerPanel();
        contentScroll.SetActive(false);
        trackGroup.SetActive(false);
        epgListObj.SetActive(false);
    }

    private void Update()
    {
        HandleMouseMovement();
        HandleAutoHide();
        HandleDoubleClick();


        // On Android TV any key press counts as mouse movement and restarts the hide timer.
        if (SDKTest.IsAndroidTV() && Input.anyKeyDown)
        {
            isMouseMoving = true;
            lastMouseMoveTime = Time.time;
            if (contentScroll.activeInHierarchy || trackGroup.activeInHierarchy || epgListObj.activeInHierarchy)
            {
                controllerPanel.SetActive(false);
            }
            else controllerPanel.SetActive(true);
        }
    }

    private void HandleMouseMovement()
    {
        if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
        {
            isMouseMoving = true;
            lastMouseMoveTime = Time.time;

            // While a panel is open, moving the mouse keeps the controls hidden. Otherwise it brings
            // back controls that were auto-hidden.
            if (contentScroll.activeInHierarchy || trackGroup.activeInHierarchy || epgListObj.activeInHierarchy)
            {
                controllerPanel.SetActive(false);
            }
            else if (!controllerPanel.activeInHierarchy)
            {
                controllerPanel.SetActive(true);
            }
        }
    }

    private void HandleAutoHide()
    {
        // With hideDelay 3, the panel hides on the first frame more than 3 seconds after the last
        // input; clearing isMouseMoving keeps this from running again until new input.
        if (isMouseMoving && Time.time - lastMouseMoveTime > hideDelay)
        {
            controllerPanel.SetActive(false);
            isMouseMoving = false;
        }
    }

    private void HandleDoubleClick()
    {
        if (Input.GetMouseButtonDown(0)) // 좌클릭 감지
        {
            float timeSinceLastClick = Time.time - lastClickTime;
            // Updated on every click, so three quick clicks 0.2 seconds apart toggle full screen
            // twice.
            lastClickTime = Time.time;

            if (timeSinceLastClick <= doubleClickThreshold)
            {
                ToggleFullScreen();
            }
        }
    }

    private void ToggleFullScreen()
    {
        Screen.fullScreen = !Screen.fullScreen;
    }

    public void CloseButton()
    {
        // Hiding clears isMouseMoving, since there is nothing left for the timer to hide.
        if (controllerPanel.activeInHierarchy)
        {
            controllerPanel.SetActive(false);
            isMouseMoving = false;
        }
        else
        {
            ShowControllerPanel();
        }
    }

    public void CloseContentScroll()
    {
        contentScroll.SetActive(false);
        ShowControllerPanel();
    }

    public void CloseTrackGroup()
    {
        trackGroup.SetActive(false);
        ShowControllerPanel();
    }
    public void CloseEpgListObj()
    {
        epgListObj.SetActive(false);
        ShowControllerPanel();
    }

    private void ShowControllerPanel()
    {
        controllerPanel.SetActive(true);
        // Marking movement means a panel shown this way still hides after hideDelay.
        isMouseMoving = true;
        lastMouseMoveTime = Time.time;
    }
}
