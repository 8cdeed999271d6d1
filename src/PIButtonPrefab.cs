/*
 * Shows one selectable profile image that stays hidden until its sprite arrives from
 * ImageCacheManager, and a click sends piData to ProfileManager.Instance.Button_PIButton. Set
 * piData before calling SetPIButtonValue.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PIButtonPrefab : MonoBehaviour
{
    [HideInInspector] public PIDataClass piData;

    [SerializeField] private Button piButton;
    [SerializeField] private Image pImage;

    void Start()
    {
        piButton.onClick.AddListener(OnPIButtonClick);
    }

    void OnPIButtonClick()
    {
        Debug.Log("Profile Image Click");
        ProfileManager.Instance.Button_PIButton(this.piData);
    }

    public void SetPIButtonValue()
    {
        this.pImage.enabled = false;
        
        // Remembers which data was requested, so a callback that arrives after this pooled button
        // has been given other data is ignored.
        PIDataClass requested = this.piData;
        ImageCacheManager.GetImage(this.piData.imageUrl, sprite =>
        {
            if (sprite != null && requested == this.piData)
            {
                this.pImage.sprite = sprite;
                this.pImage.enabled = true;
            }
        });
    }

    void OnDestroy()
    {
        if (piButton != null)
        {
            piButton.onClick.RemoveListener(OnPIButtonClick);
        }
    }
}
