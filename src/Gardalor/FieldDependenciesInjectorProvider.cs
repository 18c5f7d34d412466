using System;

namespace Gardalor
{
    /// <summary>
    /// Hands the server's field injector to code that is not built by the container, such as
    /// actions read from the configuration. The host sets it once at start.
    /// </summary>
    public static class FieldDependenciesInjectorProvider
    {
        private static IFieldDependenciesInjector _injector;

        public static void Initialize(IFieldDependenciesInjector injector)
        {
            if (injector == null)
                throw new ArgumentNullException(nameof(injector));
            _injector = injector;
        }

        public static IFieldDependenciesInjector GetDependenciesInjector()
        {
            if (_injector == null)
                throw new InvalidOperationException("The field dependencies injector was not initialized.");
            return _injector;
        }
    }
}
