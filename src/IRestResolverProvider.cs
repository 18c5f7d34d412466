/*
 * Service that returns a sequence of REST resource resolvers.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Rest;

public interface IRestResolverProvider : IService
{
    IEnumerable<IRestResourcesResolver> GetResolvers();
}
