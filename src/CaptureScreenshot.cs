using UnityEngine;

/// <summary>
/// Keeps the last screen capture for the Screenshot panel.
/// </summary>
public class CaptureScreenshot : MonoBehaviour
{
    public static CaptureScreenshot instance;

    public Texture2D ScreenshotTexture;

    private void Awake()
    {
        instance = this;
    }

    public void TakeScreenshot()
    {
        ScreenshotTexture = ScreenCapture.CaptureScreenshotAsTexture();
    }
}
