/*
 * Turns each DeviceChanged event from the injected notifier into a DecodingError issue that names
 * the distributor id as its initiator. The subscription is made in the constructor and removed in
 * Dispose.
 */
using System;
using Gardalor.ClientServer;
using Gardalor.ClientServer.SelfDiagnostics;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;

public class DecodingErrorNotifier : IssueNotifierBase
{
	private readonly IDeviceChangeNotifier deviceChangeNotifier;

    public DecodingErrorNotifier(IDeviceChangeNotifier decodedDistributorsAnalyzer)
    {
        if (decodedDistributorsAnalyzer == null)
        {
            throw new ArgumentNullException("decodedDistributorsAnalyzer");
        }

        deviceChangeNotifier = decodedDistributorsAnalyzer;

		deviceChangeNotifier.DeviceChanged += OnDeviceChanged;
    }

    public override void Dispose()
	{
		deviceChangeNotifier.DeviceChanged -= OnDeviceChanged;

		base.Dispose();
	}

	/// <summary>
	/// Every event raises a new issue; nothing in this class resolves it.
	/// </summary>
	private void OnDeviceChanged(Guid distributorId)
	{
		var issue = new InternalIssue(IssueCode.DecodingError)
		{
			Initiator = String.Format("subscriber: {0}", distributorId)
		};

		RaiseIssue(issue);
	}
}
