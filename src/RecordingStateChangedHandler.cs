using Gardalor;

/// <summary>
///     Fires when request to change recorder state is received
/// </summary>
public delegate void RecordingStateChangedHandler(RecordInitiatorTypes initiator, bool isOn, int recInterval);
