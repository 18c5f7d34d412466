/*
 * Delegate type for callbacks that receive an OperationResult.
 */
using Gardalor.Analysis.Analyzers;

public delegate void OperationCompletedHandler(OperationResult result);
