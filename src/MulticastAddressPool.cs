/*
 * Hands out unreserved multicast addresses from an ordered list of ranges, keeping a cursor on the
 * current range and address. GetAddressAndReserve moves the cursor forward and jumps to the next
 * range's start when an address leaves its range or fails ValidIP. It records the address it
 * returns as reserved. Once the cursor passes the last range, every later request fails.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

public class MulticastAddressPool
{
	public MulticastAddressPool(List<string> ranges)
	{
		// A null list throws on Count; rejecting an empty one guarantees that the first range
		// exists for the cursor.
		if (ranges.Count < 1)
		{
			throw new ArgumentException("Количество интервалов для мультикаст групп не может быть меньше 1.");
		}

		foreach (string range in ranges)
		{
			m_rangesRes.Add(new MulticastRange(range));
		}

		m_currentRange = 0;
		m_curentAddress = m_rangesRes[m_currentRange].StartAddress;
	}

	public bool GetAddressAndReserve(out string result)
	{
		result = String.Empty;

		if (m_currentRange >= m_rangesRes.Count)
		{
			return false;
		}

		while (!IsAvailable(m_curentAddress))
		{
			// NextRange is tried only when NextAddress fails; if both fail, the cursor stays past
			// the last range.
			if (!NextAddress() && !NextRange())
			{
				return false;
			}
		}
		// The cursor stays on the returned address, so the next call finds it reserved and moves
		// on.
		MarkUsed(m_curentAddress);
		result = m_curentAddress;
		return true;
	}

	public void MarkUsed(string address)
	{
		m_reservedAddresses.Add(address);
	}

	public bool IsAvailable(string address)
	{
		return !m_reservedAddresses.Contains(address) && ValidIP(address);
	}

	private bool NextRange()
	{
		m_currentRange++;

		if (m_currentRange >= m_rangesRes.Count)
		{
			return false;
		}

		m_curentAddress = m_rangesRes[m_currentRange].StartAddress;
		return true;
	}

	private bool NextAddress()
	{
		if (m_currentRange >= m_rangesRes.Count)
		{
			return false;
		}

		m_curentAddress = Increment(m_curentAddress);

		bool validIp = ValidIP(m_curentAddress);
		bool endRange = CompareIP(m_curentAddress, m_rangesRes[m_currentRange].EndAddress) <= 0;

		return validIp && endRange;
	}

	/// <summary>
	/// Увеличение IP-адреса
	/// </summary>
	private string Increment(string ip)
	{
		var ipBytes = IPAddress.Parse(ip).GetAddressBytes();

		for (int i = ipBytes.Length - 1; i > 0; --i)
		{
			// Проверка на максимальное значение октета
			if (ipBytes[i] < 250)
			{
				ipBytes[i]++;
				break;
			}
			else
			{
				ipBytes[i] = 0;
				if (i == ipBytes.Length - 1)
				{
					// 224.0.0.0 - не используется, увеличиваем сразу на 1
					ipBytes[i] = 1;
				}
			}
		}
		return new IPAddress(ipBytes).ToString();
	}

	/// <summary>
	/// Сравнение IP-адресов
	/// </summary>
	private int CompareIP(string a1, string a2)
	{
		var ip1 = IPAddress.Parse(a1).GetAddressBytes();
		var ip2 = IPAddress.Parse(a2).GetAddressBytes();

		for (int i = ip1.Length, j = 0; j < i; j++)
		{
			int tmp = ip1[j].CompareTo(ip2[j]);
			if (tmp != 0)
			{
				return tmp;
			}
		}
		return 0;
	}

	/// <summary>
	/// Проверка IP-адреса на валидность
	/// </summary>
	public bool ValidIP(string ip)
	{
		if (String.IsNullOrEmpty(ip))
		{
			return false;
		}
		return Regex.IsMatch(ip, @"^224(\.\d{1,3}){3}$");
	}

	private int m_currentRange;
	private string m_curentAddress;
	private readonly List<string> m_reservedAddresses = new List<string>();
	private readonly List<MulticastRange> m_rangesRes = new List<MulticastRange>();
}
