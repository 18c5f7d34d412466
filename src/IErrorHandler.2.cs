/*
 * Internal contract that receives exceptions and offers a separate Recover step.
 */
using System;

internal interface IErrorHandler
{
	void HandleError(Exception exception);
	void Recover();
}
