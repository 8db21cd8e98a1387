/// <summary>
/// 地鼠的类型: 低 2 分, 中 3 分, 高 4 分
/// </summary>
public enum MouseType
{
    L,
    M,
    H
}
