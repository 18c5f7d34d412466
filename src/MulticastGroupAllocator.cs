/*
 * Hands out multicast group addresses from a list of ranges, one per call. The cursor of range
 * index and current address only moves forward. It skips addresses already handed out or reserved
 * through MarkAsUsed, and it moves to the next range when the current one runs past its end. Once
 * the last range is exhausted, every later call fails at once.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

public class MulticastGroupAllocator
{
	private string _currentAddress;
	private int _rangeIndex;
	private readonly List<string> _usedAddresses = new List<string>();
	private readonly List<MulticastRange> _ranges = new List<MulticastRange>();

	public MulticastGroupAllocator(List<string> intervals)
	{
		if (intervals.Count < 1)
			throw new ArgumentException("Количество интервалов для мультикаст групп не может быть меньше 1.");

		foreach (var interval in intervals)
			_ranges.Add(new MulticastRange(interval));

		_rangeIndex = 0;
		_currentAddress = _ranges[_rangeIndex].StartAddress;
	}

	public bool TryGetNextAddress(out string address)
	{
		address = string.Empty;
		if (_rangeIndex >= _ranges.Count)
			return false;
		// Each success marks the returned address as used, so the next call begins by stepping
		// past it.
		while (!IsAvailable(_currentAddress))
		{
			if (!MoveToNextAddress() && !MoveToNextRange())
				return false;
		}

		MarkAsUsed(_currentAddress);
		address = _currentAddress;
		return true;
	}

	public void MarkAsUsed(string address)
	{
		_usedAddresses.Add(address);
	}

	public bool IsAvailable(string address)
	{
		return !_usedAddresses.Contains(address) && IsValidMulticastAddress(address);
	}

	private bool MoveToNextRange()
	{
		_rangeIndex++;
		if (_rangeIndex >= _ranges.Count)
			return false;

		_currentAddress = _ranges[_rangeIndex].StartAddress;
		return true;
	}

	private bool MoveToNextAddress()
	{
		if (_rangeIndex >= _ranges.Count)
			return false;

		_currentAddress = IncrementAddress(_currentAddress);
		var isValid = IsValidMulticastAddress(_currentAddress);
		var isInRange = CompareAddresses(_currentAddress, _ranges[_rangeIndex].EndAddress) <= 0;
		return isValid & isInRange;
	}

	private string IncrementAddress(string address)
	{
		var bytes = IPAddress.Parse(address).GetAddressBytes();
		for (var i = bytes.Length - 1; i > 0; i--)
		{
			if (bytes[i] < 250)
			{
				bytes[i]++;
				break;
			}

			bytes[i] = 0;
			if (i == bytes.Length - 1)
				bytes[i] = 1;
		}

		return new IPAddress(bytes).ToString();
	}

	private int CompareAddresses(string first, string second)
	{
		var firstBytes = IPAddress.Parse(first).GetAddressBytes();
		var secondBytes = IPAddress.Parse(second).GetAddressBytes();
		for (var i = 0; i < firstBytes.Length; i++)
		{
			var result = firstBytes[i].CompareTo(secondBytes[i]);
			if (result != 0)
				return result;
		}

		return 0;
	}

	public bool IsValidMulticastAddress(string address)
	{
		if (string.IsNullOrEmpty(address))
			return false;

		// Accepts only dotted text that starts with 224 and has three more groups of one to three
		// digits.
		return Regex.IsMatch(address, "^224(\\.\\d{1,3}){3}$");
	}
}
