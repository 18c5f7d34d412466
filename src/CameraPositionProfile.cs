/*
 * Maps a camera mounting mode to descriptive flags plus a localized display name, and separately
 * to the object classes allowed for detection in that mode. The constructor stores the mode and
 * fills the flags through a switch. The static method needs no instance and builds a fresh list on
 * every call.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Gardalor.Analysis;
using Localization;

public class CameraPositionProfile
{
  public CamerasPositions CamPos;

  /// <summary>
  /// Имя позиции камеры для интерфейса
  /// </summary>
  public string DisplayName;

  public bool IsMountedHigh;

  public bool IsStreet;

  public bool IsHorizontal;

  public bool IsLargeScene;

  public CameraPositionProfile(CamerasPositions position)
  {
    CamPos = position;
    // Only the five listed modes set fields; any other value leaves DisplayName null and all four
    // flags false.
    switch (position)
    {
      // This is the only mode whose IsMountedHigh is false.
      case CamerasPositions.StreetHorizontal:
        DisplayName = Strings.Common.Analysis.CamPosStreetHorizontal;
        IsMountedHigh = false;
        IsLargeScene = true;
        IsHorizontal = true;
        IsStreet = true;
        break;
      case CamerasPositions.StreetVertical:
        DisplayName = Strings.Common.Analysis.CamPosStreetVertical;
        IsMountedHigh = true;
        IsLargeScene = true;
        IsHorizontal = false;
        IsStreet = true;
        break;
      case CamerasPositions.BigRoomHorizontal:
        DisplayName = Strings.Common.Analysis.CamPosBigRoomHorizontal;
        IsMountedHigh = true;
        IsLargeScene = true;
        IsHorizontal = true;
        IsStreet = false;
        break;
      case CamerasPositions.SmallRoomHorizontal:
        DisplayName = Strings.Common.Analysis.CamPosSmallRoomHorizontal;
        IsMountedHigh = true;
        IsLargeScene = false;
        IsHorizontal = true;
        IsStreet = false;
        break;
      case CamerasPositions.RoomVertical:
        DisplayName = Strings.Common.Analysis.CamPosRoomVertical;
        IsMountedHigh = true;
        IsLargeScene = false;
        IsHorizontal = false;
        IsStreet = false;
        break;
    }
  }

  /// <summary>
  /// Разрешенные классы объектов для заданного режима работы камеры
  /// </summary>
  /// <param name="cp"></param>
  public static List<PossibleClasses> GetDetectableClasses(CamerasPositions cp)
  {
    // Every mode allows Human and Head, and only the two street modes add Car. Each call returns a
    // new list, so a caller can change it without affecting other callers.
    switch (cp)
    {
      case CamerasPositions.StreetHorizontal:
        return new List<PossibleClasses> { PossibleClasses.Human, PossibleClasses.Car, PossibleClasses.Head };
      case CamerasPositions.StreetVertical:
        return new List<PossibleClasses> { PossibleClasses.Human, PossibleClasses.Car, PossibleClasses.Head };
      case CamerasPositions.SmallRoomHorizontal:
        return new List<PossibleClasses> { PossibleClasses.Human, PossibleClasses.Head };
      case CamerasPositions.BigRoomHorizontal:
        return new List<PossibleClasses> { PossibleClasses.Human, PossibleClasses.Head };
      case CamerasPositions.RoomVertical:
        return new List<PossibleClasses> { PossibleClasses.Human, PossibleClasses.Head };
      default:
        // Debug.Assert runs only in debug builds; in release builds an unknown mode silently falls
        // through to the empty list below.
        Debug.Assert(false, "Invalid CamerasPositions");
        break;
    }
    return new List<PossibleClasses>();
  }
}
