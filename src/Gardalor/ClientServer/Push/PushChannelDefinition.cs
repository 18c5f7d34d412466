/*
 * Describes one channel for push delivery: its ids, credentials, whether an alternative stream is
 * used, and the video format of each of four streams.
 */
using System;
using Gardalor.Config;
using JetBrains.Annotations;

namespace Gardalor.ClientServer.Push
{
	[Serializable]
	[GardalorSerializable]
	public class PushChannelDefinition
	{
		[UsedImplicitly]
		public Guid ChannelId;
		[UsedImplicitly]
		public string ChannelName;
		[UsedImplicitly]
		public bool UseAlternativeStream;
		[UsedImplicitly]
		public string Login;
		[UsedImplicitly]
		public string Password;
		[UsedImplicitly]
		public Guid DevTypeId;
		[UsedImplicitly]
		public VideoStreamFormats MainStreamFormat;
		[UsedImplicitly]
		public VideoStreamFormats AltStreamFormat;
		[UsedImplicitly]
		public VideoStreamFormats SecondAltStreamFormat;
		[UsedImplicitly]
		public VideoStreamFormats ThirdAltStreamFormat;
		/// <summary>
		/// Unlike the other fields, this one starts as true rather than at its type default.
		/// </summary>
		[UsedImplicitly]
		public bool PushDeviceChannel = true;
	}
}
