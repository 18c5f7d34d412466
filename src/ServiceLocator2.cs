/*
 * Resolves services from a built Autofac container and turns Autofac failures into
 * ServiceResolveException with readable messages. Single lookups first check that the requested
 * type fits the generic result type, while collection lookups resolve an IEnumerable of the type.
 * When a dependency cannot be built, two regular expressions search the Autofac message for the
 * component type and the parameter name, and both go into the thrown message. If either is not
 * found, the failure is logged and reported more generally. The explicit IServiceResolver members
 * forward to the internal methods.
 */
using Gardalor;
using Autofac;
using Autofac.Core;
using Autofac.Core.Registration;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

internal class ServiceLocator2 : IServiceLocator, IServiceResolver
{
    private readonly IContainer _container;
    private readonly IMcLogger _logger;

    public ServiceLocator2(IContainer container, IMcLogger logger)
    {
        if (container == null)
        {
            throw new ArgumentNullException("container");
        }

        if (logger == null)
        {
            throw new ArgumentNullException("logger");
        }

        _container = container;
        _logger = logger;
    }

    /// <summary>
    /// Возвращает все реализации сервиса
    /// </summary>
    /// <typeparam name="T">время сервиса, для которого запрашиваются реализации. Это должен быть интерфейс</typeparam>
    /// <exception cref="Gardalor.Core.ServiceResolveException"> If the service is not defined/not registered</exception>
    /// <returns>Список реализаций сервиса</returns>
    public IEnumerable<T> GetServices<T>() where T : IService
    {
        // The type argument is also the lookup type, so this resolves the registrations of T
        // itself.
        return ResolveAllServices<T>(typeof(T));
    }

    public T GetService<T>() where T : IService
    {
        return ResolveService<T>(typeof(T));
    }

    internal T ResolveService<T>(Type type)
    {
        if (type == null)
            throw new ArgumentNullException("type can not be equal to null");
        // typeof(T) is the result type and type the lookup type. For example,
        // ResolveService<IService>(typeof(IFoo)) passes when IFoo derives from IService, while an
        // unrelated type throws before the container is touched.
        var basetype = typeof(T);

        if (!basetype.IsAssignableFrom(type))
        {
            throw new Gardalor.Core.ServiceResolveException(string.Format(
                    "Transmitted type {0} not compatible with the template method of the method {1}.", type, basetype));
        }

        try
        {
            return (T)_container.Resolve(type);
        }
        catch (Autofac.Core.Registration.ComponentNotRegisteredException)// Thrown from from Resolve
        {
            throw new Gardalor.Core.ServiceResolveException(
                "Service Implementation" + type.FullName + "'Not registered.");
        }
        catch (Autofac.Core.DependencyResolutionException exception) // Thrown from Resolve or Build
        {
            UnresolvedDependency dependency;

            // When both names are found they go into the message and the exception is not logged;
            // otherwise it is logged before a general message is thrown.
            if (GetRegInfo(exception, out dependency))
            {
                throw new Gardalor.Core.ServiceResolveException(
                    "Failed to resolve dependencies when creating the implementation of the service '"
                    + type.FullName + "'." + "Registered implementation '" + dependency.ImplementationName + "'."
                    + "Unresolved parameter: '" + dependency.ParameterName + "'."
                    + "Make sure that the type of unresolved parameter was registered.");
            }

            var errorMessage = "Fail create instance of service implementation '" + type.FullName
                               + "'. Perhaps a cyclical relationship is found.";

            _logger.LogException(exception, errorMessage);

            throw new Gardalor.Core.ServiceResolveException(errorMessage
                + " Cause Gain in '" + _logger.Name + "'.");
        }
        catch (Exception)
        {
            throw new Gardalor.Core.ServiceResolveException("Unknown Error trying to get a service " + type.FullName);
        }
    }

    internal IEnumerable<T> ResolveAllServices<T>(Type type)
    {
        // For type IFoo this builds IEnumerable<IFoo>, which Autofac resolves as the collection of
        // IFoo registrations.
        var enumerableType = typeof(IEnumerable<>).MakeGenericType(type);
        try
        {
            // There is no assignability check here. If type is not a reference type deriving from
            // T, the covariant cast fails and the general catch reports an unknown error.
            return (IEnumerable<T>)_container.Resolve(enumerableType);
        }
        catch (Autofac.Core.Registration.ComponentNotRegisteredException)// Thrown from from Resolve
        {
            throw new Gardalor.Core.ServiceResolveException("Service Implementation" + typeof(T).FullName + "'Not registered.");
        }
        catch (Autofac.Core.DependencyResolutionException exception) // Thrown from Resolve or Build
        {
            UnresolvedDependency dependency;

            if (GetRegInfo(exception, out dependency))
            {
                throw new Gardalor.Core.ServiceResolveException("Failed to resolve dependencies when creating the implementation of the service '" + typeof(T).FullName
                         + "'." + "Registered implementation '" + dependency.ImplementationName + "'."
                         + "Unresolved parameter: '" + dependency.ParameterName + "'.Make sure that the type of unresolved parameter was registered.");
            }

            var errorMessage = "Fail create instance of service implementation '" + typeof(T).FullName + "'.";

            _logger.LogException(exception, errorMessage);

            throw new Gardalor.Core.ServiceResolveException(errorMessage + " Cause Gain in '"
                + _logger.Name + "'.");
        }
        catch (Exception)
        {
            throw new Gardalor.Core.ServiceResolveException("Unknown Error trying to get a service " + typeof(T).FullName);
        }
    }

    private bool GetRegInfo(Autofac.Core.DependencyResolutionException ex, out UnresolvedDependency dependency)
    {
        var errorMessage = ex.Message;

        // Set before any return, as an out parameter must be; on false it holds two empty strings.
        dependency = new UnresolvedDependency(String.Empty, String.Empty);

        string componentPrefix = " on type '";
        string parameterPrefix = "Cannot resolve parameter '";
        string closingQuote = "'";

        string IComponentStr, paramStr;

        // Both parts must be found, or callers fall back to the general message. For example, a
        // message containing "Cannot resolve parameter 'IBar bar'" and " on type 'Foo'" yields
        // "Foo" and "IBar bar".
        if (!RegInfoFromError(errorMessage, componentPrefix, closingQuote, out IComponentStr))
            return false;

        if (!RegInfoFromError(errorMessage, parameterPrefix, closingQuote, out paramStr))
            return false;

        dependency = new UnresolvedDependency(IComponentStr, paramStr);
        return true;
    }

    private bool RegInfoFromError(string errorMessage, string from, string to, out string str)
    {
        // The lazy group captures up to the first closing quote after the first occurrence of the
        // prefix.
        var pattern = from + "(.*?)" + to;
        var match = Regex.Match(errorMessage, pattern);
        // Without a match the group value is empty, so the blank check below also covers the
        // not-found case.
        str = match.Groups[1].Value;

        if (String.IsNullOrWhiteSpace(str))
            return false;

        return true;
    }

    T IServiceResolver.ResolveService<T>(Type type)
    {
        return ResolveService<T>(type);
    }

    IEnumerable<T> IServiceResolver.ResolveAllServices<T>(Type type)
    {
        return ResolveAllServices<T>(type);
    }

    /// <summary>
    /// Carries the two strings taken from the Autofac message into the exception text.
    /// </summary>
    private struct UnresolvedDependency
    {
        public readonly string ImplementationName;
        public readonly string ParameterName;

        public UnresolvedDependency(string implementationName, string parameterName)
        {
            ImplementationName = implementationName;
            ParameterName = parameterName;
        }
    }
}
