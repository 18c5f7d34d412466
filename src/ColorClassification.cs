using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// One sample of the colour maps: a snapped HSV point (LStar = hue in degrees, AStar and BStar =
/// saturation and value on 0..100) with the colour categories it belongs to.
/// </summary>
[Serializable]
public class ColorClassification
{
    public double LStar;
    public double AStar;
    public double BStar;

    public bool IsBlack;
    public bool IsGrey;
    public bool IsLightGrey;
    public bool IsWhite;
    public bool IsBlue;
    public bool IsGreen;
    public bool IsYellow;
    public bool IsRed;
    public bool IsViolet;
    public bool IsBrown;

    /// <summary>
    /// Reads a colour map: the serialized list of its samples.
    /// </summary>
    public static List<ColorClassification> LoadFromFile(string path)
    {
        using (var stream = File.OpenRead(path))
        {
            return (List<ColorClassification>)new BinaryFormatter().Deserialize(stream);
        }
    }
}
