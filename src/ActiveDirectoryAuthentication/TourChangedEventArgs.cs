/*
 * Event data naming the tour that became current, or Guid.Empty after a tour stops.
 */
using System;

namespace ActiveDirectoryAuthentication
{
  public class TourChangedEventArgs : EventArgs
  {
    public Guid TourId
    {
      get
      {
        return _tourId;
      }
      set
      {
        _tourId = value;
      }
    }

    private Guid _tourId;
  }
}
