/*
 * Reports the product name and product version.
 */
using System;

public interface IProductInfo
{
	string GetProductName();

	Version GetProductVersion();
}
