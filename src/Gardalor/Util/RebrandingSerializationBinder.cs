#if !__IOS__
using JetBrains.Annotations;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Gardalor.Util
{
    [Obsolete("This is part of rebranding process 2019. Donot use this in project some time.")]
    public class RebrandingSerializationBinder : SerializationBinder
    {
        public const bool AllowUseNotRebrandedConfig = false;
        private const string ActualRebrandedSdkAssemblyName = "MacroscopSDK";
        private const string OldSdkAssemblyName = "MacroscopSDK";

        private readonly Assembly _rebrandedSdkAssembly;

        public RebrandingSerializationBinder()
        {
            Assembly[] currentDomainAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            _rebrandedSdkAssembly = currentDomainAssemblies.FirstOrDefault(a =>
                a.GetName().Name == ActualRebrandedSdkAssemblyName);
        }
        
        [Pure]
        public override Type BindToType(string assemblyName, string typeName)
        {
            bool isRequuiredConfigContainsRebrandedSdk = assemblyName.Contains(ActualRebrandedSdkAssemblyName);
            bool isRequuiredConfigContainsInitialSdk = typeName.Contains(OldSdkAssemblyName);

            if (!isRequuiredConfigContainsRebrandedSdk && !isRequuiredConfigContainsInitialSdk)
            {
                return null;
            }

            if (isRequuiredConfigContainsRebrandedSdk)
            {
                return _rebrandedSdkAssembly.GetType(typeName);
            }
            
            string rebrandedTypeNameForSearching = typeName.Replace(OldSdkAssemblyName,
                ActualRebrandedSdkAssemblyName);
            return Type.GetType(rebrandedTypeNameForSearching);
        }
    }
}
#endif
