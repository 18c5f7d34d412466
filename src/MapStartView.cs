using Gardalor.Gis;
using Gardalor.Gis.Mapsui.Sample.Primitives.DataLayers;

/// <summary>
/// Вид камеры, котрый невозможно сохранить (т.к. время жизни определяется GIS-ом, а ID вида для сохранения 
/// операторский компонент назначает самостоятельно)
/// </summary>
public sealed class MapStartView
{
    private double _zoomLevel;

    private WorldPoint _location;

    public double ZoomLevel
    {
        get
        {
            return this._zoomLevel;
        }
        set
        {
            this._zoomLevel = value;
        }
    }

    public WorldPoint Location
    {
        get
        {
            return this._location;
        }
        set
        {
            this._location = value;
        }
    }

    public MapStartView()
    {
        // Default view used until another is set; the coordinates are passed to WorldPoint in the
        // order its constructor takes them.
        this.Location = new WorldPoint(57.6235941d, 56.8851324d);
        this.ZoomLevel = 3d;
    }
}
