// Stand-in for an IP camera and its driver's camera service: it draws a picture with a frame counter and the time, encodes it to JPEG and delivers it through CameraStreamService; its PTZ and outputs keep what commands set.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Storage.Archive;

namespace VirtualCamera
{
	public class VirtualCameraService : ICameraServiceProvider, IPtzController, IDigitalOutputsController
	{
		public const int Width = 320;
		public const int Height = 240;
		public const int OutputsCount = 4;
		private const int FrameIntervalMs = 200;
		private const int PresetsCount = 4;

		private readonly Guid _channelId;
		private readonly VideoFrameReceiver _receiver = new VideoFrameReceiver();
		private readonly CameraStreamService _stream;
		private readonly object _sync = new object();
		private readonly int[] _outputs = new int[OutputsCount];
		private Timer _timer;
		private long _framesDrawn;
		private double _pan, _tilt, _zoom = 1;
		private int _panSpeed, _tiltSpeed, _zoomSpeed;
		private DateTime _movedAt = DateTime.UtcNow;

		public VirtualCameraService(Guid channelId)
		{
			_channelId = channelId;
			_stream = new CameraStreamService(channelId, _receiver);
		}

		public event NewRawFrameEventHandler NewRawFrame
		{
			add { _stream.NewRawFrame += value; }
			remove { _stream.NewRawFrame -= value; }
		}

		public event NewRawEventHandler NewRawEvent
		{
			add { _stream.NewRawEvent += value; }
			remove { _stream.NewRawEvent -= value; }
		}

		/// <summary>
		/// Pan and tilt in degrees and the zoom factor, with a continuous move counted in up to now.
		/// </summary>
		public double Pan { get { lock (_sync) { Settle(); return _pan; } } }

		public double Tilt { get { lock (_sync) { Settle(); return _tilt; } } }

		public double Zoom { get { lock (_sync) { Settle(); return _zoom; } } }

		public int Focus { get; private set; }

		public int Iris { get; private set; }

		public bool InfraredLight { get; private set; }

		public bool Wiper { get; private set; }

		public int WasherRuns { get; private set; }

		/// <summary>
		/// The outputs' levels, ports numbered from 0.
		/// </summary>
		public int[] Outputs
		{
			get { lock (_outputs) return (int[])_outputs.Clone(); }
		}

		public void StartStream(ChannelStreamTypes channelStreamType)
		{
			_stream.StartStream(channelStreamType);
			if (channelStreamType == ChannelStreamTypes.MainStream)
				lock (_sync)
					if (_timer == null)
						_timer = new Timer(s => DrawFrame(), null, 0, FrameIntervalMs);
		}

		public void StopStream(ChannelStreamTypes channelStreamType)
		{
			if (channelStreamType == ChannelStreamTypes.MainStream)
				StopDrawing();
			_stream.StopStream(channelStreamType);
		}

		public IDeviceArchiveController GetDeviceArchiveController()
		{
			return null;
		}

		public IPtzController GetPtzController()
		{
			return this;
		}

		public IDigitalOutputsController GetDigitalOutputsController()
		{
			return this;
		}

		public void Release()
		{
			StopDrawing();
		}

		private void StopDrawing()
		{
			lock (_sync)
			{
				if (_timer != null)
					_timer.Dispose();
				_timer = null;
			}
		}

		private void DrawFrame()
		{
			byte[] jpeg;
			using (var bitmap = new Bitmap(Width, Height, PixelFormat.Format24bppRgb))
			{
				using (var graphics = Graphics.FromImage(bitmap))
				using (var font = new Font(FontFamily.GenericMonospace, 12))
				{
					graphics.Clear(Color.DarkSlateBlue);
					var lines = string.Format("Frame {0}\n{1:yyyy-MM-dd HH:mm:ss.fff}\nPan {2:0} Tilt {3:0} Zoom {4:0.0}\nOutputs {5}",
						Interlocked.Increment(ref _framesDrawn), DateTime.Now, Pan, Tilt, Zoom, string.Join("", Outputs));
					graphics.DrawString(lines, font, Brushes.White, 10, 10);
				}
				using (var stream = new MemoryStream())
				{
					bitmap.Save(stream, ImageFormat.Jpeg);
					jpeg = stream.ToArray();
				}
			}
			_receiver.PushRawFrame(_channelId, new RawMJPEGFrame
			{
				UndecodedRefData = new ReusableReferencedBytes(new ReusableArray<byte>(jpeg)),
				TimeStamp = DateTime.UtcNow
			});
		}

		/// <summary>
		/// Adds the continuous move since the last change to the position.
		/// </summary>
		private void Settle()
		{
			var now = DateTime.UtcNow;
			var seconds = (now - _movedAt).TotalSeconds;
			_pan += _panSpeed * seconds;
			_tilt += _tiltSpeed * seconds;
			_zoom = Math.Max(1, _zoom + _zoomSpeed * seconds / 10);
			_movedAt = now;
		}

		private void Move(Action change)
		{
			lock (_sync)
			{
				Settle();
				change();
			}
		}

		#region IPtzController

		void IPtzController.Reinitialization()
		{
		}

