/*
 * Declares delegates for reading and writing a property of an instance, typed by instance and
 * property.
 */
namespace Gardalor.Analysis.CrossCameraTracking
{
    public delegate TProperty PropertyGetter<TInstance, TProperty>(TInstance obj);
    public delegate void PropertySetter<TInstance, TProperty>(TInstance obj, TProperty value);
}
