/*
 * Turns license limits and per-server usage into checks, error messages and log text. Usage counts
 * come from a ServerLicsUsageDistribution, built fresh for a config and server id on each call,
 * and are compared against a LicParams limit for each CountedLicElements value.
 * GetLicErrorsForServer walks every enum value and calls GetErrorLocalizationTemplate for each one
 * over its limit. GetLicLogStr calls GetLicElementNotLocalizedName for every value, so each new
 * enum member needs a case in both switches or those methods throw. The remaining helpers map
 * editions to display strings and elements to analytic ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Localization;

namespace Gardalor.Config
{
	public class LicenseCheckHelper
	{
		/// <summary>
		/// Errors for these elements are appended to the end of the list, while every other
		/// over-limit element is inserted at the front.
		/// </summary>
		static readonly List<CountedLicElements> ImportantErrorTypes
			= new List<CountedLicElements> { CountedLicElements.Channels };

		/// <summary>
		/// Wraps ServerLicsUsageDistribution for one server and returns its GetUsedLicParams
		/// result. A new distribution is built on every call.
		/// </summary>
		public static LicParams GetUsedLicParams(CommonConfig config, Guid serverId)
		{
			var licsUsage = new ServerLicsUsageDistribution(config, serverId);
			return licsUsage.GetUsedLicParams();
		}

		/// <summary>
		/// Checks each server against its own stored ReservedChannels limit and stops at the first
		/// one that is over. An empty server list yields false.
		/// </summary>
		public static bool HasInterserverReservingLicenseError(CommonConfig config)
		{
			foreach (var server in config.Servers)
			{
				var maxReservedChannels = server.LicParams[CountedLicElements.ReservedChannels];
				if (ServerHasInterserverReservingLicenseError(config, server.Id, maxReservedChannels))
					return true;
			}

			return false;
		}

		/// <summary>
		/// The limit is passed in rather than read from the server.
		/// HasInterserverReservingLicenseError supplies each server's stored ReservedChannels
		/// value.
		/// </summary>
		public static bool ServerHasInterserverReservingLicenseError(CommonConfig config, Guid serverId, int maxReservedChannels)
		{
			var licsUsage = new ServerLicsUsageDistribution(config, serverId);
			// Usage must strictly exceed the limit, so 3 reserved channels against a limit of 3 is
			// not an error.
			return licsUsage[CountedLicElements.ReservedChannels].Count > maxReservedChannels;
		}

		/// <summary>
		/// Collects localized error strings for one server: one server-count error, one
		/// language-mismatch error per conflicting server, and one error per element whose usage
		/// exceeds licParams. The list is empty when nothing is over.
		/// </summary>
		public static List<string> GetLicErrorsForServer(LicParams licParams, CommonConfig config, Guid serverId)
		{
			var errors = new List<string>();
			// Without license parameters no limits can be compared, so the list holds only the
			// server-limit message.
			if (licParams == null)
			{
				errors.Add(string.Format(Strings.Configurator.GeneralEditor.LicenceServerLimitsError));
				return errors;
			}
			var server = config.GetServer(serverId);
			// The server count is checked against the passed licParams, not the server's own. It
			// adds a single error however many servers are over the limit.
			if (config.ServersCount > licParams.MaxServers)
			{
				errors.Add(string.Format(Strings.Configurator.GeneralEditor.LicenceServerLimitsError));
			}
			// A multi-language server matches any language, so it is neither checked nor compared
			// against. Two other servers conflict when their languages differ. With servers A and
			// B on different languages and C multi-language, checking A adds one error, for B.
			if (!server.LicParams.Language.Equals(LicLanguageHelper.MultiLanguage))
			{
				foreach (var srv in config.Servers.Where(srv => srv != server && !srv.LicParams.Language.Equals(LicLanguageHelper.MultiLanguage)))
				{
					if (!srv.LicParams.Language.Equals(server.LicParams.Language))
					{
						errors.Add(string.Format(Strings.Configurator.GeneralEditor.DifferentLanguagesServersError, server.Ip, srv.Ip, LicLanguageHelper.CultureToString(server.LicParams.Language), LicLanguageHelper.CultureToString(srv.LicParams.Language)));
					}
				}		
			}

			var licsUsage = new ServerLicsUsageDistribution(config, serverId);
			// Minor errors go to the front, ahead of the server and language errors, so they end
			// up in reverse loop order, while Channels errors stay last. If the loop meets Sound
			// before Ptz and both are over, the list starts with Ptz, then Sound.
			foreach (CountedLicElements element in Enum.GetValues(typeof(CountedLicElements)))
			{
				// Usage within the limit means less than or equal: usage 10 against a limit of 10
				// adds nothing, while 11 adds an error.
				if (licsUsage[element].Count <= licParams[element])
					continue;

				var template = GetErrorLocalizationTemplate(element);
				// The template receives the server IP as {0}, the licensed limit as {1} and the
				// actual usage as {2}.
				var errorStr = string.Format(template, server.Ip, licParams[element], licsUsage[element].Count);

				if (ImportantErrorTypes.Contains(element))
					errors.Add(errorStr);
				else
					errors.Insert(0, errorStr);			// we have to write the minor errors first, they are cut off
			}
			return errors;
		}

		/// <summary>
		/// Maps an element to its localized template for GetLicErrorsForServer. Any element without
		/// a case throws ArgumentOutOfRangeException.
		/// </summary>
		public static string GetErrorLocalizationTemplate(CountedLicElements element)
		{
			switch (element)
			{
				case CountedLicElements.Channels:
					return Strings.Configurator.GeneralEditor.MaxCamerasLicenceError;
				case CountedLicElements.Sound:
					return Strings.Configurator.GeneralEditor.MaxSoundChannelsLicenceError;
				case CountedLicElements.Ptz:
					return Strings.Configurator.GeneralEditor.MaxPTZChannelsLicenceError;
				case CountedLicElements.FaceDetection:
					return Strings.Configurator.GeneralEditor.MaxFaceDetectorChannelsLicenceError;
				case CountedLicElements.InteractiveSearch:
					return Strings.Configurator.GeneralEditor.MaxInteractiveSearchChannelsLicenceError;
				case CountedLicElements.CrowdCounting:
					return Strings.Configurator.GeneralEditor.MaxCrowdCountingChannels;
				case CountedLicElements.PlateRecognition:
					return Strings.Configurator.GeneralEditor.MaxPlateRecognitionChannelsLicenceError;
				case CountedLicElements.PeopleCounter:
					return Strings.Configurator.GeneralEditor.MaxPeopleCntChannelsLicenceError;
				case CountedLicElements.Tracking:
					return Strings.Configurator.GeneralEditor.MaxTrackingChannelsLicenceError;
				case CountedLicElements.NonRegistratorChannels:
					return Strings.Configurator.GeneralEditor.RegistratorChannelsError;
				case CountedLicElements.HeatMap:
					return Strings.Configurator.GeneralEditor.MaxHeatMapChannels;
				case CountedLicElements.QueueCounter:
					return Strings.Configurator.GeneralEditor.MaxQueueCounterChannels;
				case CountedLicElements.AbandonedObjects:
					return Strings.Configurator.GeneralEditor.MaxAbandonedObjectChannels;
				case CountedLicElements.ReservedChannels:
					return Strings.Configurator.GeneralEditor.MaxReservedChannels;
				case CountedLicElements.FireAndSmoke:
					return Strings.Configurator.GeneralEditor.MaxFireAndSmoke;
				case CountedLicElements.PersonalControl:
					return Strings.Configurator.GeneralEditor.MaxPersonalControl;
				case CountedLicElements.LoudSound:
					return Strings.Configurator.GeneralEditor.MaxLoudSound;
				case CountedLicElements.FishEye:
					return Strings.Configurator.GeneralEditor.MaxFishEye;
				case CountedLicElements.AutoMarshal:
					return Strings.Configurator.GeneralEditor.MaxAutoMarshal;
				case CountedLicElements.PeopleCounter3D:
					return Strings.Configurator.GeneralEditor.MaxPeopleCnt3DChannelsLicenceError;
				case CountedLicElements.HardHatDetection:
					return Strings.Configurator.GeneralEditor.MaxHardHatDetectionChannelsLicenceError;
				case CountedLicElements.ShelfFullness:
					return Strings.Configurator.GeneralEditor.MaxShelfFullnessChannelsLicenceError;
				case CountedLicElements.LightFaceRecognition:
					return Strings.Configurator.GeneralEditor.MaxLightFaceRecognitionChannelsLicenceError;
				case CountedLicElements.CompleteFaceRecognition:
					return Strings.Configurator.GeneralEditor.MaxCompleteFaceRecognitionChannelsLicenceError;
				case CountedLicElements.VisitorStatisticsFaceRecognition:
					return Strings.Configurator.GeneralEditor.MaxVisitorStatisticsFaceRecognitionChannelsLicenceError;
				case CountedLicElements.CameraBuiltInAnalyst:
					return Strings.Configurator.GeneralEditor.MaxCameraBuiltInAnalystChannelsLicenseError;
				case CountedLicElements.PosTerminal:
					return Strings.Configurator.GeneralEditor.MaxPosTerminalChannelsLicenseError;
				default:
					throw new ArgumentOutOfRangeException("Not all CountedLicElements are registered in the GetErrorLocalizationTemplate.");
			}
		}

		/// <summary>
		/// Returns the analytic module id tied to a counted element. Elements with no case, such as
		/// Channels, Sound, Ptz, ReservedChannels, FishEye or PosTerminal, return Guid.Empty, so
		/// Empty means no mapping.
		/// </summary>
		public static Guid GetLicElementAnalyticId(CountedLicElements element)
		{
			switch (element)
			{
				case CountedLicElements.FaceDetection:
					return Guid.Parse("57EA4B56-559B-4AB7-B8A7-80EB116BF56D");
				case CountedLicElements.InteractiveSearch:
					return Guid.Parse("11EA4B56-559B-4AB7-B8A7-80EB116BF56D");
				case CountedLicElements.LightFaceRecognition:
					return Guid.Parse("74C3C7B3-21CC-440D-9AE4-8A041EADC240");
				case CountedLicElements.CompleteFaceRecognition:
					return Guid.Parse("F5F3730A-715B-402D-A660-EAAE2832A613");
				case CountedLicElements.VisitorStatisticsFaceRecognition:
					return Guid.Parse("BB3B38A2-22D4-41B1-A577-32F2CF109F2B");
				case CountedLicElements.CrowdCounting:
					return Guid.Parse("65051ABD-6493-4078-A187-628A1E04FCEF");
				case CountedLicElements.PlateRecognition:
					return Guid.Parse("B102C212-4E53-3BA0-83A3-E761274BCBA9");
				case CountedLicElements.PeopleCounter:
					return Guid.Parse("3FD6A594-8795-44F9-B1E1-8D53112E518C");
				case CountedLicElements.Tracking:
					return Guid.Parse("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0");
				case CountedLicElements.HeatMap:
					return Guid.Parse("EDF48EE0-78B0-45C0-93A0-98E739996124");
				case CountedLicElements.QueueCounter:
					return Guid.Parse("35FC4843-AE5F-4954-8C38-B899224ED576");
				case CountedLicElements.AbandonedObjects:
					return Guid.Parse("EDF48EE0-55B0-75C0-93A0-98E739AA6124");
				case CountedLicElements.FireAndSmoke:
					return Guid.Parse("F41B3543-2738-4D8B-9FCE-E2399A7E9220");
				case CountedLicElements.PersonalControl:
					return Guid.Parse("C1E048A3-362B-4902-B588-51EA50A4B497");
				case CountedLicElements.LoudSound:
					return Guid.Parse("07EA4B56-559B-4AB7-B8A7-80EB116BF56D");
				case CountedLicElements.AutoMarshal:
					return Guid.Parse("5E779E1C-6AC9-4561-A004-1F4B11760B31");
				case CountedLicElements.PeopleCounter3D:
					return Guid.Parse("19E81851-F745-4F71-AE70-1D4B7BC3900B");
				case CountedLicElements.HardHatDetection:
					return Guid.Parse("AC4507D5-3F91-43B2-BD43-7832E7A984AD");
				case CountedLicElements.ShelfFullness:
					return Guid.Parse("4DB4D1D7-1F67-440F-9ED2-182C78184105");
				default:
					return Guid.Empty;
			}
		}

		/// <summary>
		/// Fixed, non-localized labels used for log text. Like the localized template switch, it
		/// throws for any element without a case.
		/// </summary>
		public static string GetLicElementNotLocalizedName(CountedLicElements element)
		{
			switch (element)
			{
				case CountedLicElements.Channels:
					return "Number of cameras";
				case CountedLicElements.Sound:
					return "Sound modules";
				case CountedLicElements.Ptz:
					return "PTZ modules";
				case CountedLicElements.FaceDetection:
					return "Face detection modules";
				case CountedLicElements.InteractiveSearch:
					return "Interactive search modules";
				case CountedLicElements.CrowdCounting:
					return "Modules counting people in the crowd";
				case CountedLicElements.PlateRecognition:
					return "COMPLETE plate recognition modules";
				case CountedLicElements.PeopleCounter:
					return "Modules counting people";
				case CountedLicElements.Tracking:
					return "Treking modules";
				case CountedLicElements.NonRegistratorChannels:
					return "Number of channels that are not DVR";
				case CountedLicElements.HeatMap:
					return "Modules of thermal maps";
				case CountedLicElements.QueueCounter:
					return "Modules counting people in queue";
				case CountedLicElements.AbandonedObjects:
					return "Modules left items";
				case CountedLicElements.ReservedChannels:
					return "Number of reserved channels";
				case CountedLicElements.FireAndSmoke:
					return "Fire and smoke detection modules";
				case CountedLicElements.PersonalControl:
					return "Personnel activity control modules";
				case CountedLicElements.LoudSound:
					return "Sound detection modules";
				case CountedLicElements.FishEye:
					return "Fisheye modules";
				case CountedLicElements.AutoMarshal:
					return "Plate recognition modules Light";
				case CountedLicElements.PeopleCounter3D:
					return "Modules counting people 3D";
				case CountedLicElements.HardHatDetection:
					return "Detectors of the absence of helmets";
				case CountedLicElements.ShelfFullness:
					return "Modules Control Modules Shelf";
				case CountedLicElements.LightFaceRecognition:
					return "Face Recognition Modules (Light)";
				case CountedLicElements.CompleteFaceRecognition:
					return "Face Recognition Modules (Complete)";
				case CountedLicElements.VisitorStatisticsFaceRecognition:
					return "Visitors statistics counting modules";
				case CountedLicElements.CameraBuiltInAnalyst:
					return "Integration modules with external analytics";
				case CountedLicElements.PosTerminal:
					return "Integration modules with POS terminals";
				default:
					throw new ArgumentOutOfRangeException("Not all coantedlicelements are registered in GetLicElementNotLocalizedName.");
			}
		}

		/// <summary>
		/// Builds a multi-line log with one "label: limit" line per counted element, followed by
		/// the server, client, time limit, language, product edition, video wall, face database and
		/// analytic server values. Each line ends in CRLF.
		/// </summary>
		public static string GetLicLogStr(LicParams licParams)
		{
			string licLog = "License parameters: \r\n";
			foreach (CountedLicElements element in Enum.GetValues(typeof(CountedLicElements)))
			{
				licLog += string.Format("{0}: {1}\r\n", GetLicElementNotLocalizedName(element), licParams[element]);
			}

			// The log reports whether video wall is enabled, so the disabled flag is inverted.
			bool videowall = !licParams.IsVideoWallDisabled;
			ProductEditions productType = licParams.ProductEdition;
			// With no time limit, the time line ends empty after its label.
			string time = licParams.TimeLimit == null ? "" : licParams.TimeLimitStringValue;
			string contract = LicLanguageHelper.CultureToString(licParams.Language);

			licLog += string.Format("Number of servers = {0}\r\n", licParams.MaxServers)
				+ string.Format("Number of customers =. {0}\r\n", licParams.MaxClients)
				+ "Time limit =. " + time + "\r\nTongue =. " + contract + "\r\n"
				+ string.Format("Product Type = {0}\r\n", productType)
				+ string.Format("Video wall =. {0}\r\n", videowall)
				+ string.Format("Number of persons in the database = {0}\r\n", licParams.MaxFaceRecognDatabaseSize)
				+ string.Format("VideoAnalytic Server = {0}\r\n", licParams.VideoAnalystServerLicense)
				;
			return licLog;
		}

		/// <summary>
		/// Returns short edition codes. Any value without a case yields an empty string.
		/// </summary>
		public static string GetSystemEditionString(SystemEditions edition)
		{
			switch (edition)
			{
				case SystemEditions.ML:
					return "ML";
				case SystemEditions.LS:
					return "LS";
				case SystemEditions.ST:
					return "ST";
				case SystemEditions.NVR:
					return "NVR";
				case SystemEditions.Total:
					return "Total";
				case SystemEditions.VSAASSTD:
					return "VSAASSTD";
				case SystemEditions.VSAASINTEL:
					return "VSAASINTEL";
				default:
					return "";
			}
		}

		/// <summary>
		/// Reads the edition stored in the license parameters with no further rules applied.
		/// </summary>
		public static SystemEditions DetermineSystemEdition(LicParams licParams)
		{
			return licParams.SystemEdition;
		}

		/// <summary>
		/// True for every product edition except Cloud.
		/// </summary>
		public static bool CheckProductEdition(LicParams licParams)
		{
			return licParams.ProductEdition != ProductEditions.Cloud;
		}

		/// <summary>
		/// Lite shares the empty string with unknown values, so an empty result does not tell the
		/// two apart.
		/// </summary>
		public static string GetProductEditionString(ProductEditions productType)
		{
			switch (productType)
			{
				case ProductEditions.Lite:
					return "";
				case ProductEditions.Ultra2019:
					return "Ultra 2019";
				case ProductEditions.Develop:
					return "Develop";
				case ProductEditions.Cloud:
					return "Cloud";
				case ProductEditions.Enterprise:
					return "Enterprise";
				case ProductEditions.Ultra:
					return "Ultra";
				default:
					return "";
			}
		}
	}
}
