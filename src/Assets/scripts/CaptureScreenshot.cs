/*
 * Captures the screen into a texture and makes a copy with a logo blended in. TakeScreenshot
 * clears isDone and starts a coroutine that reads the screen after the frame is drawn and then
 * sets isDone, so callers wait on that flag before calling CreateScreenshotwithLogo, which needs
 * ScreenshotTexture and logo. Each new texture destroys the one it replaces; ClearScreenshots
 * frees both.
 */
using System.Collections;
using UnityEngine;

public class CaptureScreenshot : MonoBehaviour
{
    public static CaptureScreenshot instance;

    public Texture2D logo;
    public int logoMargin = 16;

    public bool isDone = true;

    public Texture2D ScreenshotTexture;
    public Texture2D ScreenshotWithLogoTexture;

    void Awake()
    {
        instance = this;
    }

    public void TakeScreenshot()
    {
        isDone = false;
        StartCoroutine(ReadScreen());
    }

    // The screen can only be read once the frame is drawn.
    IEnumerator ReadScreen()
    {
        yield return new WaitForEndOfFrame();

        Destroy(ScreenshotTexture);
        ScreenshotTexture = new Texture2D(Screen.width, Screen.height);
        ScreenshotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        ScreenshotTexture.Apply();

        isDone = true;
    }

    // The logo goes in the bottom right corner.
    public void CreateScreenshotwithLogo()
    {
        Destroy(ScreenshotWithLogoTexture);
        ScreenshotWithLogoTexture = new Texture2D(ScreenshotTexture.width, ScreenshotTexture.height);
        ScreenshotWithLogoTexture.SetPixels(ScreenshotTexture.GetPixels());

        // Example: a 1920-wide capture, a 200-wide logo and a margin of 16 give left 1704, so the
        // logo ends 16 pixels from the right edge.
        int left = ScreenshotTexture.width - logo.width - logoMargin;

        for (int y = 0; y < logo.height; y++)
        {
            for (int x = 0; x < logo.width; x++)
            {
                Color logoPixel = logo.GetPixel(x, y);
                // The logo's alpha weights the blend: 0 keeps the screen pixel, 1 replaces it.
                ScreenshotWithLogoTexture.SetPixel(left + x, logoMargin + y, Color.Lerp(ScreenshotWithLogoTexture.GetPixel(left + x, logoMargin + y), logoPixel, logoPixel.a));
            }
        }

        ScreenshotWithLogoTexture.Apply();
    }

    public void ClearScreenshots()
    {
        Destroy(ScreenshotTexture);
        Destroy(ScreenshotWithLogoTexture);
        ScreenshotTexture = null;
        ScreenshotWithLogoTexture = null;
    }
}
