using System;
using System.Collections.Generic;

using System.Runtime;
using System.Runtime.Serialization;
using Gardalor;

namespace Gardalor.RealTimeFrameProviding
{
	/// <summary>
	/// Класс для компиляции инициаторв событий разных по типу и количеству параметров инициатора
	/// </summary>
	public class EventInitiatorCompiler
	{
		/// <summary>
		/// Метод для компиляции инициаторв событий разных по типу и количеству параметров инициатора исходя из переданных без каких либо ключей параметров для инициатора. выбрыввается исключение если не совподает
		/// количество параметров или тип, в таком оормате обычно поступают параметры из бинарных структур
		/// </summary>
		/// <param name="initiatorType">Тип инициатора передаваемый на сервер или клиент</param>
		/// <param name="initiatorId">Инициализатор передаваемый на сервер или клиент</param>
		/// <param name="initiatorParams">Параметры инициатора, должны соотвествовать типу EventInitiatorTypes тому, что было иницилизированно при компиляции</param>
		/// <returns></returns>
		public static EventInitiator Compile(EventInitiatorTypes initiatorType, Guid initiatorId, object[] initiatorParams)
		{
			// Throws KeyNotFoundException if no type is registered for initiatorType.
			Type initiatorCompiledType = ApplicationHost.PluginHost.EventInitiatorTypesMap[initiatorType];
			// The object is created without running any constructor, so only the fields set below
			// get values and all others stay at default.
			EventInitiator compiledInitiator = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(initiatorCompiledType) as EventInitiator;
			if (compiledInitiator == null)
				throw new Exception("Can't convert to EventInitiator");

			int rowInitiatorParamsIndex = 0;
			
			// The description is looked up by the GUID of the compiled type, so that type must be
			// registered in EventInitiatorDescriptions.
			EventInitiatorDescription initiatorDescription = ApplicationHost.PluginHost.EventInitiatorDescriptions[initiatorCompiledType.GUID];
			//заполняют описание и идентификатор
			initiatorDescription.EventInitiatorTypeDescription.FieldInfo.SetValue(compiledInitiator, initiatorType);
			initiatorDescription.EventInitiatorIdDescription.FieldInfo.SetValue(compiledInitiator, initiatorId);
			
			// Parameters are matched by position in ascending key order of the sorted dictionary.
			// Extra parameters are ignored, and fields beyond the parameter count keep their
			// default values.
			foreach (KeyValuePair<int, EventInitiatorFieldDescription> pair in initiatorDescription.FieldsDescription)
			{
				EventInitiatorFieldDescription fieldDescription = pair.Value;
				if (rowInitiatorParamsIndex < initiatorParams.Length)
				{
					// FieldInfo.SetValue throws ArgumentException if a parameter's runtime type
					// does not fit the field.
					fieldDescription.FieldInfo.SetValue(compiledInitiator, initiatorParams[rowInitiatorParamsIndex++]);
				}
			}

			return compiledInitiator;
		}
	}
}
