/*
 * Unit of client-side work with an id, a priority and flags, run through Execute with a context.
 */
using System;

public interface IClientProcessor
{
	bool IsReadOnly { get; }

	Guid Id { get; }

	Int32 Priority { get; }

	bool IsCritical { get; }

	object Execute(ClientExecContext clientProcessorExecContext);
}
