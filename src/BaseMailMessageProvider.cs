/*
 * Builds the text appended to camera e-mails. Both ISignatureService implementations put camera
 * name, address and time into one line, then add a paragraph break and the description as
 * placeholder {3}.
 */
using Gardalor;
using Localization;
using System;

internal class CameraMessageFormatter : IService, ISignatureService
{
	public string BuildSignature(string cameraName, string cameraAddress, DateTime time, string description)
	{
		string message;
		var time_ = time.ToUniversalTime();
		if (AppEnvironment.HasLornelioName)
		{
			message = "Camera name: {0} IP-address: {1} Time UTC: {2}";
		}
		else
		{
			// Without that flag, the UTC time is shifted by three hours to match the label below,
			// so 10:00 UTC prints as 13:00.
			time_ = time_.AddHours(3);
			message = "Camera name: {0} Address: {1} Moscow time: {2}";
		}
		return string.Format(message + "\n<p>\n{3}", cameraName, cameraAddress, time_, description);
	}
}

internal class LocalizedMessageFormatter : IService, ISignatureService
{
	public string BuildSignature(string cameraName, string cameraAddress, DateTime time, string description)
	{
		// The time is formatted as passed in, with no UTC conversion. The localized template must
		// use placeholders {0} to {2}, because {3} is appended here.
		var mskTime = time.ToString(DateTimeFormats.FileSafeDateTimeFormat);
		return string.Format(Strings.Common.Action.EmailChannelInfo + "\n<p>\n{3}", cameraName, cameraAddress, mskTime, description);
	}
}
