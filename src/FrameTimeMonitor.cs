/*
 * Measures the gaps between successive PostIteration timestamps, sorting each into millisecond
 * buckets and tracking the smallest and largest gap. When the minute of an incoming timestamp
 * differs from the stored one, SendStat writes every counter to the logger and Reset clears them,
 * so each log entry covers the calls since the previous flush. The first call only records a
 * starting time.
 */
using System;
using Gardalor;

public class FrameTimeMonitor
{
	private readonly IMcLogger logger;
	private readonly string operationName;
	private int _count;
	private readonly Guid channelId;
	
	private DateTime lastMinute = DateTime.MinValue;
	private DateTime prevTime = DateTime.MinValue;
	private DateTime maxTime = DateTime.MinValue;
	
	/// <summary>
	/// Used only as the divisor that turns the per-flush call count into the reported fps figure.
	/// </summary>
	private const int framesPerSec = 60;
	
	public FrameTimeMonitor(string operationName, string loggerName, Guid channelId)
	{
		this.operationName = operationName;
		logger = LogHost.GetLogger2(loggerName);
		this.channelId = channelId;
		
	}

	/// <summary>
	/// These start at opposite extremes so the first measured gap replaces both.
	/// </summary>
	int tMax = int.MinValue;
	int tMin = int.MaxValue;
	int _qUpdateCount;
	int _qUpdateitems;
	int _q00_99;
	int _q100_199;
	int _q200_299;
	int _q300_399;
	
	int _q400_499;
	int _q500_599;
	int _q600_699;
	int _q700_799;
	int _q800_899;
	int _q900_999;
	
	
	int _q100_200;
	int _q200_1000;
	int _q1000;
	
	public void PostIteration(DateTime nowTime)
	{
		_count++;
		
		if (lastMinute == DateTime.MinValue)
		{
			lastMinute = nowTime;
			prevTime = nowTime;
			return;
		}
		
		
		// The int cast truncates fractional milliseconds; for example a 16.7 ms gap counts as 16.
		int timeDiff = (int)(nowTime - prevTime).TotalMilliseconds;
		
		// Zero or negative gaps never become tMin.
		if (timeDiff < tMin && timeDiff > 0)
			tMin = timeDiff;
		if (timeDiff > tMax)
		{
			tMax = timeDiff;
			maxTime = nowTime;
		}
		
		
		// Gaps up to 100 ms are counted in _qUpdateitems and split into 10 ms sub-buckets; 100
		// itself lands in _q900_999 through the open-ended >= 90 test, and a negative gap is
		// counted in _qUpdateitems but in no sub-bucket.
		if (timeDiff <= 100)
		{
			_qUpdateitems++;
			
			if (timeDiff >= 0 && timeDiff <= 9)
				_q00_99++;
			if (timeDiff >= 10 && timeDiff <= 19)
				_q100_199++;
			if (timeDiff >= 20 && timeDiff <= 29)
				_q200_299++;
			if (timeDiff >= 30 && timeDiff <= 39)
				_q300_399++;
			
			if (timeDiff >= 40 && timeDiff <= 49)
				_q400_499++;
			if (timeDiff >= 50 && timeDiff <= 59)
				_q500_599++;
			if (timeDiff >= 60 && timeDiff <= 69)
				_q600_699++;
			if (timeDiff >= 70 && timeDiff <= 79)
				_q700_799++;
			if (timeDiff >= 80 && timeDiff <= 89)
				_q800_899++;
			if (timeDiff >= 90)
				_q900_999++;
			
			
		}
		else if (timeDiff > 100 && timeDiff <= 200)
		{
			_q100_200++;
		}
		else if (timeDiff > 200 && timeDiff <= 1000)
		{
			_q200_1000++;
		}
		else if (timeDiff > 1000)
		{
			_q1000++;
		}
		
		prevTime = nowTime;
		
		// Only the Minute component is compared, so 10:05:59 followed by 10:06:00 flushes the
		// stats, whereas two timestamps exactly an hour apart with the same minute would not.
		if(nowTime.Minute != lastMinute.Minute)
		{
			lastMinute = nowTime;
			
			SendStat();
			Reset();
		}
	}
	
	void SendStat()
	{
		// Reset does not clear _qUpdateCount, so it numbers flushes over the object's lifetime.
		_qUpdateCount++;
		
		string logMessage = string.Format("ChannelID: {0}", channelId) + Environment.NewLine;
		logMessage +=  string.Format("Update #{0}",_qUpdateCount) + Environment.NewLine;
		// The count includes the call that triggered this flush; 1800 calls report 30 fps.
		logMessage +=  string.Format("{0}: {1} {2} fps", operationName, DateTime.Now.ToShortTimeString(), (double)_count/framesPerSec) + Environment.NewLine;
		logMessage +=  string.Format("0-100 ms: {0};  ", _qUpdateitems);
		logMessage +=  string.Format("{0}, {1}, {2}, ", _q00_99, _q100_199, _q200_299);
		logMessage +=  string.Format("{0}, {1}, {2}, ", _q300_399, _q400_499, _q500_599);
		logMessage +=  string.Format("{0}, {1}, {2}, ", _q600_699, _q700_799, _q800_899);
		logMessage +=  string.Format("{0}", _q900_999) + Environment.NewLine;
		
		logMessage += string.Format("101-200 ms: {0}", _q100_200) + Environment.NewLine;
		logMessage += string.Format("201-1000 ms: {0}", _q200_1000) + Environment.NewLine;
		logMessage += string.Format(">1000 ms: {0}", _q1000) + Environment.NewLine;

		logMessage += string.Format("tMin = {0}ms", tMin) + Environment.NewLine;
		logMessage += string.Format("tMax = {0}ms ({1})", tMax, maxTime.ToLocalTime().ToString("HH:mm:ss.fff")) + Environment.NewLine;
		
		logger.LogInfo(logMessage);
		
	}

	void Reset()
	{
		// lastMinute, prevTime and maxTime are kept, so the next gap is measured from the flushing
		// call, and because tMax restarts at int.MinValue the next gap overwrites maxTime.
		_count = 0;
		_q00_99 = 0;
		_q100_199 = 0;
		_q200_299 = 0;
		_q300_399 = 0;
		
		_q400_499 = 0;
		_q500_599 = 0;
		_q600_699 = 0;
		_q700_799 = 0;
		_q800_899 = 0;
		_q900_999 = 0;
		
		_qUpdateitems = 0;
		
		_q100_200 = 0;
		_q200_1000 = 0;
		_q1000 = 0;

		tMin = int.MaxValue;
		tMax = int.MinValue;
	}
}
