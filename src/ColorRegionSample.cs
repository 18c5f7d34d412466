/*
 * Value record pairing an RGB color with a rectangle in double coordinates, an index and a match
 * flag, with fields laid out in declaration order.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// With Pack=4, X starts at offset 4: the three color bytes fill offsets 0 to 2 and one pad byte
/// follows.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack=4)]
public struct ColorRegionSample
{
    public Byte Red;
    public Byte Green;
    public Byte Blue;
    public Double X;
    public Double Y;
    public Double Width;
    public Double Height;
    public Int32 Index;
    public Boolean IsMatched;
}
