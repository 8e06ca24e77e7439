/*
 * Resolves type names read from a serialized stream. It first calls Type.GetType on the combined
 * "type, assembly" name, then matches the assembly's full name exactly against
 * MelvaraPickleHelper.GetLoadedAssemblies, which lists only the array assembly by default.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Reflection;
using SolraRa.Pickling;

namespace SolraRa.Pickling
{
    public class MelvaraSerializationBinder : SerializationBinder
    {
        public override Type BindToType(String assemblyName, String typeName)
        {
            Type loadedType = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            if (loadedType != null) return loadedType;
            ArrayList assems = MelvaraPickleHelper.GetLoadedAssemblies();
            if (assems != null)
            {
                foreach (Assembly a in assems)
                {
                    if (a.FullName == assemblyName) 
                    {
                        Type t = a.GetType(typeName);
                        if (t != null)
                            return t;
                    }
                }
            }
            // Returns null when neither lookup finds the type.
            return null;
        }
    }
}
