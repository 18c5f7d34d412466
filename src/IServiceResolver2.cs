/*
 * Disposable resolver returning one object or all objects for a runtime type.
 */
using System;
using System.Collections.Generic;

public interface IServiceResolver2 : IDisposable
{
	object Resolve(Type serviceType);
	IEnumerable<object> ResolveAll(Type serviceType);
}
