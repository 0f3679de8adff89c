using System.Collections;
using UnityEngine;
using Zenject;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false)]
public class ScreenShotWatchdog : MonoBehaviour
{
    [Inject] PlayerSettings settings;
    [Inject] PathLibrary pathLibrary;

    void Update()
    {
        if (Input.GetButtonDown("Screenshot"))
        {
            MakeScreenshot();
        }
    }

    void MakeScreenshot()
    {
        string scPath = pathLibrary.GetScreenshotName();

        Debug.Log("Screenshot written to " + scPath);

        // The quality level is switched before capturing, with expensive changes off, and is
        // restored on the next frame once the capture has been taken.
        int previousQuality = QualitySettings.GetQualityLevel();
        QualitySettings.SetQualityLevel(1, false);

        // ScreenshotScale (1..16) is the capture's size multiplier; the file is written
        // asynchronously, so the logged path may not exist yet.
        ScreenCapture.CaptureScreenshot(scPath, settings.ScreenshotScale.value);
        StartCoroutine(RestoreQualityAfterCapture(previousQuality));
    }

    private IEnumerator RestoreQualityAfterCapture(int level)
    {
        yield return null;
        QualitySettings.SetQualityLevel(level, false);
    }
}
