/// <summary>
/// Checks whether a visual entity binding carries a named state flag.
/// </summary>
public interface IVisualGameEntityBinding
{
    bool HasStateFlag(string stateFlag);
}
