#if !__IOS__
using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace Gardalor.Util
{
    public class TypeNameAssemblyExcludingSerializationBinder : SerializationBinder
    {
        private static readonly ConcurrentDictionary<string, Type> _typeCache = new ConcurrentDictionary<string, Type>();
        
        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            typeName = serializedType.FullName;
        }

        [Pure]
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (_typeCache.TryGetValue(typeName, out var cachedType))
            {
                return cachedType;
            }

            var type = Type.GetType(typeName);
            if (type != null)
            {
                _typeCache.TryAdd(typeName, type);
                return type;
            }

            var domain = AppDomain.CurrentDomain;
            var assemblies = domain.GetAssemblies();
            foreach(var assembly in assemblies)
            {
                type = assembly.GetType(typeName);
                if (type != null)
                {
                    _typeCache.TryAdd(typeName, type);
                    return type;
                }               
            }
             
            return null; 
        }
    }
}
#endif
