/*
 * Service enumerating REST resource resolvers.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Rest;

public interface IRestResolverService : IService
{
    IEnumerable<IRestResourcesResolver> GetRestResolvers();
}
