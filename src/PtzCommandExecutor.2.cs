/*
 * Turns camera commands into calls on a PTZ controller, mapping coordinates from a rotated video
 * view into the camera's own frame. Execute initializes lazily on its first call by reinitializing
 * the controller, caching capabilities and loading preset names, then dispatches on the command's
 * runtime type. Preset and capability queries are answered from cached state through NewEvent.
 * Stop, home and preset moves go straight to the controller, and the remaining commands re-read
 * capabilities and throw NotSupportedException when the camera lacks the feature. Move, point and
 * area commands pass through the rotation helpers, and moves then pass through AdjustDirection.
 * Infrared and wiper toggles flip locally kept flags.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.Commands.PTZ;
using Gardalor.IpDevices.Commands.PTZ.Feature;
using Gardalor.IpDevices.Commands.PTZ.Iris;
using Gardalor.IpDevices.Commands.PTZ.Position;
using Gardalor.IpDevices.PTZ;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.NonSaveableEvents.ClientServer;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;

class PtzCommandExecutor : IDisposable, ICameraController
{
    private readonly IPtzController _ptzController;

    /// <summary>
    /// Gives the rotation mode for each stream type. It is stored as passed and not checked for
    /// null, and a stream type missing from it makes the dictionary indexer throw
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<StreamTypes, CameraStreamSettings> _streamsSettings;

    /// <summary>
    /// Set to true only after the first Execute has finished initialization, and never reset.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Holds the state this instance last requested, not a value read back from the camera; toggle
    /// commands flip it.
    /// </summary>
    private bool _infraredLightEnabled;

    private bool _wiperEnabled;

    /// <summary>
    /// Read once at initialization and used only to answer GetCapabilitiesPtzCommand; the other
    /// capability checks call the controller again.
    /// </summary>
    private PtzCapabilities _capabilities;

    private string[] _presetsNames;

    /// <summary>
    /// Passed by ref to FrameRateLimits.IsIntervalElapsed so that helper can update it; it is null
    /// before the first check.
    /// </summary>
    private int? _lastPresetsRefresh;

    /// <summary>
    /// 300000 ms is five minutes. RefreshPresetsNames passes the literal 300000.0 rather than this
    /// constant.
    /// </summary>
    private const int PresetsRefreshIntervalMs = 300000;

    /// <summary>
    /// Raised through OnNewEvent to deliver the preset list, the capabilities and the absolute
    /// position.
    /// </summary>
    public event EventHandler<Gardalor.EventArg<RawEvent>> NewEvent;

    /// <summary>
    /// A null controller is rejected at once; the stream settings are kept as given.
    /// </summary>
    public PtzCommandExecutor(IPtzController ptzController, Dictionary<StreamTypes, CameraStreamSettings> streamsSettings)
    {
        if (ptzController == null)
        {
            throw new ArgumentNullException(nameof(ptzController));
        }
        _ptzController = ptzController;
        _streamsSettings = streamsSettings;
    }

    private RotationModes RotationModeFromStreamType(StreamTypes streamType)
    {
        return _streamsSettings[streamType].RotationMode;
    }

    /// <summary>
    /// Returns false when the camera cannot move in the requested direction. A diagonal the camera
    /// lacks is reduced to its larger axis, or to the one axis it supports. Example: pan 3, tilt 5
    /// with Right and Up but no PanTiltRightUp gives tilt greater than pan, so pan becomes 0 and
    /// the move is (0, 5). With only Right the move is (3, 0). Values may be changed through the
    /// ref parameters even when true is returned.
    /// </summary>
    private bool AdjustDirection(PanTiltDirection supported, ref int pan, ref int tilt)
    {
        // When the server does not report directions, the move is accepted unchanged.
        if (supported == PanTiltDirection.UndefinedByServer)
        {
            return true;
        }

        bool canLeft = supported.HasFlag(PanTiltDirection.Left);
        bool canRight = supported.HasFlag(PanTiltDirection.Right);
        bool canUp = supported.HasFlag(PanTiltDirection.Up);
        bool canDown = supported.HasFlag(PanTiltDirection.Down);
        // Single-axis moves are checked against the matching direction flag. A (0, 0) move passes
        // every test and returns true.
        if (tilt == 0)
        {
            if (pan > 0 && !canRight || pan < 0 && !canLeft)
            {
                return false;
            }
        } else if (pan == 0)
        {
            if (tilt > 0 && !canUp || tilt < 0 && !canDown)
            {
                return false;
            }
        }

        // Each diagonal branch runs only when the matching diagonal flag is absent; when it is
        // present, the move is accepted without checking the single-axis flags. On a tie such as
        // pan 4, tilt 4, tilt is zeroed and pan kept.
        if (tilt > 0 && pan > 0 && !supported.HasFlag(PanTiltDirection.PanTiltRightUp))
        {
            if (canRight & canUp)
            {
                if (tilt > pan)
                {
                    pan = 0;
                } else
                {
                    tilt = 0;
                }
            } else if (canRight)
            {
                tilt = 0;
            } else if (canUp)
            {
                pan = 0;
            } else
            {
                return false;
            }
        } else if (tilt > 0 && pan < 0 && !supported.HasFlag(PanTiltDirection.PanTiltLeftUp))
        {
            if (canLeft & canUp)
            {
                if (tilt > -pan)
                {
                    pan = 0;
                } else
                {
                    tilt = 0;
                }
            } else if (canLeft)
            {
                tilt = 0;
            } else if (canUp)
            {
                pan = 0;
            } else
            {
                return false;
            }
        } else if (tilt < 0 && pan > 0 && !supported.HasFlag(PanTiltDirection.PanTiltRightDown))
        {
            if (canRight & canDown)
            {
                if (-tilt > pan)
                {
                    pan = 0;
                } else
                {
                    tilt = 0;
                }
            } else if (canRight)
            {
                tilt = 0;
            } else if (canDown)
            {
                pan = 0;
            } else
            {
                return false;
            }
        } else if (tilt < 0 && pan < 0 && !supported.HasFlag(PanTiltDirection.PanTiltLeftDown))
        {
            if (canLeft & canDown)
            {
                // Both values are negative here, so tilt < pan means the tilt magnitude is larger:
                // tilt -5, pan -3 zeroes pan, and a tie keeps pan.
                if (tilt < pan)
                {
                    pan = 0;
                } else
                {
                    tilt = 0;
                }
            } else if (canLeft)
            {
                tilt = 0;
            } else if (canDown)
            {
                pan = 0;
            } else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Maps a view-space direction into the camera's direction. For 180 degrees both signs flip.
    /// For 90 degrees (pan, tilt) becomes (tilt, -pan), so pan 1, tilt 0 becomes pan 0, tilt -1.
    /// For minus 90 it becomes (-tilt, pan), so pan 1, tilt 0 becomes pan 0, tilt 1. Any other mode
    /// leaves the values as they are.
    /// </summary>
    private void ApplyRotationForMove(RotationModes videoStreamRotation, ref int pan, ref int tilt)
    {
        if (videoStreamRotation == RotationModes.DegreesOn180)
        {
            pan = -pan;
            tilt = -tilt;
            return;
        }
        if (videoStreamRotation == RotationModes.DegreesOn90)
        {
            int oldPan = pan;
            pan = tilt;
            tilt = -oldPan;
            return;
        }
        if (videoStreamRotation == RotationModes.DegreesMinus90)
        {
            int oldPan = pan;
            pan = -tilt;
            tilt = oldPan;
        }
    }

    /// <summary>
    /// Rotates a clicked point about the frame centre so it matches the camera's unrotated image.
    /// For 90 degree modes the point is moved back about the centre of the camera's frame, whose
    /// width and height are the clicked frame's swapped.
    /// </summary>
    private Point ApplyRotationForMoveTo(RotationModes videoStreamRotation, Point point, Size frameSize)
    {
        // With no rotation the point is already in the camera's frame.
        if (videoStreamRotation == RotationModes.DegreesOn0)
        {
            return point;
        }
        // In WPF default(Matrix) acts as the identity. Translate and Rotate each append, so the
        // steps apply in call order: shift the centre to the origin, rotate, then shift to the
        // camera frame's centre.
        System.Windows.Media.Matrix matrix = default(System.Windows.Media.Matrix);
        matrix.Translate(-frameSize.Width / 2.0, -frameSize.Height / 2.0);
        // A mode not listed keeps angle 0 and an unswapped size, so the two shifts cancel and the
        // point comes back unchanged.
        int angle = 0;
        if (videoStreamRotation == RotationModes.DegreesOn180)
        {
            angle = 180;
        }
        else if (videoStreamRotation == RotationModes.DegreesOn90)
        {
            angle = 90;
        }
        else if (videoStreamRotation == RotationModes.DegreesMinus90)
        {
            angle = -90;
        }

        // Rotate takes degrees. Example: 640x480 frame, DegreesOn90, point (640, 0) becomes (320,
        // -240) after the shift, (240, 320) after rotating, and (480, 640) after shifting by the
        // centre of the 480x640 camera frame. The view centre (320, 240) lands on the camera
        // centre (240, 320).
        matrix.Rotate(angle);
        Size cameraFrameSize = CameraFrameSize(videoStreamRotation, frameSize);
        matrix.Translate(cameraFrameSize.Width / 2.0, cameraFrameSize.Height / 2.0);
        return matrix.Transform(point);
    }

    /// <summary>
    /// The camera's own frame: for 90 degree modes it has the clicked frame's width and height swapped.
    /// </summary>
    private static Size CameraFrameSize(RotationModes videoStreamRotation, Size frameSize)
    {
        // Only the two 90 degree modes swap the sides; 0, 180 and any other mode keep the clicked
        // frame's size.
        bool swapSides = videoStreamRotation == RotationModes.DegreesOn90 || videoStreamRotation == RotationModes.DegreesMinus90;
        return swapSides ? new Size(frameSize.Height, frameSize.Width) : frameSize;
    }

    /// <summary>
    /// Applies the same transform as ApplyRotationForMoveTo to the rectangle's two opposite
    /// corners.
    /// </summary>
    private System.Windows.Rect ApplyRotationForAreaZoom(RotationModes videoStreamRotation, System.Windows.Rect rectangle, Size frameSize)
    {
        if (videoStreamRotation == RotationModes.DegreesOn0)
        {
            return rectangle;
        }
        System.Windows.Media.Matrix matrix = default(System.Windows.Media.Matrix);
        matrix.Translate(-frameSize.Width / 2.0, -frameSize.Height / 2.0);
        int angle = 0;
        if (videoStreamRotation == RotationModes.DegreesOn180)
        {
            angle = 180;
        }
        else if (videoStreamRotation == RotationModes.DegreesOn90)
        {
            angle = 90;
        }
        else if (videoStreamRotation == RotationModes.DegreesMinus90)
        {
            angle = -90;
        }

        matrix.Rotate(angle);
        Size cameraFrameSize = CameraFrameSize(videoStreamRotation, frameSize);
        matrix.Translate(cameraFrameSize.Width / 2.0, cameraFrameSize.Height / 2.0);
        // Transform rewrites the array in place.
        System.Windows.Point[] array = new Point[2] { rectangle.TopLeft, rectangle.BottomRight };
        matrix.Transform(array);
        // Rect(Point, Point) builds the smallest rectangle holding both points, so corners that
        // swap places under rotation still give a valid rectangle. Example: 640x480, DegreesOn180,
        // (0,0)-(100,50) maps to corners (640,480) and (540,430), giving Rect(540, 430, 100, 50).
        return new System.Windows.Rect(array[0], array[1]);
    }

    private void RefreshPresetsNames()
    {
        // The controller is queried only when the helper reports that the interval has passed;
        // otherwise the cached names stay.
        if (FrameRateLimits.IsIntervalElapsed(ref _lastPresetsRefresh, 300000.0, true))
        {
            _presetsNames = _ptzController.GetPresetsNames();
        }
    }

    public void Execute(CameraCommand command)
    {
        // Initialization runs before the first command of any type. If one of these calls throws,
        // _initialized stays false and the next Execute tries again.
        if (!_initialized)
        {
            _ptzController.Reinitialization();
            _capabilities = _ptzController.GetCapabilities();
            RefreshPresetsNames();
            _initialized = true;
        }
        // Type tests run in this order, so a command type derived from an earlier-tested type is
        // handled by the earlier branch. Presets are answered from the cache first and refreshed
        // afterwards, so a newly fetched list is seen only in the next query's event.
        if (command is PresetsQueryPtzCommand)
        {
            OnNewEvent(new PtzPresetRefreshEvent(_presetsNames));
            RefreshPresetsNames();
        }
        else if (command is GetCapabilitiesPtzCommand)
        {
            // Sends an empty capabilities object when none were cached.
            OnNewEvent(new PtzCapabilitiesEvent(_capabilities ?? new PtzCapabilities()));
        }
        else if (command is StopPtzCommand)
        {
            _ptzController.Stop();
        }
        else if (command is GoHomePtzCommand)
        {
            _ptzController.MoveToHome();
        }
        else if (command is GoToPresetPtzCommand)
        {
            // PresetIndex counts from 1 and the controller counts from 0: index 3 becomes 2, and
            // index 0 or below clamps to 0.
            int num = (command as GoToPresetPtzCommand).PresetIndex - 1;
            if (num < 0)
            {
                num = 0;
            }
            _ptzController.SetPresetPosition(num);
        }
        else
        {
            // Read again for each of these commands, so a change in the camera's capabilities is
            // seen without reinitialization.
            PtzCapabilities ptzCapabilities = _ptzController.GetCapabilities();
            if (command is MovePtzCommand)
            {
                if (ptzCapabilities.SupportedStepMoveDirections == PanTiltDirection.None)
                {
                    throw new NotSupportedException("Команда MovePtzCommand не поддерживается");
                }
                MovePtzCommand moveCommand = command as MovePtzCommand;
                int pan = moveCommand.PanStep;
                int tilt = moveCommand.TiltStep;
                // Rotation comes before AdjustDirection, so the check uses the camera's own
                // directions. Example: in a 90 degree view pan 2, tilt 0 becomes pan 0, tilt -2,
                // which throws if Down is not supported.
                ApplyRotationForMove(RotationModeFromStreamType(moveCommand.StreamType), ref pan, ref tilt);
                if (!AdjustDirection(ptzCapabilities.SupportedStepMoveDirections, ref pan, ref tilt))
                {
                    // The message reports the signs of the values after rotation and adjustment,
                    // not the values sent.
                    throw new NotSupportedException($"Невозможно выполнить команду MovePtzCommand. Направление {Math.Sign(pan)}, {Math.Sign(tilt)} не поддерживается.");
                }
                _ptzController.StepMove(pan, tilt);
            }
            else if (command is StartMovePtzCommand)
            {
                if (ptzCapabilities.SupportedContiniousMoveDirections == PanTiltDirection.None)
                {
                    throw new NotSupportedException("Команда StartMovePtzCommand не поддерживается");
                }
                StartMovePtzCommand startMoveCommand = command as StartMovePtzCommand;
                int pan = startMoveCommand.PanSpeed;
                int tilt = startMoveCommand.TiltSpeed;
                ApplyRotationForMove(RotationModeFromStreamType(startMoveCommand.StreamType), ref pan, ref tilt);
                if (!AdjustDirection(ptzCapabilities.SupportedContiniousMoveDirections, ref pan, ref tilt))
                {
                    throw new NotSupportedException($"Невозможно выполнить команду StartMovePtzCommand. Направление {Math.Sign(pan)}, {Math.Sign(tilt)} не поддерживается.");
                }
                _ptzController.ContiniousMove(pan, tilt);
            }
            else if (command is ZoomPtzCommand)
            {
                if (!ptzCapabilities.ZoomSupports)
                {
                    throw new NotSupportedException("Команда ZoomPtzCommand не поддерживается");
                }
                ZoomPtzCommand zoomPtzCommand = command as ZoomPtzCommand;
                // The sign picks the direction; a zero step goes to StepZoomOut(0). Math.Abs
                // throws OverflowException for int.MinValue, here and in the other sign-split
                // branches.
                if (zoomPtzCommand.ZoomStep > 0)
                {
                    _ptzController.StepZoomIn(zoomPtzCommand.ZoomStep);
                }
                else
                {
                    _ptzController.StepZoomOut(Math.Abs(zoomPtzCommand.ZoomStep));
                }
            }
            else if (command is StartZoomPtzCommand)
            {
                if (!ptzCapabilities.ZoomSupports)
                {
                    throw new NotSupportedException("Команда StartZoomPtzCommand не поддерживается");
                }
                StartZoomPtzCommand startZoomPtzCommand = command as StartZoomPtzCommand;
                if (startZoomPtzCommand.ZoomSpeed > 0)
                {
                    _ptzController.ContiniousZoomIn(startZoomPtzCommand.ZoomSpeed);
                }
                else
                {
                    _ptzController.ContiniousZoomOut(Math.Abs(startZoomPtzCommand.ZoomSpeed));
                }
            }
            else if (command is MoveToPtzCommand)
            {
                if (!ptzCapabilities.MoveToSupports)
                {
                    throw new NotSupportedException("Команда MoveTo не поддерживается");
                }
                MoveToPtzCommand moveToPtzCommand = command as MoveToPtzCommand;
                // The point is mapped into the camera's frame and its size is swapped for 90
                // degree modes; the int casts below truncate both.
                Point point = ApplyRotationForMoveTo(RotationModeFromStreamType(moveToPtzCommand.StreamType), moveToPtzCommand.Point, moveToPtzCommand.FrameSize);
                Size frameSize = CameraFrameSize(RotationModeFromStreamType(moveToPtzCommand.StreamType), moveToPtzCommand.FrameSize);
                _ptzController.MoveTo(new System.Drawing.Point((int)point.X, (int)point.Y), new System.Drawing.Size((int)frameSize.Width, (int)frameSize.Height));
            }
            else if (command is ShowRectPtzCommand)
            {
                if (!ptzCapabilities.AreaZoomSupports)
                {
                    throw new NotSupportedException("Команда ShowRect не поддерживается");
                }
                ShowRectPtzCommand showRectPtzCommand = command as ShowRectPtzCommand;
                // Left, Top, Width and Height are each truncated separately, so the sent rectangle
                // can lose up to a pixel on each edge.
                System.Windows.Rect rectangle = ApplyRotationForAreaZoom(RotationModeFromStreamType(showRectPtzCommand.StreamType), showRectPtzCommand.Rect, showRectPtzCommand.FrameSize);
                Size frameSize = CameraFrameSize(RotationModeFromStreamType(showRectPtzCommand.StreamType), showRectPtzCommand.FrameSize);
                _ptzController.ShowRect(new Rectangle((int)rectangle.Left, (int)rectangle.Top, (int)rectangle.Width, (int)rectangle.Height), new System.Drawing.Size((int)frameSize.Width, (int)frameSize.Height));
            }
            else if (command is SetAutoFoucsPtzCommand)
            {
                if (!ptzCapabilities.AutoFocusSupports)
                {
                    throw new NotSupportedException("Команда AutoFocus не поддерживается");
                }
                _ptzController.SetAutoFocus();
            }
            else if (command is ChangeFocusPtzCommand)
            {
                if (!ptzCapabilities.ManualFocusSupports)
                {
                    throw new NotSupportedException("Команда ChangeFocusPtzCommand не поддерживается");
                }
                ChangeFocusPtzCommand changeFocusPtzCommand = command as ChangeFocusPtzCommand;
                // Positive steps focus far; zero or negative steps focus near.
                if (changeFocusPtzCommand.FocusStep > 0)
                {
                    _ptzController.FocusFar(changeFocusPtzCommand.FocusStep);
                }
                else
                {
                    _ptzController.FocusNear(Math.Abs(changeFocusPtzCommand.FocusStep));
                }
            }
            else if (command is StartChangeFocusPtzCommand)
            {
                if (!ptzCapabilities.ManualFocusSupports)
                {
                    throw new NotSupportedException("Команда StartChangeFocusPtzCommand не поддерживается");
                }
                StartChangeFocusPtzCommand startChangeFocusPtzCommand = command as StartChangeFocusPtzCommand;
                if (startChangeFocusPtzCommand.Speed > 0)
                {
                    _ptzController.ContiniousFocusFar(startChangeFocusPtzCommand.Speed);
                }
                else
                {
                    _ptzController.ContiniousFocusNear(Math.Abs(startChangeFocusPtzCommand.Speed));
                }
            }
            else if (command is SwitchInfraredLightPtzCommand)
            {
                if (!ptzCapabilities.InfraredLightSupports)
                {
                    throw new NotSupportedException("Команда SwitchInfraredLightPtzCommand не поддерживается");
                }
                // The toggle follows the local flag, not the camera, so the first command after
                // construction turns the light on.
                if (!_infraredLightEnabled)
                {
                    _infraredLightEnabled = true;
                    _ptzController.TurnOnInfraredLight();
                }
                else
                {
                    _infraredLightEnabled = false;
                    _ptzController.TurnOffInfraredLight();
                }
            }
            else if (command is SwitchWiperPtzCommand)
            {
                if (!ptzCapabilities.WipersControlSupports)
                {
                    throw new NotSupportedException("Команда SwitchWiperPtzCommand не поддерживается");
                }
                // Same local toggle as the infrared light: the first command after construction
                // turns the wiper on.
                if (!_wiperEnabled)
                {
                    _wiperEnabled = true;
                    _ptzController.TurnOnWiper();
                }
                else
                {
                    _wiperEnabled = false;
                    _ptzController.TurnOffWiper();
                }
            }
            else if (command is RunWasherPtzCommand)
            {
                if (!ptzCapabilities.WasherControlSupports)
                {
                    throw new NotSupportedException("Команда RunWasherPtzCommand не поддерживается");
                }
                _ptzController.RunWasher();
            }
            else if (command is SetRelativePositionPtzCommand)
            {
                if (!ptzCapabilities.SetRelativePositionSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"SetRelativePosition\"");
                }
                // A direct cast, so a controller that does not implement IPtzControllerV32 makes
                // it throw InvalidCastException; the other IPtzControllerV32 branches behave the
                // same.
                IPtzControllerV32 extendedController = (IPtzControllerV32)_ptzController;
                SetRelativePositionPtzCommand setRelativePositionPtzCommand = command as SetRelativePositionPtzCommand;
                extendedController.SetRelativeCamerasPosition(setRelativePositionPtzCommand.PanRelativePositionInDegrees, setRelativePositionPtzCommand.TiltRelativePositionInDegrees, setRelativePositionPtzCommand.ZoomRelativeFactor);
            }
            else if (command is GetAbsolutePositionPtzCommand)
            {
                if (!ptzCapabilities.GetAbsolutePositionSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"GetAbsolutePosition\"");
                }
                // The position is not returned from Execute but delivered to NewEvent subscribers.
                CameraAbsolutePositionPtzEvent eventObj = new CameraAbsolutePositionPtzEvent(((IPtzControllerV32)_ptzController).GetAbsolutePosition());
                OnNewEvent(eventObj);
            }
            else if (command is SetAbsolutePositionPtzCommand)
            {
                if (!ptzCapabilities.SetAbsolutePositionSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"SetAbsolutePosition\"");
                }
                IPtzControllerV32 extendedController = (IPtzControllerV32)_ptzController;
                SetAbsolutePositionPtzCommand setAbsolutePositionPtzCommand = command as SetAbsolutePositionPtzCommand;
                extendedController.SetAbsolutePosition(setAbsolutePositionPtzCommand.PanAbsolutePositionInDegrees, setAbsolutePositionPtzCommand.TiltAbsolutePositionInDegrees, setAbsolutePositionPtzCommand.ZoomAbsoluteFactor);
            }
            else if (command is BlackAndWhiteModePtzCommand)
            {
                if (!ptzCapabilities.BlackWhiteModeSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"BlackWhiteMode\"");
                }
                IPtzControllerV32 extendedController = (IPtzControllerV32)_ptzController;
                if ((command as BlackAndWhiteModePtzCommand).BlackWhiteModeEnabled)
                {
                    extendedController.TurnOnBlackAndWhiteMode();
                }
                else
                {
                    extendedController.TurnOffBlackAndWhiteMode();
                }
            }
            else if (command is BackLightModePtzCommand)
            {
                // This command is gated by the NightModeSupports capability.
                if (!ptzCapabilities.NightModeSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"BackLight\"");
                }
                IPtzControllerV32 extendedController = (IPtzControllerV32)_ptzController;
                if ((command as BackLightModePtzCommand).BackLightModeEnabled)
                {
                    extendedController.TurnOnBackLightMode();
                }
                else
                {
                    extendedController.TurnOffBackLightMode();
                }
            }
            else if (command is ChangeIrisPtzCommand)
            {
                if (!ptzCapabilities.ManualIrisSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"ChangeIris\"");
                }
                ChangeIrisPtzCommand changeIrisPtzCommand = command as ChangeIrisPtzCommand;
                // Unlike zoom and focus, a zero step goes to the opening side, IrisOpen(0).
                if (changeIrisPtzCommand.IrisStep >= 0)
                {
                    _ptzController.IrisOpen(changeIrisPtzCommand.IrisStep);
                }
                else
                {
                    _ptzController.IrisClose(Math.Abs(changeIrisPtzCommand.IrisStep));
                }
            }
            else if (command is SetAutoIrisPtzCommand)
            {
                if (!ptzCapabilities.AutoIrisSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"SetAutoIris\"");
                }
                _ptzController.SetAutoIris();
            }
            else if (command is SwitchInfraredLightPtzCommandWithSettingState)
            {
                if (!ptzCapabilities.InfraredLightSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"SwitchInfraredLight\"");
                }
                SwitchInfraredLightPtzCommandWithSettingState switchInfraredLightPtzCommandWithSettingState = command as SwitchInfraredLightPtzCommandWithSettingState;
                // Sets the flag to the requested state, so a later SwitchInfraredLightPtzCommand
                // toggles from this state.
                _infraredLightEnabled = switchInfraredLightPtzCommandWithSettingState.InfraredLightEnabled;
                if (_infraredLightEnabled)
                {
                    _ptzController.TurnOnInfraredLight();
                }
                else
                {
                    _ptzController.TurnOffInfraredLight();
                }
            }
            else
            {
                // A null command passes every type test and reaches here, where GetType throws
                // NullReferenceException.
                throw new NotSupportedException(string.Format("Неизвестный тип команды {0}", command.GetType().FullName));
            }
        }
    }

    public void Dispose()
    {
        // Cleanup is left to the controller; the cached state of this instance is not reset.
        _ptzController.CleanUp();
    }

    protected void OnNewEvent(RawEvent eventObj)
    {
        // Copying the delegate to a local first means a handler removed between the null check and
        // the call cannot cause a NullReferenceException.
        EventHandler<Gardalor.EventArg<RawEvent>> eventHandler = this.NewEvent;
        eventHandler?.Invoke(this, new Gardalor.EventArg<RawEvent>(eventObj));
    }
}
