using UnityEngine;
using UnityEngine.EventSystems;

public class TvInputFieldEscapeBlocker : MonoBehaviour, IUpdateSelectedHandler
{
    // مدیریت رویداد Escape زمانی که ورودی فعال است
    public void OnUpdateSelected(BaseEventData data)
    {
        if (SDKTest.IsAndroidTV())
        {
            // Only Escape is consumed; every other key passes through untouched.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                data.Use();
                return;
            }
        }
    }
}
