/*
 * Converts issues, codes and statuses between the SelfDiagnosticsIssue form and the InternalIssue
 * form. ToInternalIssue and the InternalIssue overload of ToSelfDiagnosticsIssue copy the shared
 * fields and route status and code through the status and code switches, so an unmapped value
 * aborts the whole conversion with an exception. The SelfDiagnosticsIssueCode alias names the same
 * enum as IssueCode, so the code switches choose which values are accepted rather than renumbering
 * them.
 */
using System;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;
using SelfDiagnosticsIssueCode = Gardalor.SelfDiagnostics.Issues.IssueCode;

/// <summary>
/// Расширения для обработки самодиагностических проблем.
/// </summary>
public static class IssueConversionExtensions
{
    /// <summary>
    /// Конвертирует самодиагностичекую проблему <see cref="SelfDiagnosticsIssue"/>
    /// в самодиагностическую проблему <see cref="InternalIssue"/>,
    /// которая поднимается детектором.
    /// </summary>        
    public static InternalIssue ToInternalIssue(this SelfDiagnosticsIssue issue)
    {
        // Stays null only for Undeclared. Callers must handle a null result.
        InternalIssue result = null;
        // A null issue throws NullReferenceException here, because the property is read before the
        // switch.
        switch (issue.SelfDiagnosticsIssueCode)
        {
            case SelfDiagnosticsIssueCode.DeviceConnectionHasBeenLost:
                // The object initializer runs after the constructor, so the time, status,
                // initiator and data defaults are replaced by the source values, and a null
                // Initiator stays null. Guid is not copied and stays Guid.Empty. For example,
                // TotalCpuOverload with Resolved gives an InternalIssue with code
                // TotalCpuOverload, Status Resolved and IsCritical false.
                result = new InternalIssue(IssueCode.DeviceConnectionHasBeenLost)
                {
                    Status = issue.SelfDiagnosticsIssueStatus.ToIssueStatus(),
                    DateTime = issue.DateTime,
                    Initiator = issue.Initiator,
                    Data = issue.Data
                };
                break;
            case SelfDiagnosticsIssueCode.ArchiveThinning:
                result = new InternalIssue(IssueCode.ArchiveThinning)
                {
                    Status = issue.SelfDiagnosticsIssueStatus.ToIssueStatus(),
                    DateTime = issue.DateTime,
                    Initiator = issue.Initiator,
                    Data = issue.Data
                };
                break;
            case SelfDiagnosticsIssueCode.ArchiveHasBadStatus:
                // This is the one code for which the resulting InternalIssue reports IsCritical as
                // true.
                result = new InternalIssue(IssueCode.ArchiveHasBadStatus)
                {
                    Status = issue.SelfDiagnosticsIssueStatus.ToIssueStatus(),
                    DateTime = issue.DateTime,
                    Data = issue.Data,
                    Initiator = issue.Initiator
                };
                break;
            case SelfDiagnosticsIssueCode.DeviceHasAuthorizationError:
                result = new InternalIssue(IssueCode.DeviceHasAuthorizationError)
                {
                    Status = issue.SelfDiagnosticsIssueStatus.ToIssueStatus(),
                    DateTime = issue.DateTime,
                    Initiator = issue.Initiator,
                    Data = issue.Data
                };
                break;
            case SelfDiagnosticsIssueCode.TotalCpuOverload:
                result = new InternalIssue(IssueCode.TotalCpuOverload)
                {
                    DateTime = issue.DateTime,
                    Status = issue.SelfDiagnosticsIssueStatus.ToIssueStatus(),
                    Initiator = issue.Initiator,
                    Data = issue.Data
                };
                break;
            case SelfDiagnosticsIssueCode.TotalMemoryOverload:
                result = new InternalIssue(IssueCode.TotalMemoryOverload)
                {
                    DateTime = issue.DateTime,
                    Status = issue.SelfDiagnosticsIssueStatus.ToIssueStatus(),
                    Initiator = issue.Initiator,
                    Data = issue.Data
                };
                break;
            case SelfDiagnosticsIssueCode.ProcessCpuOverload:
                result = new InternalIssue(IssueCode.ProcessCpuOverload)
                {
                    DateTime = issue.DateTime,
                    Status = issue.SelfDiagnosticsIssueStatus.ToIssueStatus(),
                    Initiator = issue.Initiator,
                    Data = issue.Data
                };
                break;
            case SelfDiagnosticsIssueCode.VideoAnalyticsServerConnectionLost:
                result = new InternalIssue(IssueCode.VideoAnalyticsServerConnectionLost)
                {
                    DateTime = issue.DateTime,
                    Status = issue.SelfDiagnosticsIssueStatus.ToIssueStatus(),
                    Initiator = issue.Initiator,
                    Data = issue.Data
                };
                break;
            case SelfDiagnosticsIssueCode.FaceCompleteDatabaseUpdating:
                result = new InternalIssue(IssueCode.FaceCompleteDatabaseUpdating)
                {
                    DateTime = issue.DateTime,
                    Status = issue.SelfDiagnosticsIssueStatus.ToIssueStatus(),
                    Initiator = issue.Initiator,
                    Data = issue.Data
                };
                break;
            // Undeclared yields null here, but ToSelfDiagnosticsIssueCode throws for Undeclared,
            // so this conversion cannot be reversed.
            case SelfDiagnosticsIssueCode.Undeclared:
                break;
            // Every code without a case, such as ApplicationHasCrashed or DecodingError, throws
            // instead of returning null.
            default:
                throw new ArgumentOutOfRangeException();
        }

        return result;
    }

