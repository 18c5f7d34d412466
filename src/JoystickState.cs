/// <summary>
/// Holds one joystick reading as a ushort Id and ten short values, exposed through read-only
/// properties; the sixth value is named MotionDetector. The constructor takes its arguments in a
/// different order from the fields: axis1, axis3, axis2, axis4, axis7, axis9, axis8, axis10,
/// motionDetector, axis6. Callers must follow that parameter order or use named arguments.
/// </summary>
public struct JoystickState
{
    private readonly ushort _id;

    private readonly short _axis1;
    private readonly short _axis2;
    private readonly short _axis3;
    private readonly short _axis4;
    private readonly short _motionDetector;
    private readonly short _axis6;
    private readonly short _axis7;
    private readonly short _axis8;
    private readonly short _axis9;
    private readonly short _axis10;

    public ushort Id => _id;
    public short Axis1 => _axis1;
    public short Axis2 => _axis2;
    public short Axis3 => _axis3;
    public short Axis4 => _axis4;
    public short MotionDetector => _motionDetector;
    public short Axis6 => _axis6;
    public short Axis7 => _axis7;
    public short Axis8 => _axis8;
    public short Axis9 => _axis9;
    public short Axis10 => _axis10;

    public JoystickState(ushort id, short axis1, short axis3, short axis2, short axis4, short axis7,
        short axis9, short axis8, short axis10, short motionDetector, short axis6)
    {
        _id = id;
        _axis1 = axis1;
        _axis3 = axis3;
        _axis2 = axis2;
        _axis4 = axis4;
        _axis7 = axis7;
        _axis9 = axis9;
        _axis8 = axis8;
        _axis10 = axis10;
        _motionDetector = motionDetector;
        _axis6 = axis6;
    }
}
