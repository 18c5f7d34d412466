/*
 * Hands out unused multicast addresses from an ordered list of intervals. A cursor made of an
 * interval index and a current address walks forward through each interval in turn.
 * TryGetNextAddress moves it past used or invalid addresses and records the address it returns.
 * Once every interval is exhausted, later calls keep returning false.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class MulticastAddressPool
{
	private string _currentAddress;
	private int _currentIntervalIndex;
	private readonly List<string> _usedAddresses = new List<string>();
	private readonly List<MulticastInterval> _intervals = new List<MulticastInterval>();

	public MulticastAddressPool(List<string> intervals)
	{
		if (intervals.Count < 1)
		{
			throw new ArgumentException("The number of intervals for the multicast groups cannot be less than 1.");
		}

		foreach (var interval in intervals)
		{
			_intervals.Add(new MulticastInterval(interval));
		}

		_currentIntervalIndex = 0;
		_currentAddress = _intervals[_currentIntervalIndex].StartAddress;
	}

	public bool TryGetNextAddress(out string address)
	{
		address = string.Empty;
		// The returned address stays as the cursor, but it is marked used, so the next call sees
		// it as taken and steps past it.
		while (!IsAddressAvailable(_currentAddress))
		{
			if (!MoveToNextAddress() && !MoveToNextInterval())
			{
				_currentAddress = string.Empty;
				return false;
			}
		}

		MarkAddressUsed(_currentAddress);
		address = _currentAddress;
		return true;
	}

	public void MarkAddressUsed(string address)
	{
		_usedAddresses.Add(address);
	}

	public bool IsAddressAvailable(string address)
	{
		return !_usedAddresses.Contains(address) && 
			IsValidMulticastAddress(address);
	}

	private bool MoveToNextInterval()
	{
		_currentIntervalIndex++;
		if (_currentIntervalIndex >= _intervals.Count)
		{
			return false;
		}

		_currentAddress = _intervals[_currentIntervalIndex].StartAddress;
		return true;
	}

	private bool MoveToNextAddress()
	{
		if (_currentIntervalIndex >= _intervals.Count)
		{
			return false;
		}

		_currentAddress = IncrementAddress(_currentAddress);

		bool isValid = IsValidMulticastAddress(_currentAddress);
		bool isInRange = CompareAddresses(_currentAddress, _intervals[_currentIntervalIndex].EndAddress) <= 0;
		return isValid & isInRange;
	}

	private string IncrementAddress(string address)
	{
		var bytes = IPAddress.Parse(address).GetAddressBytes();
		for (int index = bytes.Length - 1; index > 0; index--)
		{
			if (bytes[index] < 250)
			{
				bytes[index]++;
				break;
			}

			bytes[index] = 0;
			if (index == bytes.Length - 1)
			{
				bytes[index] = 1;
			}
		}

		return (new IPAddress(bytes)).ToString();
	}

	private int CompareAddresses(string first, string second)
	{
		var firstBytes = IPAddress.Parse(first).GetAddressBytes();
		var secondBytes = IPAddress.Parse(second).GetAddressBytes();

		for (int length = firstBytes.Length, i = 0; i < length; i++)
		{
			var result = firstBytes[i].CompareTo(secondBytes[i]);
			if (result != 0)
			{
				return result;
			}
		}

		return 0;
	}

	public bool IsValidMulticastAddress(string address)
	{
		if (string.IsNullOrEmpty(address))
		{
			return false;
		}

		// This is a text check only: the digit groups are not range-checked, and any first byte
		// other than 224 fails.
		return Regex.IsMatch(address, @"^224(\.\d{1,3}){3}$");
	}
}

