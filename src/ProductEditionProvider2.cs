/*
 * Determines the product edition from the first line of a Product file, reading it once on first
 * access. The file sits beside the executable unless a TestingAppFullPath.txt exists in the
 * working directory, in which case it sits in the parent of the path named there. Only "Ultra"
 * (mapped to Ultra2019) and "Lite" are recognized, and every other outcome falls back to Lite.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Config;

internal class ProductEditionProvider2 : IService, IProductEditionProvider
{
	private const string ProductFileName = "Product";

	private const string UltraEditionName = "Ultra";

	private const string LiteEditionName = "Lite";

	private const string TestingAppPathFileName = "TestingAppFullPath.txt";

	private readonly Lazy<ProductEditions> lazyEdition;

	public ProductEditionProvider2()
	{
		// ExecutionAndPublication runs the file read at most once, even under concurrent first
		// access.
		lazyEdition = new Lazy<ProductEditions>(ReadProductEditionFromFile,
			LazyThreadSafetyMode.ExecutionAndPublication);
	}

	public ProductEditions ProductEdition => lazyEdition.Value;

	private static ProductEditions ReadProductEditionFromFile()
	{
		try
		{
			var productFilePath = GetProductFilePath();
			if (File.Exists(productFilePath))
			{
				return ReadProductEditionFromProductTypeFile(productFilePath);
			}

			LogHost.LogError("File identifying product type Product, was not found on the way (" + productFilePath + ").");
		}
		catch (Exception exception)
		{
			LogHost.LogException(exception, "Failed to find out the type of product.43432BBF-BD46-4F75-9404-14B1C52A400F.");
		}

		return ProductEditions.Lite;
	}

	private static ProductEditions ReadProductEditionFromProductTypeFile(string productFilePath)
	{
		try
		{
			var lines = File.ReadAllLines(productFilePath);
			if (!lines.Any())
			{
				LogHost.LogError("Error occurred while product file reading. Product file empty.");
				return ProductEditions.Lite;
			}

			// Only the first line counts; " Ultra " with spaces or in any letter case still
			// matches.
			var productName = lines.First().Trim();
			if (productName.Equals(UltraEditionName, StringComparison.InvariantCultureIgnoreCase))
			{
				return ProductEditions.Ultra2019;
			}

			if (productName.Equals(LiteEditionName, StringComparison.InvariantCultureIgnoreCase))
			{
				return ProductEditions.Lite;
			}

			LogHost.LogError("Error occurred while product file reading. Invalid product name: " + productName + ".");
		}
		catch (Exception exception)
		{
			LogHost.LogException(exception, "Error occurred while product file reading.");
		}

		return ProductEditions.Lite;
	}

	private static string GetProductFilePath()
	{
		if (!File.Exists(TestingAppPathFileName))
		{
			return Path.Combine(MacroscopPaths.ExecutableDirectory, ProductFileName);
		}

		// For example, a first line of C:\App\Test.exe gives C:\App\Test.exe\..\Product, which
		// resolves to C:\App\Product; an empty file throws here and ends in Lite.
		return Path.Combine(File.ReadAllLines(TestingAppPathFileName)[0] + "\\..", ProductFileName);
	}
}
