/*
 * Renders one profile tile and handles its main and edit buttons. A profile with a PIN shows a
 * lock icon. For such a profile, both clicks go through ProfileManager's PIN panel, which is
 * handed the real handler to run. Without a PIN the handler runs at once. The main handler asks
 * for confirmation and deletes when deleteButton is visible; otherwise it selects the profile.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProfileButtonPrefab : MonoBehaviour
{
    public ProfileDataClass profileData;

    [SerializeField] private Button pButton;
    [SerializeField] private Image pButtonImage;
    public GameObject deleteButton;
    [SerializeField] private TMP_Text profileName;
    [SerializeField] private GameObject lockIcon;
    [SerializeField] private Button eButton;

    private void Start()
    {
        pButton.onClick.AddListener(ProfileButtonClick);
        eButton.onClick.AddListener(EditButtonClick);
    }

    public void SetValue()
    {
        pButtonImage.enabled = false;
        if (!string.IsNullOrEmpty(profileData.profile_image))
        {
            ImageCacheManager.GetImage(profileData.profile_image, sprite =>
            {
                if (sprite != null)
                {
                    pButtonImage.sprite = sprite;
                    pButtonImage.enabled = true;
                }
            });
        }

        profileName.text = profileData.profile_name;

        // A pin of "0" counts as no PIN, so the lock icon shows only for a non-empty pin other
        // than "0".
        string pin = profileData.pin == "0" ? string.Empty : profileData.pin;
        lockIcon.SetActive(!string.IsNullOrEmpty(pin));
    }

    void ProfileButtonClick()
    {
        // The lock icon's state from SetValue serves as the PIN flag; profileData is not read
        // again here.
        if (lockIcon.activeSelf)
        {
            ProfileManager.Instance.OpenEnterPinPanel(profileData,HandleProfileButtonClick);
        }
        else
        {
            HandleProfileButtonClick();
        }
    }

    void HandleProfileButtonClick()
    {
        // activeInHierarchy is false when deleteButton or any of its parents is inactive, so
        // delete mode needs that whole path to be active.
        if (deleteButton.activeInHierarchy)
        {
            //DELETE
            Debug.Log("Profile Button Click - Delete");
            ScreenManager.Instance.ShowExitPopup(SettingManager.GetLocalized("Delete_Profile"), SettingManager.GetLocalized("Delete_Profile_Note"), SettingManager.GetLocalized("Yes"), SettingManager.GetLocalized("No"), () => ProfileManager.Instance.DeleteProfile(profileData),null);

        }
        else
        {
            //NORMAL
            Debug.Log("Profile Button Click - Normal");
            ProfileManager.Instance.ProfileButtonClick(profileData);
        }
    }

    void EditButtonClick()
    {
        if (lockIcon.activeSelf)
        {
            ProfileManager.Instance.OpenEnterPinPanel(profileData,HandleEditButtonClick);
        }
        else
        {
            HandleEditButtonClick();
        }
    }

    void HandleEditButtonClick()
    {
        //EDIT
        Debug.Log("Edit Button Click");
        ProfileManager.Instance.Button_EditProfile(profileData);
    }

    void OnDestroy()
    {
        if (pButton != null)
        {
            pButton.onClick.RemoveListener(ProfileButtonClick);
        }

        if (eButton != null)
        {
            eButton.onClick.RemoveListener(EditButtonClick);
        }
    }
}
