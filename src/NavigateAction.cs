/// <summary>
/// Whether a navigation step shows or closes its target.
/// </summary>
public enum NavigateAction
{
    Show,
    Close
}
