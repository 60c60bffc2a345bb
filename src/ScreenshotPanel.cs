/*
 * Each time the panel is enabled, it shows the latest captured screenshot texture, or keeps the
 * previous one if none exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotPanel : Panel
{
    public RawImage screenshotRawImage;

    private void OnEnable()
    {
        if (CaptureScreenshot.instance.ScreenshotTexture != null)
        {
            screenshotRawImage.texture = CaptureScreenshot.instance.ScreenshotTexture;
        }
    }
}
