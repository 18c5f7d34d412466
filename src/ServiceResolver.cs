/*
 * Resolves services from a built Autofac container and turns Autofac failures into
 * ServiceResolveException with readable messages. GetService, GetAllServices and the explicit
 * IServicesResolver members all funnel into Resolve or ResolveAll. When a dependency cannot be
 * built, the Autofac exception text is parsed to name the implementation type and the unresolved
 * constructor parameter. If parsing fails, the exception is logged and the message points to the
 * logger by name.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Autofac;
using Autofac.Core;
using Autofac.Core.Registration;
using Gardalor.Core;
using System.Text.RegularExpressions;
using Gardalor.Core.Entities;

internal class ServiceResolver : IServiceLocator, IServicesResolver
{
    private readonly IContainer _container;

    private readonly IMcLogger _logger;

    public ServiceResolver(IContainer container, IMcLogger logger)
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

    public IEnumerable<T> GetAllServices<T>() where T : IService
    {
        return ResolveAll<T>(typeof(T));
    }

    public T GetService<T>() where T : IService
    {
        return Resolve<T>(typeof(T));
    }

    internal T Resolve<T>(Type type)
    {
        if (type == null)
        {
            throw new ArgumentNullException(string.Format("{0} не может быть равен null", "type"));
        }

        Type serviceType = typeof(T);
        // Guards the cast below: Resolve<IFoo>(typeof(Bar)), where Bar does not implement IFoo,
        // fails here rather than with an InvalidCastException.
        if (serviceType.IsAssignableFrom(type) == false)
        {
            throw new ServiceResolveException(
                string.Format("Переданый тип {0} не совместим с шаблонным типом метода {1}.", type, serviceType));
        }
        
        try
        {
            return (T)_container.Resolve(type);
        }
        catch (ComponentNotRegisteredException)
        {
            // In Autofac, ComponentNotRegisteredException derives from
            // DependencyResolutionException, so this clause must stay above the next one to be
            // reached.
            throw new ServiceResolveException(
                string.Format("Реализация сервиса '{0}' не была зарегистрирована.", type.FullName));            
        }
        catch (DependencyResolutionException exception)
        {
            UnresolvedParameterInfo unresolvedParameter;
            // When parsing succeeds, the parsed names go straight into the message and nothing is
            // logged; only failures that cannot be parsed reach the logger.
            if (TryParseMissingRegisteredTypeRef(exception, out unresolvedParameter))
            {
                throw new ServiceResolveException(
                    string.Format("Не удалось разрешить зависимости при создании реализации сервиса " +
                                  "'{0}'. Зарегистрированная реализация '{1}'. Неразрешенный параметр: " +
                                  "'{2}'. Убедитесь, что тип неразрешенного параметра был зарегистрирован.",
                        type.FullName, unresolvedParameter.ImplementationType, unresolvedParameter.ParameterName));
            }

            string errorMessage = string.Format(
                                    "Fail create instance of service implementation '{0}'. Perhaps a cyclical relationship is found.",
                                    type.FullName);
            _logger.LogException(exception, errorMessage);
            throw new ServiceResolveException(
                string.Format("{0} Причина залогирована в '{1}'.", errorMessage, _logger.Name));
        }
        catch (Exception)
        {
            // Any other exception from the resolve is replaced without an inner exception or a log
            // entry.
            throw new ServiceResolveException(string.Format("Неизвестная ошибка при попытке получить реализацию сервиса {0}", type.FullName));
        }
    }

    internal IEnumerable<T> ResolveAll<T>(Type type)
    {
        // Autofac's implicit collection support resolves IEnumerable<X> to every registration of
        // X; for example, type IFoo becomes IEnumerable<IFoo>. Unlike Resolve, no compatibility
        // check between type and T precedes the cast below.
        Type genericType = typeof(IEnumerable<>).MakeGenericType(new Type[] { type });

        try
        {
            return (IEnumerable<T>)_container.Resolve(genericType);
        }
        catch (ComponentNotRegisteredException)
        {
            throw new ServiceResolveException(
                string.Format("Реализация сервиса '{0}' не была зарегистрирована.", typeof(T).FullName));
        }
        catch (DependencyResolutionException exception)
        {
            UnresolvedParameterInfo unresolvedParameter;
            if (TryParseMissingRegisteredTypeRef(exception, out unresolvedParameter))
            {
                throw new ServiceResolveException(
                    string.Format("Не удалось разрешить зависимости при создании реализации сервиса " +
                                  "'{0}'. Зарегистрированная реализация '{1}'. Неразрешенный параметр: " +
                                  "'{2}'. Убедитесь, что тип неразрешенного параметра был зарегистрирован.",
                        typeof(T).FullName, unresolvedParameter.ImplementationType, unresolvedParameter.ParameterName));
            }

            string errorMessage = string.Format("Fail create instance of service implementation '{0}'.",
                typeof(T).FullName);
            _logger.LogException(exception, errorMessage);
            throw new ServiceResolveException(string.Format("{0} Причина залогирована в '{1}'.",
                errorMessage, _logger.Name));
        }
        catch (Exception)
        {
            throw new ServiceResolveException(string.Format("Неизвестная ошибка при попытке получить реализацию сервиса {0}", typeof(T).FullName));   
        }
    }

    private bool TryParseMissingRegisteredTypeRef(DependencyResolutionException exception, out UnresolvedParameterInfo unresolvedParameter)
    {
        string errorMessage = exception.Message;

        // The out value must be assigned on every path, so it starts as a pair of empty strings
        // and stays that way when false is returned.
        unresolvedParameter = new UnresolvedParameterInfo(string.Empty, string.Empty);
        
        string typeStartStr = " on type '";
        string parameterStartStr = "Cannot resolve parameter '";
        string endStr = "'";

        string registeredType;
        // Both fragments must be found. For a message containing "Cannot resolve parameter 'IBar
        // bar' of constructor ... on type 'App.Foo'", registeredType becomes "App.Foo" and
        // missingDependency becomes "IBar bar".
        if (TryStringBetween(errorMessage, typeStartStr, endStr, out registeredType) == false)
        {
            return false;    
        }

        string missingDependency;
        if (TryStringBetween(errorMessage, parameterStartStr, endStr, out missingDependency) == false)
        {
            return false;
        }

        unresolvedParameter = new UnresolvedParameterInfo(registeredType, missingDependency);
        return true;
    }

    private bool TryStringBetween(string value, string startValue, string endValue, out string foundStr)
    {
        // The lazy group stops at the first endValue after startValue, so only the quoted text
        // right after the start marker is captured.
        string pattern = startValue + "(.*?)" + endValue;

        // Without a match, Groups[1].Value is an empty string, which the check below reports as
        // false, just like a whitespace-only capture.
        foundStr = Regex.Match(value, pattern).Groups[1].Value;

        return string.IsNullOrWhiteSpace(foundStr) == false;
    }

    T IServicesResolver.Resolve<T>(Type type)
    {
        return Resolve<T>(type);
    }

    IEnumerable<T> IServicesResolver.ResolveAll<T>(Type type)
    {
        return ResolveAll<T>(type);
    }

    /// <summary>
    /// Carries the two names parsed from the Autofac message into the error text built by Resolve
    /// and ResolveAll.
    /// </summary>
    private struct UnresolvedParameterInfo
    {
        public readonly string ImplementationType;

        public readonly string ParameterName;

        public UnresolvedParameterInfo(string implementationType, string parameterName)
        {
            ImplementationType = implementationType;
            ParameterName = parameterName;
        }
    }
}
