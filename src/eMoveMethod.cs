/// <summary>
/// Declaration order sets the values: LeftRight 0, UpDown 1, the circular modes 2 to 7. Inserting a
/// member shifts values Unity has serialized.
/// </summary>
public enum eMoveMethod
{
    LeftRight,                          /// <summary> the object moves from left to right or from right to left based on CloudFlowBehavior</summary>
    UpDown,                                 /// <summary>the object moves from up to down or from down to up based on CloudFlowBehavior</summary>
    CircularXY_Clockwise,               // object circles in the XY plain in a clockwise direction
    CircularXY_CounterClockwise,        // object circles in the XY plain in a counterclockwise direction
    CircularXZ_Clockwise,               // object circles in the XZ plain in a clockwise direction
    CircularXZ_CounterClockwise,        // object circles in the XZ plain in a counterclockwise direction
    CircularYZ_Clockwise,               // object circles in the YZ plain in a clockwise direction
    CircularYZ_CounterClockwise,        // object circles in the YZ plain in a counterclockwise direction
}
