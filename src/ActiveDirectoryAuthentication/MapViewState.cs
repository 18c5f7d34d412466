/*
 * Immutable snapshot of a map view, holding an identifier, a world position and a zoom that are
 * set once in the constructor.
 */
using System;
using Gardalor.Gis;

namespace ActiveDirectoryAuthentication
{
  public sealed class MapViewState
  {
    public Guid Id => _id;

    public WorldPoint Position => _position;

    public double Zoom => _zoom;

    public MapViewState(Guid id, WorldPoint position, double zoom)
    {
      _id = id;
      _position = position;
      _zoom = zoom;
    }

    private readonly Guid _id;

    private readonly WorldPoint _position;

    private readonly double _zoom;
  }
}