		PtzCapabilities IPtzController.GetCapabilities()
		{
			return new PtzCapabilities
			{
				SupportedStepMoveDirections = PanTiltDirection.All,
				SupportedContiniousMoveDirections = PanTiltDirection.All,
				ZoomSupports = true,
				MoveToSupports = true,
				AreaZoomSupports = true,
				AutoFocusSupports = true,
				ManualFocusSupports = true,
				AutoIrisSupports = true,
				ManualIrisSupports = true,
				InfraredLightSupports = true,
				WipersControlSupports = true,
				WasherControlSupports = true
			};
		}

		/// <summary>
		/// Preset n (from 0) looks at pan 90·n, tilt 0, zoom 1.
		/// </summary>
		public string[] GetPresetsNames()
		{
			return Enumerable.Range(1, PresetsCount).Select(n => "Preset " + n).ToArray();
		}

		public void SetPresetPosition(int presetIndex)
		{
			if (presetIndex < 0 || presetIndex >= PresetsCount)
				throw new ArgumentOutOfRangeException("presetIndex");
			Move(() => { _panSpeed = _tiltSpeed = _zoomSpeed = 0; _pan = 90 * presetIndex; _tilt = 0; _zoom = 1; });
		}

		public void MoveToHome()
		{
			Move(() => { _panSpeed = _tiltSpeed = _zoomSpeed = 0; _pan = _tilt = 0; _zoom = 1; });
		}

		public void Stop()
		{
			Move(() => _panSpeed = _tiltSpeed = _zoomSpeed = 0);
		}

		public void StepMove(int panStep, int tiltStep)
		{
			Move(() => { _pan += panStep; _tilt += tiltStep; });
		}

		public void ContiniousMove(int panSpeed, int tiltSpeed)
		{
			Move(() => { _panSpeed = panSpeed; _tiltSpeed = tiltSpeed; });
		}

		public void StepZoomIn(int step)
		{
			Move(() => _zoom += step);
		}

		public void StepZoomOut(int step)
		{
			Move(() => _zoom = Math.Max(1, _zoom - step));
		}

		public void ContiniousZoomIn(int speed)
		{
			Move(() => _zoomSpeed = speed);
		}

		public void ContiniousZoomOut(int speed)
		{
			Move(() => _zoomSpeed = -speed);
		}

		/// <summary>
		/// The picture spans 60° of pan and 45° of tilt at zoom 1, so the point's offset from the
		/// centre turns the camera by that share of the span.
		/// </summary>
		public void MoveTo(Point point, Size frameSize)
		{
			Move(() =>
			{
				_pan += 60 / _zoom * (point.X - frameSize.Width / 2.0) / frameSize.Width;
				_tilt -= 45 / _zoom * (point.Y - frameSize.Height / 2.0) / frameSize.Height;
			});
		}

		public void ShowRect(Rectangle rect, Size frameSize)
		{
			MoveTo(new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2), frameSize);
			Move(() => _zoom *= Math.Max(1.0, Math.Min((double)frameSize.Width / Math.Max(1, rect.Width),
				(double)frameSize.Height / Math.Max(1, rect.Height))));
		}

		public void SetAutoFocus()
		{
			Focus = 0;
		}

		public void FocusFar(int step)
		{
			Focus += step;
		}

		public void FocusNear(int step)
		{
			Focus -= step;
		}

		public void ContiniousFocusFar(int speed)
		{
			Focus += speed;
		}

		public void ContiniousFocusNear(int speed)
		{
			Focus -= speed;
		}

		public void SetAutoIris()
		{
			Iris = 0;
		}

		public void IrisOpen(int step)
		{
			Iris += step;
		}

		public void IrisClose(int step)
		{
			Iris -= step;
		}

		public void TurnOnInfraredLight()
		{
			InfraredLight = true;
		}

		public void TurnOffInfraredLight()
		{
			InfraredLight = false;
		}

		public void TurnOnWiper()
		{
			Wiper = true;
		}

		public void TurnOffWiper()
		{
			Wiper = false;
		}

		public void RunWasher()
		{
			WasherRuns++;
		}

		#endregion

		#region IDigitalOutputsController

		void IDigitalOutputsController.Reinitialization()
		{
		}

		DigitalOutputsCapabilities IDigitalOutputsController.GetCapabilities()
		{
			return new DigitalOutputsCapabilities { ImpulseModeSupports = true, OutputsStatesRequestSupported = true };
		}

		public void SetOutput(int portIndex, int value)
		{
			lock (_outputs)
				_outputs[portIndex] = value;
		}

		/// <summary>
		/// Plays the pulses on the port, each level for its duration; the port keeps the last
		/// level. No pulses play the default one: on for a second, then off.
		/// </summary>
		public void SetOutput(int portIndex, DigitalImpulse[] pulses)
		{
			if (portIndex < 0 || portIndex >= OutputsCount)
				throw new ArgumentOutOfRangeException("portIndex");
			if (pulses == null || pulses.Length == 0)
				pulses = new[] { new DigitalImpulse { Value = 1, DurationMs = 1000 }, new DigitalImpulse { Value = 0 } };
			foreach (var pulse in pulses)
			{
				SetOutput(portIndex, pulse.Value);
				Thread.Sleep(pulse.DurationMs);
			}
		}

		public List<DigitalOutputState> GetOutputsStates()
		{
			return Outputs.Select((value, index) => new DigitalOutputState { Index = index, Value = value }).ToList();
		}

		void IPtzController.CleanUp()
		{
		}

		void IDigitalOutputsController.CleanUp()
		{
		}

		#endregion
	}
}
