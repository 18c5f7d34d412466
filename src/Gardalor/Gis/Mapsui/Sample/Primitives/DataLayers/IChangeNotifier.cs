using System.ComponentModel;

namespace Gardalor.Gis.Mapsui.Sample.Primitives.DataLayers
{
    /// <summary>
    /// A plan object model whose changes the map's data layers follow (CameraModel, IoModel).
    /// </summary>
    public interface IChangeNotifier : INotifyPropertyChanged
    {
    }
}
