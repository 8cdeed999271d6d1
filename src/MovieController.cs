/*
 * Shows and auto-hides the movie control panel and toggles full screen on a double click. Each
 * frame, Update handles mouse movement, the hide timer and clicks; mouse movement or an Android TV
 * key press restarts the timer, and the panel hides once hideDelay seconds pass without input.
 * While the track group is open, the panel is kept hidden.
 */
using UnityEngine;

public class MovieController : MonoBehaviour
{
    [SerializeField] private GameObject controllerPanel;
    [SerializeField] private GameObject trackGroup;
    
    [SerializeField] private float hideDelay;
    private float lastMouseMoveTime;
    private bool isMouseMoving;

    private float lastClickTime;
    private float doubleClickThreshold = 0.3f;
   
    private void OnEnable()
    {
        // Only the panel is shown here; the track group keeps whatever state it had.
        ShowControllerPanel();
    }

    private void Update()
    {
        HandleMouseMovement();
        HandleAutoHide();
        HandleDoubleClick();

        // On Android TV any key press restarts the hide timer and shows the panel unless the track
        // group is open.
        if (SDKTest.IsAndroidTV() && Input.anyKeyDown) 
        {
            isMouseMoving = true;
            lastMouseMoveTime = Time.time;
            if (trackGroup.activeInHierarchy)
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

            // Mouse movement hides the controls while the track panel is open, and otherwise
            // re-shows a panel that was hidden.
            if (trackGroup.activeInHierarchy)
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
        // The panel hides on the first frame past hideDelay, and clearing the flag stops the check
        // until new input.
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
            lastClickTime = Time.time;

            // lastClickTime was already updated above, so each click within 0.3 seconds of the one
            // before it toggles full screen.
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
        // Acts as a toggle: hiding stops the timer, and showing restarts it through
        // ShowControllerPanel.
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

    private void ShowControllerPanel()
    {
        controllerPanel.SetActive(true);
        isMouseMoving = true;
        lastMouseMoveTime = Time.time;
    }
}
