using System;
using System.Collections.Generic;
using System.Linq;
using MimeKit;

namespace Gardalor.Email
{
	/// <summary>
	/// Sender, recipients and subject of a mail. AddressTo may name several recipients, separated by
	/// commas or semicolons.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class MailInfo
	{
		private static readonly char[] AddressSeparators = { ',', ';' };

		public MailInfo(string addressFrom, string addressTo, string subject)
		{
			AddressFrom = addressFrom;
			AddressTo = addressTo;
			Subject = subject;
		}

		public string AddressFrom { get; set; }

		public string AddressTo { get; set; }

		public string Subject { get; set; }

		public MailboxAddress GetMailboxAddressesFrom()
		{
			return MailboxAddress.Parse(AddressFrom);
		}

		public IEnumerable<InternetAddress> GetMailboxAddressesTo()
		{
			return GetRecipients().Select(MailboxAddress.Parse).Cast<InternetAddress>().ToList();
		}

		/// <summary>
		/// True when the sender and at least one recipient are given and every address parses.
		/// </summary>
		public bool IsValid()
		{
			if (string.IsNullOrWhiteSpace(AddressFrom) || !GetRecipients().Any())
			{
				return false;
			}
			MailboxAddress address;
			return MailboxAddress.TryParse(AddressFrom, out address)
				&& GetRecipients().All(x => MailboxAddress.TryParse(x, out address));
		}

		private IEnumerable<string> GetRecipients()
		{
			return (AddressTo ?? string.Empty)
				.Split(AddressSeparators, StringSplitOptions.RemoveEmptyEntries)
				.Select(x => x.Trim())
				.Where(x => x.Length > 0);
		}
	}
}
