/*
 * Settings of a scrolling message: start and end colors, time, scroll distance, fixed offset, icon
 * and state provider.
 */
using UnityEngine;

public interface IScrollingMessageData
{
    Color StartColor { get; }
    Color EndColor { get; }
    float Time { get; }
    float ScrollDistance { get; }
    IScrollingMessageStateProvider State { get; }
    Vector2 FixOffset { get; }
    Sprite Icon { get; }
}
