using System;
using System.Reflection;
using Gardalor.Archiving;

namespace Gardalor.RealTimeFrameProviding {
	public class EventFieldDescription {
		public string Name;
		public ArchiveDbDataType Type;
		public string GUIName;
		public bool IsIndexable;
		public bool SaveToUnifiedLog;
		public EventSaveOptions EventSaveOption = EventSaveOptions.SaveToSpecialTable;
		public object DefaultValue = null;
		public bool OnlyExactEqualityComparer = false;
		public FieldInfo FieldInfo;
		public Type EnumDescription;
		public bool IsBitMaskEnum;
		public Guid GuidDescriptionForVideoAnalystGuid = Guid.Empty;
		
		//если поле четко определено, и говорит, что не является Nullable, но фактически этого делать не нужно, нужно установить этот флаг, иначе будет выбрасываться ошибка 
		public bool IsOptionalForReading;
		public Guid[] VideoAnalystIdWithGeneralZones;
	}
}
