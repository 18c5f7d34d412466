/*
 * Builds a RecordingSchedule from an IRawFramesProviderLocator and, separately, returns a
 * RecordingSchedule on request.
 */
using Gardalor;
using System.ServiceModel;

public interface IScheduleService : IService
{
    RecordingSchedule ScheduleRecording( IRawFramesProviderLocator providerLocator );
    RecordingSchedule GetSchedule();
}
