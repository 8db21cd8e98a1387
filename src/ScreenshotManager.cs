/// <summary>
/// 最后一张截图的路径, 分享时用
/// </summary>
public static class ScreenshotManager
{
    public static string PhotoPath;
}
