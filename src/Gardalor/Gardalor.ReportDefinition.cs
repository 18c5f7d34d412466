/*
 * Immutable description of one report: its type, its own and its group's identifiers, and a title
 * that ToString returns, for example in list display.
 */
using System;

namespace Gardalor
{
	public class ReportDefinition
	{
		public readonly Type ReportType;

		public readonly Guid ReportId;

		public readonly Guid ReportGroupId;

		public readonly string ReportTitle;

		public ReportDefinition(Type reportType, Guid reportId, Guid reportGroupId, string reportTitle)
		{
			ReportType = reportType;
			ReportId = reportId;
			ReportGroupId = reportGroupId;
			ReportTitle = reportTitle;
		}

		public override string ToString()
		{
			return ReportTitle;
		}
	}
}
