/*
 * Message text and position that can signal its removal through Kill.
 */
using System;
using GalsaNia.Core.Game;
using UnityEngine;

public interface IScrollingMessageStateProvider
{
    string Text { get; }
    Cell Cell { get; }
    Vector3 WorldPosition { get; }
    event EventHandler Kill;
}
