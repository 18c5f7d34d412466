/*
 * Determines the product edition from the first line of a file named Product, reading it lazily on
 * first access to ProductEdition and caching the result. After trimming, "Ultra" maps to Ultra2019
 * and "Lite" to Lite, case-insensitively. A missing, empty or unrecognized file, or an exception
 * during the read, falls back to Lite with an error logged. A TestingAppFullPath.txt file in the
 * working directory changes where the Product file is looked up.
 */
using System;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Config;

internal class ProductEditionService : IService, IProductEditionService
{
    private const string ProductFileName = "Product";
    private const string ProductUltra = "Ultra";
    private const string ProductLite = "Lite";
    private const string TestingAppFullPath = "TestingAppFullPath.txt";

    private readonly Lazy<ProductEditions> _lazy;

    public ProductEditionService()
    {
        // Lazy in its default mode runs the file read at most once, even when ProductEdition is
        // first read from several threads.
        _lazy = new Lazy<ProductEditions>(ReadProductEditionFromFile);
    }

    public ProductEditions ProductEdition
    {
        get { return _lazy.Value; }
    }

    private static ProductEditions ReadProductEditionFromFile()
    {
        try
        {
            var productFilePath = GetProductFilePath();
            if (File.Exists(productFilePath))
            {
                return ReadProductEditionFromProductTypeFile(productFilePath);
            }

            ErrorLogger.LogError(string.Format("Файл, идентифицирующий тип продукта {0}, не был найден по пути ({1}).", ProductFileName, productFilePath));
            return ProductEditions.Lite;
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "Не удалось узнать тип продукта. 43432BBF-BD46-4F75-9404-14B1C52A400F");
            return ProductEditions.Lite;
        }
    }

    private static ProductEditions ReadProductEditionFromProductTypeFile(string productFilePath)
    {
        try
        {
            var productFileLines = File.ReadAllLines(productFilePath);
            if (!productFileLines.Any())
            {
                ErrorLogger.LogError("Error occurred while product file reading. Product file empty.");
                return ProductEditions.Lite;
            }

            // Only the first line counts; a file whose first line is "  ultra  " matches after
            // trimming and returns Ultra2019, whatever follows it.
            var productFileName = productFileLines.First().Trim();
            if (productFileName.Equals(ProductUltra, StringComparison.InvariantCultureIgnoreCase))
            {
                return ProductEditions.Ultra2019;
            }
            else if (productFileName.Equals(ProductLite, StringComparison.InvariantCultureIgnoreCase))
            {
                return ProductEditions.Lite;
            }
            else
            {
                // An unrecognized name is logged and falls through to the Lite return after the
                // try.
                ErrorLogger.LogError(string.Format("Error occurred while product file reading. Invalid product name: {0}.", productFileName));
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "Error occurred while product file reading.");
        }

        return ProductEditions.Lite;
    }

    private static string GetProductFilePath()
    {
        // The relative name resolves against the current working directory, not the executable
        // directory.
        if (!File.Exists(TestingAppFullPath))
        {
            return Path.Combine(AppEnvironment.ExecutableDirectory, ProductFileName);
        }

        // Appending "\.." to the first line X gives X\..\Product, which names the Product file in
        // X's parent directory; an empty file throws here, and the caller falls back to Lite.
        return Path.Combine(File.ReadAllLines(TestingAppFullPath)[0] + @"\..", ProductFileName);
    }
}
