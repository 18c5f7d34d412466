/*
 * Maps a camera mounting position to a label, four descriptive flags, and the object classes worth
 * detecting there. The constructor sets the label and flags with a switch on the position. The
 * static GetPossibleClasses switches on the same enum by itself, so callers need no instance to
 * learn the classes.
 */
using Gardalor.Analysis;
using System.Collections.Generic;
using CommonTools.Indexator;
using CamerasPositions = CommonTools.Indexator.CamerasPositions;
using static Localization.Strings.Common;

public class CameraProfile
{
    public CamerasPositions Position;
    public string Label;

    /// <summary>
    /// These flags are set only by the constructor, but as public fields they can be overwritten
    /// later.
    /// </summary>
    public bool IsLargeArea;
    public bool IsWallView;
    public bool IsHorizontal;
    public bool IsStreetView;

    public CameraProfile(CamerasPositions pos)
    {
        Position = pos;

        // A position that matches no case leaves Label null and every flag false, because the
        // fields keep their default values.
        switch (pos)
        {
            case CamerasPositions.StreetHorizontal:
                {
                    Label = Analysis.CamPosStreetHorizontal;
                    // Only this horizontal street position sets IsWallView to false; every other
                    // listed position sets it true.
                    IsWallView = false;
                    IsLargeArea = true;
                    IsHorizontal = true;
                    IsStreetView = true;
                    break;
                }

            case CamerasPositions.StreetVertical:
                {
                    Label = Analysis.CamPosStreetVertical;
                    IsWallView = true;
                    IsLargeArea = true;
                    IsHorizontal = false;
                    IsStreetView = true;
                    break;
                }

            case CamerasPositions.BigRoomHorizontal:
                {
                    Label = Analysis.CamPosBigRoomHorizontal;
                    IsWallView = true;
                    IsLargeArea = true;
                    IsHorizontal = true;
                    IsStreetView = false;
                    break;
                }

            case CamerasPositions.SmallRoomHorizontal:
                {
                    Label = Analysis.CamPosSmallRoomHorizontal;
                    IsWallView = true;
                    IsLargeArea = false;
                    IsHorizontal = true;
                    IsStreetView = false;
                    break;
                }

            case CamerasPositions.RoomVertical:
                {
                    Label = Analysis.CamPosRoomVertical;
                    IsWallView = true;
                    IsLargeArea = false;
                    IsHorizontal = false;
                    IsStreetView = false;
                    break;
                }
        }
    }

    /// <summary>
    /// Street positions add Car to Human and Head, while room positions give only Human and Head.
    /// Each call builds a new list, so a caller can change it without affecting later calls.
    /// </summary>
    public static List<PossibleClasses> GetPossibleClasses(CamerasPositions pos)
    {
        switch (pos)
        {
            case CamerasPositions.StreetHorizontal:
                {
                    return new List<PossibleClasses>() { PossibleClasses.Human, PossibleClasses.Car, PossibleClasses.Head };
                }
            case CamerasPositions.StreetVertical:
                {
                    return new List<PossibleClasses>() { PossibleClasses.Human, PossibleClasses.Car, PossibleClasses.Head };
                }
            case CamerasPositions.SmallRoomHorizontal:
                {
                    return new List<PossibleClasses>() { PossibleClasses.Human, PossibleClasses.Head };
                }
            case CamerasPositions.BigRoomHorizontal:
                {
                    return new List<PossibleClasses>() { PossibleClasses.Human, PossibleClasses.Head };
                }
            case CamerasPositions.RoomVertical:
                {
                    return new List<PossibleClasses>() { PossibleClasses.Human, PossibleClasses.Head };
                }
        }

        // Any unlisted position yields an empty list rather than null, so callers can iterate over
        // the result without a null check.
        return new List<PossibleClasses>();
    }
}
