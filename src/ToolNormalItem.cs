/// <summary>
/// 何でも良いやつ
/// </summary>
public class ToolNormalItem : ToolItemBase
{
}
