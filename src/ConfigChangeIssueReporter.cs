/*
 * On each server configuration change, re-applies the current status of every held issue whose
 * code is device connection lost, device authorization error, video analytics server connection
 * lost or face database updating. It does this by passing each one back to SetIssueStatus with its
 * own initiator and status. The constructor subscribes to the change event and Dispose
 * unsubscribes.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.SelfDiagnostics.Issues;

public sealed class ConfigChangeIssueReporter : IssueRegistryBase
{
    private readonly ICommonConfigReader _commonConfigReader;
    
    public ConfigChangeIssueReporter(ICommonConfigReader commonConfigReader)
    {
        if (commonConfigReader == null)
        {
            throw new ArgumentNullException("commonConfigReader");
        }
        
        _commonConfigReader = commonConfigReader;
        
        _commonConfigReader.ConfigOnServerChanged += OnConfigOnServerChanged;
    }
    
    public override void Dispose()
    {
        // Unsubscribe before base disposal so that a later configuration change cannot run the
        // handler on a disposed registry.
        _commonConfigReader.ConfigOnServerChanged -= OnConfigOnServerChanged;
        
        base.Dispose();
    }

    private void OnConfigOnServerChanged()
    {
        // ToList copies the matches first, so the loop walks a fixed list even if SetIssueStatus
        // alters CurrentIssues.
        foreach (var issue in
            (from issue in CurrentIssues
            where issue.IssueCode == IssueCode.DeviceConnectionHasBeenLost 
                  || issue.IssueCode == IssueCode.DeviceHasAuthorizationError 
                  || issue.IssueCode == IssueCode.VideoAnalyticsServerConnectionLost
                  || issue.IssueCode == IssueCode.FaceCompleteDatabaseUpdating
            select issue).ToList())
        {
            SetIssueStatus(issue.IssueCode, issue.Initiator,
                issue.Status);
        }
    }
}
