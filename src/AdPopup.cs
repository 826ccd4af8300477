/*
 * Logs Fabric Answers analytics for a popup's view and taps, then hides the popup, either directly
 * or after opening an external store link.
 */
using System.Collections.Generic;
using UnityEngine;
using Fabric.Answers;

public class AdPopup : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Answers.LogContentView("AdPopup", null, null, null);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ClosePopup()
    {
        Dictionary<string, object> attributes = new Dictionary<string, object>();
        // Both exits log the same CloseAdPopup event, and withAd tells them apart: 0 here for a
        // plain close, 1 in OpenAd.
        attributes["withAd"] = 0;
        Answers.LogCustom("CloseAdPopup", attributes);
        Answers.LogCustom("ClosePopup", null);
        gameObject.SetActive(false);
    }

    public void TapPopup()
    {
        Answers.LogCustom("TapPopup", null);
        // Body and download taps each log their own event, then share OpenAd.
        OpenAd();
    }

    public void TapDownload()
    {
        Answers.LogCustom("TapDownload", null);
        OpenAd();
    }

    public void OpenAd()
    {
        Dictionary<string, object> attributes = new Dictionary<string, object>();
        attributes["withAd"] = 1;
        Answers.LogCustom("CloseAdPopup", attributes);
        Application.OpenURL("https://play.google.com/store/apps/details?id=io.photomapper.android");
        gameObject.SetActive(false);
    }
}
