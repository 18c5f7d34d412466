/*
 * Registers request-processor types with an Autofac ContainerBuilder, so they take effect only in
 * a container built afterwards. A type's registration info picks the path: raw processors are
 * named IHttpRequestHandler services keyed by their request name, and specializing processors are
 * exposed under each request type they handle. Web socket processors are keyed by their
 * CommandTypeAttribute. Explicit generic registration throws on unusable types, while the assembly
 * scan skips types lacking registration info and then raises AssemblyRegistered.
 */
using System;
using System.Linq;
using System.Reflection;

using Autofac;
using Autofac.Features.Indexed;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Core;

namespace ActiveDirectoryAuthentication
{
    class WebRequestProcessorRegistrator : IRequestProcessorRegistrator, IDisposable
    {
        /// <summary>
        /// Both arguments are required; the logger receives an Info line for every registration and
        /// an Error line for each failure that is caught.
        /// </summary>
        public WebRequestProcessorRegistrator(ContainerBuilder containerBuilder, GisLogging.ActivityLogger logger)
        {
            if (containerBuilder == null)
            {
                throw new ArgumentNullException("containerBuilder");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.logger = logger;

            this.ContainerBuilder = containerBuilder;
        }

        /// <summary>
        /// Only detaches AssemblyRegistered subscribers; the builder and anything already
        /// registered are left as they are.
        /// </summary>
        public void Dispose()
        {
            this.AssemblyRegistered = null;
        }

        /// <summary>Register the request handler in auto.</summary>
        public void RegisterRequestProcessor<T>() where T : IRequestProcessor
        {
             // Uses the default mustHaveRegInfoAttribute = true, so an abstract type or one
             // without registration info throws here, where the assembly scan would skip it.
             this.RegisterRequestProcessorInternal(typeof(T));
        }
        
        /// <summary>
        /// Raised once per scanned assembly, after all its processors are registered, with the
        /// underlying Assembly.
        /// </summary>
        public event Action<Assembly> AssemblyRegistered;

        public void RegisterAllRequestProcessorsFromAssembly( GardalorAssembly gardalorAssembly )
        {
            if (gardalorAssembly == null)
            {
                throw new ArgumentNullException("gardalorAssembly");
            }

            this.logger.Info("Start registration of event handlers from assembly " + gardalorAssembly.Name);

            // Only concrete types are passed on.
            var requestProcessors = gardalorAssembly.GetTypes<IRequestProcessor>().
                                                   Where(type => !type.IsAbstract && !type.IsInterface);
            foreach (var type in requestProcessors)
            {
                // With false, types without registration info are skipped silently. A missing
                // request name or missing ISpecializingRequestProcessor<> interface still throws
                // out of the scan, and AssemblyRegistered is then not raised.
                this.RegisterRequestProcessorInternal(type, false);
            }

            var webSocketRequestHandlers = gardalorAssembly.GetTypes<IWebSocketCommandProcessor>().
                                                          Where(type => !type.IsAbstract && !type.IsInterface);
            foreach (var type in webSocketRequestHandlers)
            {
                // Errors for web socket handlers are logged inside the call, so one bad handler
                // does not stop the rest of the scan.
                this.RegisterWebSocketRequestHandler(type);
            }

            // Copying to a local before the null check keeps an unsubscribe between check and call
            // from leaving a null handler.
            var handler = this.AssemblyRegistered;
            if (handler != null)
            {
                handler( gardalorAssembly.Assembly );
            }

            this.logger.Info("End of registration of event handlers from assembly " + gardalorAssembly.Name);
        }

        /// <summary> Register the request handler using the indicated command name. </summary>
        public void RegisterCommandProcessor<T>(string commandName) where T : ICommandProcessor
        {
            // This path registers under ICommandProcessor, unlike raw request processors, which
            // are named IHttpRequestHandler services.
            var requestProcessorType = typeof(T);

            if (string.IsNullOrWhiteSpace(commandName))
            {
                throw new ServicesRegistrationException("Attempt to register the handler '" + requestProcessorType.FullName + " For a command with an empty name or null. '");
            }

            if (requestProcessorType.IsAbstract || requestProcessorType.IsInterface)
            {
                throw new ServicesRegistrationException("Attempt to register a command handler '" + requestProcessorType.FullName + " which is an abstract class or interface. '");
            }

            this.logger.Info("The HTTP command is registered." + commandName + "': "
                            + requestProcessorType.FullName + ".Assembly " + Assembly.GetAssembly(requestProcessorType).FullName + ".");

            // InstancePerDependency gives a new processor on every resolve; a second registration
            // under the same name becomes the default, as Autofac prefers the latest.
            ContainerBuilder.RegisterType(requestProcessorType).Named<ICommandProcessor>(commandName)
                                                                    .InstancePerDependency();
        }

        /// <summary>
        /// mustHaveRegInfoAttribute decides whether an abstract type or one without registration
        /// info is an error (true) or quietly ignored (false).
        /// </summary>
        private void RegisterRequestProcessorInternal(Type requestProcessorType, bool mustHaveRegInfoAttribute = true)
        {
            if (requestProcessorType.IsAbstract || requestProcessorType.IsInterface)
            {
                if (mustHaveRegInfoAttribute)
                    throw new ServicesRegistrationException("Attempt to register request handler '" + requestProcessorType.FullName + " which is an abstract class or interface. '");
                return;
            }

            // Null means the type carries no registration info.
            var requestProcessorRegInfo = RequestProcessorRegInfoProvider.GetRegInfo(requestProcessorType);
            if (requestProcessorRegInfo == null)
            {
                if (mustHaveRegInfoAttribute)
                    throw new ServicesRegistrationException("For the registered request handler '" + requestProcessorType.FullName +
                                                            "'" + string.Format(" No attribute specified '{0}'" +
                                                                                "Or similar to http.",
                                                                                typeof (RequestProcessorRegInfoAttribute)));
                return;
            }

            // Raw processors are registered by request name; all others by the request types taken
            // from their generic interfaces.
            if (requestProcessorRegInfo.IsRawRequestProcessor)
            {
                this.RegisterRawRequestProcessor(requestProcessorType,
                                                 requestProcessorRegInfo);
            }
            else
            {
                this.RegisterSpecializingRequestProcessor(requestProcessorType);
            }
        }

        private void RegisterSpecializingRequestProcessor(Type type)
        {
            // Collects each closed ISpecializingRequestProcessor<X>; a processor implementing it
            // for A and for B is registered for both A and B.
            var requestProcessorInterfaces = 
                type.GetInterfaces().Where(t => t.IsGenericType && 
                                                t.GetGenericTypeDefinition() == typeof(ISpecializingRequestProcessor<>))
                                    .ToList();
            if (!requestProcessorInterfaces.Any())
            {
                throw new ServicesRegistrationException("Registered Request Processer '" + type.FullName +
                                                        "'" + string.Format(" does not implement the interface '{0}'",
                                                                            typeof(ISpecializingRequestProcessor<>)));
            }

            foreach (var requestType in requestProcessorInterfaces.Select(
                                        requestProcessorInterface => requestProcessorInterface.GetGenericArguments()[0]))
            {
                // Failures for one request type are logged and the loop moves on, so the
                // processor's other request types are still registered.
                try
                {
                    this.RegisterRequestProcessor(requestType, type);
                }
                catch (Exception e)
                {
                    this.logger.Error(e, "During the registration of request handler '" + type.FullName +
                                         "' For query type '" + requestType.FullName + "', An error has occurred: ");
                }
            }
        }

        private void RegisterRawRequestProcessor(Type requestProcessorType, RequestProcessorRegInfo regInfoAttribute)
        {
            // Only null is rejected here; whitespace names are not checked on this path, unlike
            // the generic RegisterCommandProcessor<T>.
            string commandName = regInfoAttribute.RequestName;
            if (commandName == null)
            {
                throw new ServicesRegistrationException("For query handler '" + requestProcessorType.FullName +
                                                        "'Not specified the name of the recovery being processed."
                                                        +"Specify it in the attribute.");
            }
            // Calls the private (Type, string) overload, which registers an IHttpRequestHandler
            // name, not the generic ICommandProcessor one.
            this.RegisterCommandProcessor(requestProcessorType, commandName);
        }

        private void RegisterRequestProcessor(Type requestType, Type requestProcessorType)
        {
            // A request type that does not implement IServerRequest throws, and the caller logs it
            // and continues.
            if (!typeof (IServerRequest).IsAssignableFrom(requestType))
            {
                throw new ServicesRegistrationException("For the registered request handler '" + requestProcessorType.FullName +
                                                        "'Request type specified &'" + requestType.FullName +
                                                        "', which is not 'IServerRequest'");
            }

            if (requestProcessorType.IsAbstract || requestProcessorType.IsInterface)
            {
                throw new ServicesRegistrationException("Request handler " + requestProcessorType.FullName +
                                                        " Can't be an interface or abstract class.");
            }

            this.logger.Info("Request handler is registered " + requestType.FullName + ": "
                            + requestProcessorType.FullName + ".Assembly " + Assembly.GetAssembly(requestProcessorType).FullName + ".");

            // The processor is registered as itself, then a delegate registration under
            // requestType resolves that same registration, so each resolve through requestType
            // builds a fresh processor.
            this.ContainerBuilder.RegisterType(requestProcessorType).AsSelf().InstancePerDependency();
            this.ContainerBuilder.Register(context => context.Resolve(requestProcessorType)).
                                                        As(requestType);
        }

        private void RegisterCommandProcessor(Type requestProcessorType, string commandName)
        {
            if (requestProcessorType.IsAbstract || requestProcessorType.IsInterface)
            {
                throw new ServicesRegistrationException("Request handler " + requestProcessorType.FullName +
                                                        " Can't be an interface or abstract class.");
            }

            this.logger.Info("The HTTP Request handler is registered '" + commandName + "': "
                            + requestProcessorType.FullName + ".Assembly " +
                            Assembly.GetAssembly(requestProcessorType).FullName + ".");

            this.ContainerBuilder.RegisterType(requestProcessorType).AsSelf().InstancePerDependency();
            // Same pattern as for request types, but exposed as an IHttpRequestHandler named by
            // commandName.
            this.ContainerBuilder.Register(context => context.Resolve( requestProcessorType ) ).
                                   Named<IHttpRequestHandler>(commandName);
        }


        /// <summary>
        /// The abstract check sits outside the try, so it throws to the caller. A missing
        /// CommandTypeAttribute is thrown inside the try, so it is only logged and the handler is
        /// skipped.
        /// </summary>
        void RegisterWebSocketRequestHandler( Type webSocketRequestHandlerType )
        {
            if (webSocketRequestHandlerType.IsAbstract || webSocketRequestHandlerType.IsInterface)
            {
                throw new ServicesRegistrationException("Attempt to register a team's web socket handler '" + webSocketRequestHandlerType.FullName + ", which is an abstract class or interface. '");
            }

            try
            {
                // Only the first CommandTypeAttribute is used; its RequestType becomes the Autofac
                // key.
                var regInfoAttribute = webSocketRequestHandlerType.GetCustomAttributes().FirstOrDefault(attribute => attribute is CommandTypeAttribute) as CommandTypeAttribute;
                if (regInfoAttribute == null)
                {
                    throw new ServicesRegistrationException("For the registered handler of the team's web socket '" + webSocketRequestHandlerType.FullName +
                                                            "'" + string.Format(" No attribute specified '{0}'",
                                                                                typeof(CommandTypeAttribute)));
                }

                this.ContainerBuilder.RegisterType(webSocketRequestHandlerType).
                    Keyed<IWebSocketCommandProcessor>(regInfoAttribute.RequestType).InstancePerDependency();
            }
            catch (Exception e)
            {
                this.logger.Error(e, "Error when registering a web socket handler. '" + webSocketRequestHandlerType.FullName + "'");
            }
        }


        /// <summary>
        /// Registrations go to whichever builder is set at call time; unlike the constructor, the
        /// setter accepts null.
        /// </summary>
        public ContainerBuilder ContainerBuilder
        {
            get { return this.containerBuilder; }
            set { this.containerBuilder = value; }
        }

        private ContainerBuilder containerBuilder;

        private readonly GisLogging.ActivityLogger logger;
    }
}
