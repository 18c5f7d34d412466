/*
 * Internal factory that turns a BaseObject into a model of covariant type T.
 */
namespace Gardalor.Gis.Primitives.Models.Interfaces
{
    internal interface IObjectModelCreator<out T>
    {
        T CreateObjectModel(BaseObject baseObject);
    }
}
