using System;

/// <summary>
/// Colour value together with a region rectangle and a stride; IsValid tells whether the sample
/// holds data.
/// </summary>
public struct PixelSample
{
    public Byte Red;
    public Byte Green;
    public Byte Blue;

    public Double X;
    public Double Y;
    public Double Width;
    public Double Height;

    public Int32 Stride;
    public Boolean IsValid;
}
