/*
 * Receives record start and stop requests, each with its initiator type, whether recording is
 * needed and a tick count, plus record index changes and resets.
 */
using Gardalor;
using Gardalor.Config;


public interface IRecordEventHandler
{
    void OnRecordStartRequested(
        RecordInitiatorTypes recordInitiatorType,
        bool needRecord,
        int tickCount
    );

    void OnRecordStopRequested(
        RecordInitiatorTypes recordInitiatorType,
        bool needRecord,
        int tickCount
    );

    void OnRecordIndexChanged(
        int position
    );

    void OnRecordReset();
}
