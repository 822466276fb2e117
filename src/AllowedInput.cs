/*
 * Input kinds as bit flags; All is 7, the combination of Click, Press and Drop.
 */
using System;

[Flags]
public enum AllowedInput : uint
{
    None = 0,
    Click = 1,
    Press = 2,
    Drop = 4,
    All = Click | Press | Drop,
}
