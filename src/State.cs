/// <summary>
/// 地鼠的状态: 在洞里, 冒头
/// </summary>
public enum State
{
    MIDDLE,
    UP
}
