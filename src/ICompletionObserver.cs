/*
 * Internal callback contract that signals either an error with its exception or completion.
 */
using System;
using Gardalor;

interface ICompletionObserver {
	void OnError(Exception exception);
	void OnComplete();
}
