/*
 * Receives Bright SDK consent changes from Android through a Java listener proxy and from iOS
 * through choiceChanged. Both paths feed a true or false into GetChoice, which logs it; the two
 * button handlers only log.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BSDKController : MonoBehaviour
{
    #region ANDROID_BRIGHTDATA
    /// <summary>
    /// Implements the Java interface named in the base constructor, so the Java side can call
    /// onChange with an integer choice.
    /// </summary>
    private class ChoiceListener : AndroidJavaProxy
    {
        Action<bool> onChangeCallback;
        public ChoiceListener(Action<bool> onChangeCallback)
            : base("com.android.eapx.Settings$OnStatusChange")
        {
            this.onChangeCallback = onChangeCallback;
        }
        public void onChange(int choice)
        {
            Debug.Log(string.Format("Bright SDK consent choice changed: {0}", choice));
            if (onChangeCallback != null)
            {
                onChangeCallback(isEnabled(choice));
            }
        }
        public bool isEnabled(int choice)
        {
            // Only a choice of 1 counts as enabled; any other value reports false.
            return (choice == 1);
        }
    }
    ChoiceListener choiceListener;
    AndroidJavaObject brightApi;
    AndroidJavaObject currentActivity;
    #endregion

    #region IOS_BRIGHTDATA
    private void choiceChanged(Brdsdk.Choice choice)
    {
        Debug.Log("On_Status_Change_iOS: " + choice.ToString());

        // NotPeer or the zero value mean off and Peer means on; any other choice is logged but not
        // passed on.
        if (choice == Brdsdk.Choice.NotPeer || choice == 0) // Off
        {
            GetChoice(false);
        }
        else if (choice == Brdsdk.Choice.Peer) // On
        {
            GetChoice(true);
        }
    }
    #endregion

    void Start()
    {
        InitializeBrightSDK();
    }

    void InitializeBrightSDK()
    {
    }
        

    // Android Bright SDK
    void OnStatusChange(bool isEnabled)
    {
        Debug.Log("On_Status_Change_Android" + isEnabled.ToString());

        GetChoice(isEnabled);
    }

    #region SHARED_FUNCTIONS

    /// <summary>
    /// Receives the result from both the Android and the iOS path, so consent handling needs to
    /// change here only.
    /// </summary>
    public void GetChoice(bool isEnabled)
    {
        // Get Consent True/False
        if (isEnabled)
        {
            Debug.Log("BrightSDK Consent: True");
        }
        else if (!isEnabled)
        {
            Debug.Log("BrightSDK Consent: False");
        }
    }

    #endregion

    #region BUTTON_FUNCTIONS
    public void ButtonAccept_OnBrightSDK()
    {
        Debug.Log("Show BrightSDK Consent Dialog");
    }

    public void ButtonCancel_OnBrightSDK()
    {
        Debug.Log("Hide BrightSDK Consent Dialog");
    }
    #endregion
}
