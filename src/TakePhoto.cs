/*
 * Each press overwrites the same screenshot.png and points PhotoPath at it; in Unity the file
 * itself is written at the frame's end.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 截图保存到 persistentDataPath, 路径交给 ScreenshotManager
/// </summary>
public class TakePhoto : MonoBehaviour
{
    public void OnSaveScreenshotPress()
    {
        string path = Path.Combine(Application.persistentDataPath, "screenshot.png");
        ScreenCapture.CaptureScreenshot(path);
        ScreenshotManager.PhotoPath = path;
    }
}
