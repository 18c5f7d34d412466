/*
 * Reports at most one crash of the client process per instance, using the event log named
 * Application read through eventLogHelper. Check runs CheckCrash only once. FindCrashIssue keeps
 * the last detection time as JSON in a status file through the transaction manager. It then scans
 * log entries newer than that time and raises an issue for the first entry that IsCrashEntry
 * accepts. The current time is written back after each scan, so the next run looks only at later
 * entries.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Gardalor;
using Localization;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;

internal sealed class ApplicationCrashDetector : IssueNotifierBase
{
	private readonly IFileTransactionManager fileTransactionManager;
	private readonly IEventLogsFactory eventLogHelper;

	private const string StatusFileName = "ApplicationCrashStatus.txt";
	private const string ApplicationLogName = "Application";
	private const string ApplicationErrorSource = "application error";
	private const string ClientProcessName = "macroscopclient";

	private readonly string selfDiagnosticsFolder = Path.Combine(MacroscopPaths.MacroscopAppDataPath, "SelfDiagnostics");
	/// <summary>
	/// InstanceId values that count as crash records; IsCrashEntry rejects any entry whose id is
	/// not listed.
	/// </summary>
	private readonly long[] crashEventIds = { 1000 };
	private readonly string machineName = Environment.MachineName;

	/// <summary>
	/// Set before the search starts, so Check does the work once per instance even when the search
	/// finds nothing or throws.
	/// </summary>
	private bool isChecked;
	private DateTime lastDetectionTime;

	public ApplicationCrashDetector(IFileTransactionManager fileTransactionManager, IEventLogsFactory eventLogHelper)
	{
		if (fileTransactionManager == null)
		{
			throw new ArgumentNullException("fileTransactionManager");
		}
		if (eventLogHelper == null)
		{
			throw new ArgumentNullException("eventLogHelper");
		}

		this.fileTransactionManager = fileTransactionManager;
		this.eventLogHelper = eventLogHelper;

		// A missing log or source is only logged, not thrown, so construction still completes; a
		// missing log skips the source check.
		var logExists = this.eventLogHelper.IsValidPair(ApplicationLogName, machineName);

		if (logExists == false)
		{
			LogHost.GetLogger2("SelfDiagnostics").LogError("Could not create an emergency termination module Application  " + machineName);

			return;
		}

		var sourceExists = this.eventLogHelper.IsKnownUser(ApplicationErrorSource);

		if (sourceExists == false)
		{
			LogHost.GetLogger2("SelfDiagnostics").LogError("Could not create an emergency termination module Application  " + machineName);
		}
	}

	public override void Check()
	{
		if (isChecked)
		{
			return;
		}

		CheckCrash();

	}

	private void CheckCrash()
	{
		isChecked = true;

		var issue = FindCrashIssue();

		if (issue != null)
		{
			RaiseIssue(issue);
		}
	}
	/// <summary>
	/// Проверяет наличие записи об аварийном завершении приложения
	/// </summary>
	private InternalIssue FindCrashIssue()
	{
		try
		{
			var statusFilePath = Path.Combine(selfDiagnosticsFolder, StatusFileName);

			// On the first run there is no stored time yet, so the current time is saved and
			// nothing is reported. Entries logged before that moment are filtered out on every
			// later run.
			if (fileTransactionManager.IsFileExists(statusFilePath) == false)
			{
				var initialState = new ApplicationCrashNotifierTempState { LastDetectionDataTime = DateTime.Now };
				fileTransactionManager.WriteWithTransaction(statusFilePath, Encoding.UTF8.GetBytes(JsonHelper.SerializeJson(initialState)));

				return null;
			}

			var content = fileTransactionManager.ReadWithTransaction(statusFilePath);
			var state = JsonHelper.DeserializeJson<ApplicationCrashNotifierTempState>(Encoding.UTF8.GetString(content));

			lastDetectionTime = state.LastDetectionDataTime;

			var logEntries = eventLogHelper.Authenticate(ApplicationLogName, machineName);

			Debug.WriteLine("[{0}] Возможных записей ошибок плагинов {1}", DateTime.Now, logEntries.Entries.Count);

			InternalIssue issue = null;

			// В обратном порядке для нахождения событий в порядке хронологии
			foreach (var entry in logEntries.Entries.Reverse().Where(IsNewerEntry))
			{
				if (IsCrashEntry(entry))
				{
					issue = new InternalIssue(IssueCode.ApplicationHasCrashed)
					{
						Data = entry.Message,
						DateTime = entry.TimeGenerated
					};

					break;
				}
			}

			// Saved even when no crash is found. Example: stored 10:00, scan at 12:00 finds a
			// crash at 11:30; the file then holds 12:00.
			state.LastDetectionDataTime = DateTime.Now;
		    fileTransactionManager.WriteWithTransaction(statusFilePath, Encoding.UTF8.GetBytes(JsonHelper.SerializeJson(state)));


			return issue;
		}
		catch (Exception ex)
		{
			// A failure while reading, parsing, scanning or writing is logged and yields no issue.
			LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Error searching in the log");

			return null;
		}
	}

	/// <summary>
	/// All five tests must pass: a listed id, a source containing "application error", the Error
	/// type, a message naming the client process, and a time strictly after lastDetectionTime.
	/// Source and message are compared case-insensitively. An accepted entry moves
	/// lastDetectionTime to its own time.
	/// </summary>
	private bool IsCrashEntry(EventLogEntryRecord item)
	{
		if (crashEventIds.Any(id => id == item.InstanceId) == false)
		{
			return false;
		}

		if (item.Source.ToLowerInvariant().Contains(ApplicationErrorSource.ToLowerInvariant()) == false)
		{
			return false;
		}

		if (item.EntryType != EventLogEntryType.Error)
		{
			return false;
		}

		if (item.Message.ToLowerInvariant().Contains(ClientProcessName.ToLowerInvariant()) == false)
		{
			return false;
		}

		if (lastDetectionTime >= item.TimeGenerated)
		{
			return false;
		}

		lastDetectionTime = item.TimeGenerated;

		return true;
	}

	/// <summary>
	/// Applied before IsCrashEntry; an entry stamped exactly at lastDetectionTime is skipped.
	/// </summary>
	private bool IsNewerEntry(EventLogEntryRecord item)
	{
		return item.TimeGenerated > lastDetectionTime;
	}
}
