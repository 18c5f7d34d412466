/*
 * Carries, as read-only values, whether to insert a watermark, its text and its size. Empty builds
 * a new instance on each read with insertion off, an empty string and a zero size.
 */
using System.Windows;

public class WatermarkInfo
{
    private readonly bool _needToInsertWatermark;

    private readonly string _watermarkText;

    private readonly Size _watermarkSize;
    public WatermarkInfo(bool needToInsertWatermark, string watermarkText, Size watermarkSize)
    {
        _needToInsertWatermark = needToInsertWatermark;
        _watermarkText = watermarkText;
        _watermarkSize = watermarkSize;
    }

    public static WatermarkInfo Empty
    {
        get
        {
            return
                new WatermarkInfo(false, string.Empty, new Size(0, 0));
        }
    }

    public bool NeedToInsertWatermark
    {
        get { return _needToInsertWatermark; }
    }

    public string WatermarkText
    {
        get { return _watermarkText; }
    }

    public Size WatermarkSize
    {
        get { return _watermarkSize; }
    }
}
