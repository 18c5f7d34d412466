using System;
using System.Linq;
using System.Reflection;
using Gardalor;
using Autofac;

/// <summary>
/// Веним всем полям сервисов внедряться зависимости 
/// </summary>
public class AutofacFieldInjector : IService, IFieldDependenciesInjector
	{
		private const string ErrorDependenciesInjector = "ErrorDependenciesInjector";

		// Контекст контейнера
		private readonly IContainer _container;

		public AutofacFieldInjector(IContainer containerContext)
			{
				_container = containerContext;
			}

		/// <summary>
		/// Внедрение зависимостей
		/// </summary>
		/// <param name="sourceObject">На вход объект, для которого нужно внедрить все зависимости
		/// (все не заполненные поля, помеченные атрибутом InjectableFieldAttribute,
		/// типы которых есть в контейнере)</param>
		public void InjectDependencies(object sourceObject)
			{
				// Only non-public instance fields declared on this runtime type are searched;
				// private fields of base classes are not included.
				Type sourceObjectType = sourceObject.GetType();

				FieldInfo[] fieldInfos =
					sourceObjectType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

				Type injectableFieldType = typeof (InjectableFieldAttribute);

				// Marked fields are filled even if already set.
				foreach (FieldInfo fieldInfo in fieldInfos.Where(p => Attribute.IsDefined(p, injectableFieldType)))
				{
					Type type = fieldInfo.FieldType;
					try
					{
						// A type missing from the container throws; that failure is logged at
						// debug level and the other fields are still processed.
						object dependency = _container.Resolve(type);
						fieldInfo.SetValue(sourceObject, dependency);
					}
					catch (Exception ex)
					{
						LogHost.GetLogger2(ErrorDependenciesInjector)
							.LogDebugException(ex,
								String.Format("Field {0} from class {1} was not injected", type, sourceObjectType));
					}
				}
			}
	}
