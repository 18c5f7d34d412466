using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Gardalor.Tests
{
	public class Sha1DigestTests
	{
		[Fact]
		public void ComputesTheSameHashAsTheFrameworkAndCanBeReused()
		{
			var digest = new Sha1Digest();
			foreach (var text in new[] { "", "abc", new string('x', 1000) })
			{
				var data = Encoding.UTF8.GetBytes(text);
				Assert.Equal(SHA1.Create().ComputeHash(data), digest.ComputeHash(data));
			}
		}
	}
}
