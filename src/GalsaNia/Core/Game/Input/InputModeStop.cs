namespace GalsaNia.Core.Game.Input
{
    // Why an input mode stops. Commit, Completed and OK commit the mode, Don_t ends it without
    // committing or cancelling, and every other reason cancels it.
    public enum InputModeStop
    {
        Cancel,
        Cancelled,
        Canceled,
        User,
        Other,
        OnClosePopup,
        InputModeInput,
        Commit,
        Completed,
        OK,
        Don_t
    }
}