    /// <summary> 
    /// Конвертирует статус <see cref="SelfDiagnosticsIssueStatus"/>  в <see cref="IssueStatus"/>
    /// </summary>
    /// <param name="selfDiagnosticsIssueStatus">статус проблемы</param>                
    public static IssueStatus ToIssueStatus(this SelfDiagnosticsIssueStatus selfDiagnosticsIssueStatus)
    {
        // Only Actual and Resolved are mapped, in both directions. Any other value throws.
        switch (selfDiagnosticsIssueStatus)
        {
            case SelfDiagnosticsIssueStatus.Actual:
                return IssueStatus.Actual;
            case SelfDiagnosticsIssueStatus.Resolved:
                return IssueStatus.Resolved;
            default:
                // The message carries both the parameter name and the rejected value.
                throw new ArgumentOutOfRangeException(nameof(selfDiagnosticsIssueStatus), selfDiagnosticsIssueStatus, null);
        }
    }

    /// <summary> 
    /// Конвертирует статус <see cref="IssueStatus"/>  в <see cref="SelfDiagnosticsIssueStatus"/>
    /// </summary>
    /// <param name="issueStatus">статус проблемы</param>                
    public static SelfDiagnosticsIssueStatus ToSelfDiagnosticsIssueStatus(this IssueStatus issueStatus)
    {
        // Mirrors ToIssueStatus, so a round trip of Actual or Resolved returns the same status.
        switch (issueStatus)
        {
            case IssueStatus.Actual:
                return SelfDiagnosticsIssueStatus.Actual;
            case IssueStatus.Resolved:
                return SelfDiagnosticsIssueStatus.Resolved;
            default:
                throw new ArgumentOutOfRangeException(nameof(issueStatus), issueStatus, null);
        }
    }
    /// <summary>
    /// Создает проблему <see cref="SelfDiagnosticsIssue"/> по коду, источнику и статусу.        
    /// </summary>
    public static SelfDiagnosticsIssue ToSelfDiagnosticsIssue(IssueCode code, string issueInitiator, IssueStatus status)
    {
        // Not an extension method. DateTime comes from the SelfDiagnosticsIssue constructor
        // (UtcNow) and Data stays null. Status is converted before the code, so an invalid status
        // throws before the code is checked.
        return new SelfDiagnosticsIssue
        {
            Initiator = issueInitiator,
            SelfDiagnosticsIssueStatus = ToSelfDiagnosticsIssueStatus(status),
            SelfDiagnosticsIssueCode = ToSelfDiagnosticsIssueCode(code),
        };
    }
    /// <summary>
    /// Конвертация самодиагностической проблемы <see cref="InternalIssue"/> в проблему <see cref="SelfDiagnosticsIssue"/>.        
    /// </summary>
    public static SelfDiagnosticsIssue ToSelfDiagnosticsIssue(this InternalIssue issue)
    {
        // Guid and IsCritical are not carried over. Description on the result reads the converted
        // code. A code outside the nine mapped ones throws here, for example
        // InvalidOperationException for ApplicationHasCrashed.
        return new SelfDiagnosticsIssue
        {
            DateTime = issue.DateTime,
            Data = issue.Data,
            Initiator = issue.Initiator,
            SelfDiagnosticsIssueStatus = issue.Status.ToSelfDiagnosticsIssueStatus(),
            SelfDiagnosticsIssueCode = issue.IssueCode.ToSelfDiagnosticsIssueCode()
        };
    }

    /// <summary>
    /// Конвертирует код проблемы из <see cref="IssueCode"/> в <see cref="SelfDiagnosticsIssueCode"/>.
    /// </summary>        
    public static SelfDiagnosticsIssueCode ToSelfDiagnosticsIssueCode(this IssueCode code)
    {
        // Nine codes are returned unchanged. The seven codes listed below throw
        // InvalidOperationException, and any other value throws ArgumentOutOfRangeException.
        switch (code)
        {
            case IssueCode.ArchiveThinning:
                return SelfDiagnosticsIssueCode.ArchiveThinning;
            case IssueCode.ArchiveHasBadStatus:
                return SelfDiagnosticsIssueCode.ArchiveHasBadStatus;
            case IssueCode.DeviceConnectionHasBeenLost:
                return SelfDiagnosticsIssueCode.DeviceConnectionHasBeenLost;
            case IssueCode.TotalCpuOverload:
                return SelfDiagnosticsIssueCode.TotalCpuOverload;
            case IssueCode.ProcessCpuOverload:
                return SelfDiagnosticsIssueCode.ProcessCpuOverload;
            case IssueCode.TotalMemoryOverload:
                return SelfDiagnosticsIssueCode.TotalMemoryOverload;
            case IssueCode.DeviceHasAuthorizationError:
                return SelfDiagnosticsIssueCode.DeviceHasAuthorizationError;
            case IssueCode.VideoAnalyticsServerConnectionLost:
                return SelfDiagnosticsIssueCode.VideoAnalyticsServerConnectionLost;
            case IssueCode.FaceCompleteDatabaseUpdating:
                return SelfDiagnosticsIssueCode.FaceCompleteDatabaseUpdating;
            // These codes are known but have no counterpart in the converted form, so they throw
            // InvalidOperationException rather than ArgumentOutOfRangeException.
            case IssueCode.PossibleProxyModeIsNotEnabled:
                throw new InvalidOperationException();
            case IssueCode.ApplicationHasCrashed:
                throw new InvalidOperationException();
            case IssueCode.ServiceHasNotAnswered:
                throw new InvalidOperationException();
            case IssueCode.ServiceIsNotInstalled:
                throw new InvalidOperationException();
            case IssueCode.ServerDoesNotResponse:
                throw new InvalidOperationException();
            case IssueCode.Undeclared:
                throw new InvalidOperationException();
            case IssueCode.DecodingError:
                throw new InvalidOperationException();
            // Reached only by values absent from every case above, for example an integer cast to
            // the enum.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
