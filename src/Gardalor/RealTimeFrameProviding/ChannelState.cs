/*
 * Holds a channel's runtime state: per-stream states, recording flags, the active tour id, device
 * capabilities and digital port values, along with a serializable dependency exception type.
 * Accessor methods share one private lock object and return new dictionaries, so callers can
 * enumerate copies while other threads keep writing. GetCopy builds a separate instance by
 * serializing and deserializing under that same lock, and the deserialization hook recreates
 * fields that come back null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding {
	/// <summary>
	/// Класс описывает состояние канала.
	/// </summary>
	[Serializable]
	[GardalorSerializable(1)]
	public class ChannelState {
		public ChannelState() {
			//коллекция состояний потоков инициализируем значениями Stopped, если кто-то не изменит их до начала работы канала, то поток и не запустится
			foreach (ChannelStreamTypes channelStreamType in Enum.GetValues(typeof(ChannelStreamTypes))) {
				StreamsStates.Add(channelStreamType, StreamState.Stopped);
			}
		}

		/// <summary>
		/// Unlike the parameterless constructor, every stream type starts in the given state, so
		/// GetStreamState finds a key for each enum value.
		/// </summary>
		public ChannelState(StreamState initialState) {
			foreach (ChannelStreamTypes channelStreamType in Enum.GetValues(typeof(ChannelStreamTypes))) {
				StreamsStates.Add(channelStreamType, initialState);
			}
		}

		/// <summary>
		/// Коллекция состояний потоков
		/// </summary>
		public Dictionary<ChannelStreamTypes, StreamState> StreamsStates = new Dictionary<ChannelStreamTypes, StreamState>();

		/// <summary>
		/// Флаг, указывающий, записывается ли данный канал в архив
		/// </summary>        
		public volatile bool ArchiveRec;

		/// <summary>
		/// Внешняя команда, запрашивающая запись канала в архив
		/// </summary>
		public volatile bool ManualRec;

		public volatile int ManualRecIntervalMs;
		public DateTime ManualRecStartTime;

		/// <summary>
		/// Идентификатор тура, по которому осуществляется автомат обращения к камере
		/// </summary>
		public Guid ActiveTourId;

		[OptionalField]
		public DeviceCapabilities DeviceCapabilities;

		[OptionalField]
		public Dictionary<int, bool> InputsStates = new Dictionary<int, bool>();

		[OptionalField]
		public Dictionary<int, bool> OutputsStates = new Dictionary<int, bool>();

		[OptionalField]
		private bool _isAnalogCameraConnected;
		public bool IsAnalogCameraConnected {
			get { return _isAnalogCameraConnected; }
			set { _isAnalogCameraConnected = value; }
		}

		/// <summary>
		/// Holding the lock during serialization keeps concurrent setters from changing the
		/// dictionaries mid-write; the stream is rewound to position 0 so deserialization reads
		/// what was just written.
		/// </summary>
		public ChannelState GetCopy() {
			lock (_rootLock)
				using (var mems = new System.IO.MemoryStream()) {
					mems.SerializeGardaLorFormat(this);
					mems.Position = 0;
					return mems.DeserializeGardaLorFormatSafetyWithCast<ChannelState>();
				}
		}

		[NonSerialized]
		private object _rootLock = new object();

		/// <summary>
		/// OptionalField and NonSerialized fields can come back null after deserialization; without
		/// recreating _rootLock, every locked method on the new instance would throw.
		/// </summary>
		[OnDeserialized()]
		private void OnDeserializedMethod(StreamingContext context) {
			InputsStates = InputsStates ?? new Dictionary<int, bool>();
			OutputsStates = OutputsStates ?? new Dictionary<int, bool>();
			_rootLock = _rootLock ?? new object();
		}

		/// <summary>
		/// Indexer lookup throws KeyNotFoundException when the stream type is absent, as after
		/// SetStreamsDicionary installs a dictionary lacking some keys; TryGetStreamState returns
		/// false instead.
		/// </summary>
		public StreamState GetStreamState(ChannelStreamTypes channelStreamType) {
			lock (_rootLock) {
				return StreamsStates[channelStreamType];
			}
		}

		public bool TryGetStreamState(ChannelStreamTypes channelStreamType, out StreamState result) {
			lock (_rootLock) {
				return StreamsStates.TryGetValue(channelStreamType, out result);
			}
		}

		/// <summary>
		/// The indexer adds a missing stream type and overwrites an existing one.
		/// </summary>
		public void SetStreamState(ChannelStreamTypes channelStreamType, StreamState streamState) {
			lock (_rootLock) {
				StreamsStates[channelStreamType] = streamState;
			}
		}

		/// <summary>
		/// Копирование состояний потоков для сериализации
		/// </summary>
		public Dictionary<ChannelStreamTypes, StreamState> GetStreamStateCopy() {
			// The returned dictionary is new, so editing it leaves this state untouched and it can
			// be enumerated without the lock.
			lock (_rootLock) {
				return StreamsStates.ToDictionary(pair => pair.Key, pair => pair.Value);
			}
		}

		/// <summary>
		/// Метод, использующийся при десериализации.
		/// </summary>
		/// <param name="streamStatesCopy"></param>
		public void SetStreamsDicionary(Dictionary<ChannelStreamTypes, StreamState> streamStatesCopy) {
			lock (_rootLock) {
				// Copies the passed dictionary rather than keeping it, so the caller's later edits
				// do not reach StreamsStates.
				StreamsStates = streamStatesCopy.ToDictionary(pair => pair.Key, pair => pair.Value);
			}
		}

		public void SetDeviceCapabilities(DeviceCapabilities deviceCapabilities) {
			lock (_rootLock) {
				DeviceCapabilities = deviceCapabilities;
			}
		}


		#region DIGITAL PORTS
		public void SetInputState(int portId, bool portValue) {
			lock (_rootLock) {
				InputsStates[portId] = portValue;
			}
		}

		public Dictionary<int, bool> GetInputStatesCopy() {
			lock (_rootLock) {
				return InputsStates.ToDictionary(state => state.Key, state => state.Value);
			}
		}

		public void SetOutputState(int portId, bool portValue) {
			lock (_rootLock) {
				OutputsStates[portId] = portValue;
			}
		}

		public Dictionary<int, bool> GetOutputStateCopy() {
			lock (_rootLock) {
				return OutputsStates.ToDictionary(state => state.Key, state => state.Value);
			}
		}

		/// <summary>
		/// Empties both port maps under the lock; a null map is skipped, not recreated.
		/// </summary>
		public void ClearDigitalPortsStates() {
			lock (_rootLock) {
				if (InputsStates != null)
					InputsStates.Clear();
				if (OutputsStates != null)
					OutputsStates.Clear();
			}
		}

		#endregion
	}

	/// <summary>
	/// Исключение, сообщающее о неверных или отсутствующих файлах зависимостей системы
	/// </summary>
	[Serializable]
	[GardalorSerializable(2)]
	public class DependenciesException : GardalorException {
		public DependenciesException() { }
		public DependenciesException(string message) : base(message) { }
		public DependenciesException(string message, Exception inner) : base(message, inner) { }
		/// <summary>
		/// Used by runtime serialization to rebuild the exception from SerializationInfo.
		/// </summary>
		protected DependenciesException(
		  System.Runtime.Serialization.SerializationInfo info,
		  StreamingContext context) : base(info, context) { }
	}
}
