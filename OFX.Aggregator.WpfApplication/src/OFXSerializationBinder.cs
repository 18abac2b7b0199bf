using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace OFX.Aggregator.WpfApplication
{
    internal class OFXSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            handle04to05Revision(ref assemblyName, ref typeName);
            // The helpers match different version strings, and a name rewritten by the first never
            // matches a condition in the second.
            handle05xxxto05Revision(ref assemblyName, ref typeName);

            // Assembly.Load throws if the named assembly cannot be loaded, and GetType returns
            // null if the type is not in it.
            return Assembly.Load(assemblyName).GetType(typeName);
        }

        /// <summary>
        /// The first two checks need an exact match of both type name and assembly name, and they
        /// change only the version in the assembly name. The third catches type names that embed
        /// the StatementSource assembly-qualified name, such as a generic type whose argument is
        /// StatementSource, and rewrites the version inside the type name itself.
        /// </summary>
        private static void handle04to05Revision(ref string assemblyName, ref string typeName)
        {
            if (typeName == "OFX.Aggregator.Implementation.StatementSourceRepository" && assemblyName == "OFX.Aggregator.Implementation, Version=0.4.0.0, Culture=neutral, PublicKeyToken=67a072ef21812023")
            {
                assemblyName = assemblyName.Replace("0.4.0.0", "0.5");
            }
            if (typeName == "OFX.Aggregator.Infrastructure.StatementSource" && assemblyName == "OFX.Aggregator.Infrastructure, Version=0.4.0.0, Culture=neutral, PublicKeyToken=67a072ef21812023")
            {
                assemblyName = assemblyName.Replace("0.4.0.0", "0.5");
            }
            if (typeName.Contains("OFX.Aggregator.Infrastructure.StatementSource, OFX.Aggregator.Infrastructure, Version=0.4.0.0, Culture=neutral, PublicKeyToken=67a072ef21812023"))
            {
                typeName = typeName.Replace("OFX.Aggregator.Infrastructure, Version=0.4.0.0", "OFX.Aggregator.Infrastructure, Version=0.5");
            }
                
            
        }

        /// <summary>
        /// Same scheme as the previous helper for two fixed 0.5 build versions; e.g.
        /// "OFX.Aggregator.Infrastructure, Version=0.5.3243.41825, Culture=neutral, ..." becomes
        /// "OFX.Aggregator.Infrastructure, Version=0.5, Culture=neutral, ...".
        /// </summary>
        private static void handle05xxxto05Revision(ref string assemblyName, ref string typeName)
        {
            if (typeName == "OFX.Aggregator.Implementation.StatementSourceRepository" && assemblyName == "OFX.Aggregator.Implementation, Version=0.5.3243.41825, Culture=neutral, PublicKeyToken=67a072ef21812023")
            {
                assemblyName = assemblyName.Replace("0.5.3243.41825", "0.5");
            }
            if (typeName == "OFX.Aggregator.Implementation.StatementSourceRepository" && assemblyName == "OFX.Aggregator.Implementation, Version=0.5.3243.42205, Culture=neutral, PublicKeyToken=67a072ef21812023")
            {
                assemblyName = assemblyName.Replace("0.5.3243.42205", "0.5");
            }
            if (typeName == "OFX.Aggregator.Infrastructure.StatementSource" && assemblyName == "OFX.Aggregator.Infrastructure, Version=0.5.3243.41825, Culture=neutral, PublicKeyToken=67a072ef21812023")
            {
                assemblyName = assemblyName.Replace("0.5.3243.41825", "0.5");
            }
            if (typeName == "OFX.Aggregator.Infrastructure.StatementSource" && assemblyName == "OFX.Aggregator.Infrastructure, Version=0.5.3243.42205, Culture=neutral, PublicKeyToken=67a072ef21812023")
            {
                assemblyName = assemblyName.Replace("0.5.3243.42205", "0.5");
            }
            if (typeName.Contains("OFX.Aggregator.Infrastructure.StatementSource, OFX.Aggregator.Infrastructure, Version=0.5.3243.41825, Culture=neutral, PublicKeyToken=67a072ef21812023"))
            {
                typeName = typeName.Replace("OFX.Aggregator.Infrastructure, Version=0.5.3243.41825", "OFX.Aggregator.Infrastructure, Version=0.5");
            }
            if (typeName.Contains("OFX.Aggregator.Infrastructure.StatementSource, OFX.Aggregator.Infrastructure, Version=0.5.3243.42205, Culture=neutral, PublicKeyToken=67a072ef21812023"))
            {
                typeName = typeName.Replace("OFX.Aggregator.Infrastructure, Version=0.5.3243.42205", "OFX.Aggregator.Infrastructure, Version=0.5");
            }
        }
    }
}
