/*
 * Callback for recording state changes that receives the initiator, the on or off state and an
 * interval.
 */
using Gardalor;

#pragma warning disable 1591
#pragma warning disable 1591
public delegate void RecordStateChangedHandler(RecordInitiatorTypes initiator, bool isOn, int recInterval);
#pragma warning restore 1591
