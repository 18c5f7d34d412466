/*
 * Service resolver that creates scoped resolvers and lists types derived from a base type.
 */
using System;
using System.Collections.Generic;
using Gardalor;

internal interface IServiceResolverScope : IService, IDisposable, IServiceResolver
{
    IServiceResolver CreateScope();
    IEnumerable<Type> GetDerivedTypes(Type baseType);
}
