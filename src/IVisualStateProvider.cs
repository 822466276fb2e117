/// <summary>
/// Reports whether a named visual state is available.
/// </summary>
public interface IVisualStateProvider
{
    bool HasVisualState(string state);
}
