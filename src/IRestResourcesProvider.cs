/*
 * Service that supplies a sequence of REST resource resolvers.
 */
using System.Collections.Generic;
using Gardalor.Rest;

public interface IRestResourcesProvider : Gardalor.IService {
    IEnumerable<IRestResourcesResolver> GetRestResolvers();
}
