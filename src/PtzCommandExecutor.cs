/*
 * Turns camera commands into calls on a PTZ controller and reports query results back as raw
 * events. The first Execute call reinitializes the controller, caches its capabilities and loads
 * preset names; each later call dispatches on the command's runtime type. Preset, capability,
 * stop, home and go-to-preset commands use that cached state, while every other branch reads
 * capabilities afresh and throws NotSupportedException when the needed feature is missing.
 * Movement, move-to and area-zoom input is first mapped through the rotation mode configured for
 * the command's stream, so a direction or point chosen on a rotated picture reaches the camera in
 * its own axes. Infrared and wiper toggles keep their on/off state locally, and NewEvent is raised
 * synchronously on the thread that calls Execute.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.PTZ;

using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.NonSaveableEvents.ClientServer;
using Commands = Gardalor.IpDevices.Commands;
using Math = System.Math;

internal class PtzCommandExecutor : IDisposable, IRawEventSource
{
    /// <summary>
    /// Checked for null in the constructor, so every branch can call it without a check.
    /// </summary>
    private readonly IPtzController _ptzController;
    /// <summary>
    /// Set only after reinitialization, capability read and preset refresh all return; if any of
    /// them throws, the whole initialization runs again on the next Execute.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// The infrared state this object last sent, not one read from the camera; it starts false, so
    /// the first toggle turns the light on.
    /// </summary>
    private bool _infraredLightEnabled;
    /// <summary>
    /// The wiper state this object last sent, starting false, read and flipped only by the wiper
    /// toggle command.
    /// </summary>
    private bool _wipersEnabled;
    /// <summary>
    /// Cached once during initialization and used only to answer capability queries.
    /// </summary>
    private PtzCapabilities _ptzCapabilities;
    /// <summary>
    /// Preset names from the controller, replaced whenever RefreshPresetsIfNeccessary decides to
    /// refetch them.
    /// </summary>
    private string[] _presets;
    /// <summary>
    /// Refresh timestamp owned by DateTimeExtensions2.ResetTickIfExpired, which reads and resets it
    /// through the ref parameter; null before the first refresh.
    /// </summary>
    private int? _presetsRefreshTick;
    /// <summary>
    /// Looked up by each command's stream type; Dictionary's indexer throws KeyNotFoundException
    /// when that stream type has no entry.
    /// </summary>
    private readonly Dictionary<StreamTypes, CameraStreamSettings> _streamsSettings;

    public PtzCommandExecutor(IPtzController ptzController,
                              Dictionary<StreamTypes, CameraStreamSettings> streamsSettings)
    {
        // Only the controller is validated; the settings dictionary is first used when a rotation
        // lookup runs.
        if (ptzController == null)
        {
            throw new ArgumentNullException("ptzController");
        }
        _ptzController = ptzController;
        _streamsSettings = streamsSettings;
    }

    private RotationModes RotationModeFromStreamType(StreamTypes streamType)
    {
        // The rotation mode configured for a stream decides how view-relative movement and
        // coordinates map to camera axes.
        return _streamsSettings[streamType].RotationMode;
    }

    /// <summary>
    /// Fits a requested pan/tilt, whose signs give the direction, to the supported directions. It
    /// returns false when the move cannot be made, and otherwise may zero one axis to turn an
    /// unsupported diagonal into a straight move. Example: with PanRight and TiltUp but no
    /// PanRightTiltUpSupport, pan 3 and tilt 5 become pan 0 and tilt 5.
    /// </summary>
    private bool GetModifiedDirections(PanTiltDirection supportedDirections,
                                       ref int panDirection, ref int tiltDirection)
    {
        // All skips every check and leaves both values unchanged.
        if (supportedDirections == PanTiltDirection.All)
        {
            return true;
        }

        bool panLeftSupported = supportedDirections.HasFlag(PanTiltDirection.PanLeft);
        bool panRightSupported = supportedDirections.HasFlag(PanTiltDirection.PanRight);
        bool tiltUpSupported = supportedDirections.HasFlag(PanTiltDirection.TiltUp);
        bool tiltDownSupported = supportedDirections.HasFlag(PanTiltDirection.TiltDown);

        // Rejects a pure single-axis request whose direction is missing; && binds tighter than ||.
        // A zero/zero request, and diagonals, get past this test.
        if (tiltDirection == 0 && ((panDirection > 0 && !panRightSupported) || (panDirection < 0 && !panLeftSupported)) ||
            panDirection == 0 && ((tiltDirection > 0 && !tiltUpSupported) || (tiltDirection < 0 && !tiltDownSupported)))
        {
            return false;
        }

        // Up-right diagonal without diagonal support: if both straight directions are allowed, the
        // larger magnitude wins; on a tie (pan 4, tilt 4) tilt is zeroed and the camera pans.
        if (tiltDirection > 0 && panDirection > 0 && !supportedDirections.HasFlag(PanTiltDirection.PanRightTiltUpSupport))
        {
            if (panRightSupported && tiltUpSupported)
            {
                if (tiltDirection > panDirection)
                {
                    panDirection = 0;
                }
                else
                {
                    tiltDirection = 0;
                }
            }
            else if (panRightSupported)
            {
                tiltDirection = 0;
            }
            else if (tiltUpSupported)
            {
                panDirection = 0;
            }
            else
            {
                return false;
            }
        }
        else if (tiltDirection > 0 && panDirection < 0 && !supportedDirections.HasFlag(PanTiltDirection.PanLeftTiltUpSupport))
        {
            // Only here are both single directions available, so the request degrades to whichever
            // axis was asked for more strongly.
            if (panLeftSupported && tiltUpSupported)
            {
                if (tiltDirection > -panDirection)
                {
                    panDirection = 0;
                }
                else
                {
                    tiltDirection = 0;
                }
            }
            else if (panLeftSupported)
            {
                tiltDirection = 0;
            }
            else if (tiltUpSupported)
            {
                panDirection = 0;
            }
            else
            {
                return false;
            }
        }
        else if (tiltDirection < 0 && panDirection > 0 && !supportedDirections.HasFlag(PanTiltDirection.PanRightTiltDownSupport))
        {
            if (panRightSupported && tiltDownSupported)
            {
                if (-tiltDirection > panDirection)
                {
                    panDirection = 0;
                }
                else
                {
                    tiltDirection = 0;
                }
            }
            else if (panRightSupported)
            {
                tiltDirection = 0;
            }
            else if (tiltDownSupported)
            {
                panDirection = 0;
            }
            else
            {
                return false;
            }
        }
        else if (tiltDirection < 0 && panDirection < 0 && !supportedDirections.HasFlag(PanTiltDirection.PanLeftTiltDownSupport))
        {
            if (panLeftSupported && tiltDownSupported)
            {
                if (tiltDirection < panDirection)
                {
                    panDirection = 0;
                }
                else
                {
                    tiltDirection = 0;
                }
            }
            else if (panLeftSupported)
            {
                tiltDirection = 0;
            }
            else if (tiltDownSupported)
            {
                panDirection = 0;
            }
            else
            {
                return false;
            }
        }
        // Reached by supported single-axis moves, zero requests and diagonals whose combined
        // direction flag is present.
        return true;
    }

    /// <summary>
    /// Remaps a view-relative pan/tilt into camera axes; NormalOriented and any unlisted mode leave
    /// both values untouched because the switch has no default.
    /// </summary>
    private void ApplyRotationForMove(RotationModes videoStreamRotation,
                                      ref int pan, ref int tilt)
    {
        switch (videoStreamRotation)
        {
            case RotationModes.Rotated180:
                pan = -pan;
                tilt = -tilt;
                break;
            case RotationModes.Rotated90:
                {
                    // The temporary keeps the old pan, which is overwritten before tilt is set.
                    // Example: pan 2, tilt 5 become pan 5, tilt -2.
                    int z = pan;
                    pan = tilt;
                    tilt = -z;
                }
                break;
            // The inverse of the 90 case: pan 2, tilt 5 become pan -5, tilt 2.
            case RotationModes.Rotated270:
                {
                    int z = pan;
                    pan = -tilt;
                    tilt = z;
                }
                break;
        }
    }

    /// <summary>
    /// Rotates the clicked point about the frame centre. Example: in a 200x100 frame, Rotated180
    /// maps (50,20) to (150,80). For 90 and -90 the point is moved back about the centre of the
    /// camera's frame, whose width and height are the clicked frame's swapped.
    /// </summary>
    private System.Windows.Point ApplyRotationForMoveTo(RotationModes videoStreamRotation,
                                                        System.Windows.Point point,
                                                        System.Windows.Size frameSize)
    {
        // Any other mode passes through the matrix with angle 0 and an unswapped size, which also
        // leaves the point unchanged.
        if (videoStreamRotation == RotationModes.NormalOriented)
        {
            return point;
        }

        System.Windows.Media.Matrix matrix = new System.Windows.Media.Matrix();
        // Moving the origin to the frame centre first makes the rotation turn about the centre
        // rather than the top-left corner.
        matrix.Translate(-frameSize.Width / 2, -frameSize.Height / 2);
        double angle = 0;
        switch (videoStreamRotation)
        {
            case RotationModes.Rotated180:
                angle = 180;
                break;
            case RotationModes.Rotated90:
                angle = 90;
                break;
            case RotationModes.Rotated270:
                angle = -90;
                break;
        }
        // WPF's Matrix.Rotate appends a rotation given in degrees. For 90 it maps (x, y) to (-y,
        // x), which on a y-down screen is a clockwise turn.
        matrix.Rotate(angle);
        var cameraFrameSize = CameraFrameSize(videoStreamRotation, frameSize);
        // Example for Rotated90 in a 200x100 frame: (50,20) is shifted to (-50,-30), rotated to
        // (30,-50), then shifted by half of the 100x200 camera frame to (80,50).
        matrix.Translate(cameraFrameSize.Width / 2, cameraFrameSize.Height / 2);

        return matrix.Transform(point);
    }

    /// <summary>
    /// The camera's own frame: for 90 and -90 it has the clicked frame's width and height swapped.
    /// </summary>
    private static System.Windows.Size CameraFrameSize(RotationModes videoStreamRotation,
                                                       System.Windows.Size frameSize)
    {
        bool swapSides = videoStreamRotation == RotationModes.Rotated90 || videoStreamRotation == RotationModes.Rotated270;
        return swapSides ? new System.Windows.Size(frameSize.Height, frameSize.Width) : frameSize;
    }

    /// <summary>
    /// Uses the same centre-rotate-recentre matrix as ApplyRotationForMoveTo, applied to a
    /// rectangle.
    /// </summary>
    private Rect ApplyRotationForAreaZoom(RotationModes videoStreamRotation,
                                          Rect rectangle,
                                          System.Windows.Size frameSize)
    {
        if (videoStreamRotation == RotationModes.NormalOriented)
        {
            return rectangle;
        }

        System.Windows.Media.Matrix matrix = new System.Windows.Media.Matrix();
        matrix.Translate(-frameSize.Width / 2, -frameSize.Height / 2);
        double angle = 0;
        switch (videoStreamRotation)
        {
            case RotationModes.Rotated180:
                angle = 180;
                break;
            case RotationModes.Rotated90:
                angle = 90;
                break;
            case RotationModes.Rotated270:
                angle = -90;
                break;
        }
        matrix.Rotate(angle);
        var cameraFrameSize = CameraFrameSize(videoStreamRotation, frameSize);
        matrix.Translate(cameraFrameSize.Width / 2, cameraFrameSize.Height / 2);

        // After rotation the two transformed corners no longer sit at top-left and bottom-right.
        // The Rect(Point, Point) constructor builds the smallest rectangle that holds both points,
        // so its width and height come out non-negative.
        var points = new[] { rectangle.TopLeft, rectangle.BottomRight };
        // Matrix.Transform with an array overwrites the array's points in place. Example:
        // Rotated180 in a 200x100 frame maps (10,10)-(60,40) to corners (190,90) and (140,60),
        // giving Rect(140,60,50,30).
        matrix.Transform(points);

        return new Rect(points[0], points[1]);
    }

    /// <summary>
    /// Five minutes in milliseconds: 5 * 1000 * 60 = 300000.
    /// </summary>
    private const int PresetsRefreshPeriodMs = 5 * 1000 * 60;

    private void RefreshPresetsIfNeccessary()
    {
        // The controller is asked for preset names again only when the helper reports that the
        // period has run out; otherwise the cached array stays.
        if (DateTimeExtensions2.ResetTickIfExpired(ref _presetsRefreshTick, PresetsRefreshPeriodMs, true))
        {
            _presets = _ptzController.GetPresetsNames();
        }
    }

    public void Execute(CameraCommand command)
    {
        if (!_initialized)
        {
            // Runs before the capability read, so the cached capabilities describe the controller
            // after reinitialization.
            _ptzController.Reinitialization();

            _ptzCapabilities = _ptzController.GetCapabilities();

            RefreshPresetsIfNeccessary();
            
            _initialized = true;
        }

        if (command is PresetsQueryPtzCommand)
        {
            // The reply carries the names from the last refresh; a refresh triggered here shows up
            // only in the next query's answer.
            OnNewEvent(new PtzPresetRefreshEvent(_presets));
            RefreshPresetsIfNeccessary();
        }
        else if (command is GetCapabilitiesPtzCommand)
        {
            // A null capability result is replaced by a default PtzCapabilities before it is sent.
            OnNewEvent(new PtzCapabilitiesEvent(_ptzCapabilities ?? new PtzCapabilities()));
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
            // The command's preset index is treated as one-based and the controller's as
            // zero-based; PresetIndex 3 selects 2, and 0 or negative values clamp to 0.
            int presetIndex = ((GoToPresetPtzCommand)command).PresetIndex - 1;
            if(presetIndex < 0)
            {
                presetIndex = 0;
            }
            _ptzController.SetPresetPosition(presetIndex);
        }
        else
        {
            // Capabilities are read again for every remaining command type, including types that
            // end in the unknown-command exception.
            PtzCapabilities ptzCapabilities = _ptzController.GetCapabilities();
            if (command is MovePtzCommand)
            {
                if (ptzCapabilities.SupportedStepMoveDirections == PanTiltDirection.None)
                {
                    throw new NotSupportedException("MovePTZCOMMAND command is not supported");
                }
                var c = command as MovePtzCommand;
                var pan = c.PanStep;
                var tilt = c.TiltStep;
                // Rotation is applied before the direction check, so support is judged in camera
                // axes. With Rotated180, a request to pan right is checked as a pan to the left.
                ApplyRotationForMove(RotationModeFromStreamType(c.StreamType), ref pan, ref tilt);
                if (!GetModifiedDirections(ptzCapabilities.SupportedStepMoveDirections, ref pan, ref tilt))
                {
                    // GetModifiedDirections returns false before changing any value, so the signs
                    // in the message are those of the rotated request.
                    throw new NotSupportedException(string.Format("Unable to execute the MoveptzCommand command.Direction {0}, {1} Not supported.", Math.Sign(pan), Math.Sign(tilt)));
                }
                // One axis may have been zeroed by GetModifiedDirections.
                _ptzController.StepMove(pan, tilt);
            }
            else if (command is StartMovePtzCommand)
            {
                if (ptzCapabilities.SupportedContiniousMoveDirections == PanTiltDirection.None)
                {
                    throw new NotSupportedException("StartMoveptZcommand command is not supported");
                }
                var c = command as StartMovePtzCommand;
                var pan = c.PanSpeed;
                var tilt = c.TiltSpeed;
                ApplyRotationForMove(RotationModeFromStreamType(c.StreamType), ref pan, ref tilt);
                // Same pipeline as step moves, but checked against the continuous-move direction
                // flags.
                if (!GetModifiedDirections(ptzCapabilities.SupportedContiniousMoveDirections, ref pan, ref tilt))
                {
                    throw new NotSupportedException(string.Format("Unable to execute StartMoveptzCommand command.Direction {0}, {1} Not supported.", Math.Sign(pan), Math.Sign(tilt)));
                }
                _ptzController.ContiniousMove(pan, tilt);
            }
            else if (command is ZoomPtzCommand)
            {
                if (!ptzCapabilities.ZoomSupports)
                {
                    throw new NotSupportedException("ZOOMPTZCOMMAND command is not supported");
                }
                var cmd = command as ZoomPtzCommand;
                // The sign selects the direction; a step of 0 goes to StepZoomOut(0).
                if (cmd.ZoomStep > 0)
                {
                    _ptzController.StepZoomIn(cmd.ZoomStep);
                }
                else
                {
                    _ptzController.StepZoomOut(Math.Abs(cmd.ZoomStep));
                }
            }
            else if (command is StartZoomPtzCommand)
            {
                if (!ptzCapabilities.ZoomSupports)
                {
                    throw new NotSupportedException("Startzoomptzcommand command is not supported");
                }
                var cmd = command as StartZoomPtzCommand;
                // A speed of 0 goes to ContiniousZoomOut(0).
                if (cmd.ZoomSpeed > 0)
                {
                    _ptzController.ContiniousZoomIn(cmd.ZoomSpeed);
                }
                else
                {
                    _ptzController.ContiniousZoomOut(Math.Abs(cmd.ZoomSpeed));
                }
            }
            else if (command is MoveToPtzCommand)
            {
                if (!ptzCapabilities.MoveToSupports)
                {
                    throw new NotSupportedException("MoveTo command is not supported");
                }
                var cmd = command as MoveToPtzCommand;
                // The clicked point is moved into the camera's own frame coordinates.
                var point = ApplyRotationForMoveTo(RotationModeFromStreamType(cmd.StreamType), 
                                                    cmd.Point, cmd.FrameSize);
                // The size sent with the point must match the camera frame, which has width and
                // height swapped for 90 and 270.
                var frameSize = CameraFrameSize(RotationModeFromStreamType(cmd.StreamType), cmd.FrameSize);
                // The int casts truncate toward zero, so 80.7 becomes 80.
                _ptzController.MoveTo(new System.Drawing.Point((int)point.X, (int)point.Y), 
                                    new System.Drawing.Size((int)frameSize.Width, (int)frameSize.Height));
            }
            else if (command is ShowRectPtzCommand)
            {
                if (!ptzCapabilities.AreaZoomSupports)
                {
                    throw new NotSupportedException("ShowRect command is not supported");
                }
                var cmd = command as ShowRectPtzCommand;
                var rect = ApplyRotationForAreaZoom(RotationModeFromStreamType(cmd.StreamType),
                                                    cmd.Rect, cmd.FrameSize);
                var frameSize = CameraFrameSize(RotationModeFromStreamType(cmd.StreamType), cmd.FrameSize);
                // Left, top, width and height are each truncated to int separately.
                _ptzController.ShowRect(new System.Drawing.Rectangle((int)rect.Left, (int)rect.Top, 
                                                                        (int)rect.Width, (int)rect.Height),
                                            new System.Drawing.Size((int)frameSize.Width, (int)frameSize.Height));
            }
            else if (command is SetAutoFoucsPtzCommand)
            {
                if (!ptzCapabilities.AutoFocusSupports)
                {
                    throw new NotSupportedException("AutoFocus command is not supported");
                }
                _ptzController.SetAutoFocus();
            }
            else if (command is ChangeFocusPtzCommand)
            {
                if (!ptzCapabilities.ManualFocusSupports)
                {
                    throw new NotSupportedException("ChangeFocusPtzcommand command is not supported");
                }
                var c = command as ChangeFocusPtzCommand;
                // A positive step focuses far; zero or a negative step calls FocusNear with the
                // absolute value.
                if (c.FocusStep > 0)
                {
                    _ptzController.FocusFar(c.FocusStep);
                }
                else
                {
                    _ptzController.FocusNear(Math.Abs(c.FocusStep));
                }
            }
            else if (command is StartChangeFocusPtzCommand)
            {
                if (!ptzCapabilities.ManualFocusSupports)
                {
                    throw new NotSupportedException("STARTCHANGEFOCUSPTZCOMMAND command is not supported");
                }
                var c = command as StartChangeFocusPtzCommand;
                // A positive speed focuses far continuously; zero or a negative speed calls
                // ContiniousFocusNear with the absolute value.
                if (c.Speed > 0)
                {
                    _ptzController.ContiniousFocusFar(c.Speed);
                }
                else
                {
                    _ptzController.ContiniousFocusNear(Math.Abs(c.Speed));
                }
            }
            else if (command is SwitchInfraredLightPtzCommand)
            {
                if (!ptzCapabilities.InfraredLightSupports)
                {
                    throw new NotSupportedException("The SwitchInfraredLightPtzcommand command is not supported.");
                }
                // Toggles from the locally held flag rather than from the camera, so the action
                // depends on what this object last sent.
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
                    throw new NotSupportedException("SwitchWiperPTZcommand command is not supported");
                }
                // Same local toggle scheme as infrared, using the wiper flag.
                if (!_wipersEnabled)
                {
                    _wipersEnabled = true;
                    _ptzController.TurnOnWiper();
                }
                else
                {
                    _wipersEnabled = false;
                    _ptzController.TurnOffWiper();
                }
            }
            else if (command is RunWasherPtzCommand)
            {
                if (!ptzCapabilities.WasherControlSupports)
                {
                    throw new NotSupportedException("RunWasherptzCommand command is not supported");
                }
                _ptzController.RunWasher();
            }
            else if (command is Commands.PTZ.Position.SetRelativePositionPtzCommand)
            {
                if (!ptzCapabilities.SetRelativePositionSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"SetRelativePosition\"");
                }
                var c = (command as Commands.PTZ.Position.SetRelativePositionPtzCommand);
                // This direct cast throws InvalidCastException if the controller does not
                // implement IPtzControllerV32, even when the capability flag is set.
                var ctrl = (IPtzControllerV32) _ptzController;
                ctrl.SetRelativeCamerasPosition(c.PanRelativePositionInDegrees,
                                                c.TiltRelativePositionInDegrees,
                                                c.ZoomRelativeFactor);
            }
            else if (command is Commands.PTZ.Position.GetAbsolutePositionPtzCommand)
            {
                if (!ptzCapabilities.GetAbsolutePositionSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"GetAbsolutePosition\"");
                }
                // The position is read synchronously and published at once as an event, rather
                // than returned from Execute.
                var ptzEvent = new CameraAbsolutePositionPtzEvent(((IPtzControllerV32) _ptzController)
                .GetAbsolutePosition());

                OnNewEvent(ptzEvent);
            }
            else if (command is Commands.PTZ.Position.SetAbsolutePositionPtzCommand)
            {
                if (!ptzCapabilities.SetAbsolutePositionSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"SetAbsolutePosition\"");
                }
                var c = (command as Commands.PTZ.Position.SetAbsolutePositionPtzCommand);
                var ctrl = (IPtzControllerV32) _ptzController;
                ctrl.SetAbsolutePosition(c.PanAbsolutePositionInDegrees,
                                         c.TiltAbsolutePositionInDegrees,
                                         c.ZoomAbsoluteFactor);
            }
            else if (command is Commands.PTZ.BlackAndWhiteModePtzCommand)
            {
                if (!ptzCapabilities.BlackWhiteModeSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"BlackWhiteMode\"");
                }
                // Needs the IPtzControllerV32 interface, so the same cast rule as the position
                // commands applies.
                var ctrl = (IPtzControllerV32) _ptzController;
                var c = command as Commands.PTZ.BlackAndWhiteModePtzCommand;
                if (c.BlackWhiteModeEnabled)
                {
                    ctrl.TurnOnBlackAndWhiteMode();
                }
                else
                {
                    ctrl.TurnOffBlackAndWhiteMode();
                }
            }
            else if (command is Commands.PTZ.BackLightModePtzCommand)
            {
                if (!ptzCapabilities.NightModeSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"BackLight\"");
                }
                var ctrl = (IPtzControllerV32) _ptzController;
                var c = command as Commands.PTZ.BackLightModePtzCommand;
                if (c.BackLightModeEnabled)
                {
                    ctrl.TurnOnBackLightMode();
                }
                else
                {
                    ctrl.TurnOffBackLightMode();
                }
            }
            else if (command is Commands.PTZ.Iris.ChangeIrisPtzCommand)
            {
                if (!ptzCapabilities.ManualIrisSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"ChangeIris\"");
                }
                var c = (command as Commands.PTZ.Iris.ChangeIrisPtzCommand);
                // Unlike zoom and focus, an iris step of 0 takes the opening branch and calls
                // IrisOpen(0).
                if (c.IrisStep >= 0)
                {
                    _ptzController.IrisOpen(c.IrisStep);
                }
                else
                {
                    _ptzController.IrisClose(Math.Abs(c.IrisStep));
                }
            }
            else if (command is Commands.PTZ.Iris.SetAutoIrisPtzCommand)
            {
                if (!ptzCapabilities.AutoIrisSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"SetAutoIris\"");
                }
                _ptzController.SetAutoIris();
            }
            else if (command is Commands.PTZ.Feature.SwitchInfraredLightPtzCommandWithSettingState)
            {
                if (!ptzCapabilities.InfraredLightSupports)
                {
                    throw new NotSupportedException("Cammera does not support command \"SwitchInfraredLight\"");
                }
                var c = (command as Commands.PTZ.Feature.SwitchInfraredLightPtzCommandWithSettingState);
                // Storing the requested state keeps a later plain toggle command consistent with
                // this explicit setting.
                _infraredLightEnabled = c.InfraredLightEnabled;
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
                // Unrecognized command types reach this branch only after capabilities have
                // already been read.
                throw new NotSupportedException(string.Format("Unknown team type {0}", command.GetType().FullName));
            }
        }
    }

    public void Dispose()
    {
        // Cleans up only the controller; NewEvent subscribers stay attached.
        _ptzController.CleanUp();
    }

    protected void OnNewEvent(RawEvent eventObj)
    {
        // Copying the delegate first keeps a subscriber removed between the null check and the
        // call from causing a null invocation.
        var handler = NewEvent;
        if (handler != null)
        {
            handler(this, new EventArg<RawEvent>(eventObj));
        }
    }
    /// <summary>
    /// Raised for preset lists, capability answers and absolute-position replies.
    /// </summary>
    public event EventHandler<EventArg<RawEvent>> NewEvent;
}
