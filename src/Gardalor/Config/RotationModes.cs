namespace Gardalor.Config
{
    /// <summary>
    /// Поворот изображения потока камеры. Rotate90 turns the image a quarter turn anticlockwise
    /// (the export draws it with Rotate270FlipNone, the JPEG rotation takes -90 degrees), Rotate270
    /// a quarter turn clockwise. The archive stores the value as one byte.
    /// </summary>
    /// <remarks>
    /// The other names are the ones other versions of the code give the same four values.
    /// </remarks>
    public enum RotationModes
    {
        None = 0,
        Rotate90 = 1,
        Rotate180 = 2,
        Rotate270 = 3,

        Unchanged = None,
        Normal = None,
        No = None,
        NoRotation = None,
        Non = None,
        NormalOriented = None,
        Rotate0 = None,
        DegreesOn0 = None,
        _Off = None,

        Rotated90 = Rotate90,
        Rotation90 = Rotate90,
        DegreesOn90 = Rotate90,
        Rotate90Left = Rotate90,
        LeftSide = Rotate90,
        _90 = Rotate90,

        Rotated180 = Rotate180,
        Rotation180 = Rotate180,
        DegreesOn180 = Rotate180,
        UpsideDown = Rotate180,
        _180 = Rotate180,

        Rotated270 = Rotate270,
        Rotation270 = Rotate270,
        DegreesMinus90 = Rotate270,
        Rotate90Right = Rotate270,
        RightSide = Rotate270,
        _270 = Rotate270,
    }
}
