using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using SolraRa.Array;
using System.Collections;
using System.Reflection;


namespace SolraRa.Pickling
{
    public static class MelvaraPickleHelper
    {
        public delegate Hashtable OldObjPickleDelegate(object obj);
        static OldObjPickleDelegate m_oldObjPickleDelegate;

        public delegate object OldObjUnpickleDelegate(string modulename, string classname);
        static OldObjUnpickleDelegate m_oldObjUnpickleDelegate;

        public delegate void OldObjFixupDelegate(object obj, Hashtable cd, Hashtable id);
        static OldObjFixupDelegate m_oldObjFixupDelegate;



        public delegate ArrayList GetLoadedAssembliesDelegate();
        static GetLoadedAssembliesDelegate m_getLoadedAssemDelegate;


        static MelvaraPickleHelper()
        {

        }

        /// <summary>
        /// Sets the callback for returning all the assemblies that are determined to be loaded inside of the parent Melvara application
        /// </summary>
        /// <param name="del"></param>
        public static void SetGetLoadedAssemDelegate(GetLoadedAssembliesDelegate del)
        {
            m_getLoadedAssemDelegate = del;
        }
        /// <summary>
        /// For internal use only
        /// 
        /// Returns assemblies that have been loaded, which are used to map serialized object types from another session to
        /// local object types.  By default only the array assembly is returned.
        /// </summary>
        /// <returns></returns>
        public static ArrayList GetLoadedAssemblies()
        {
            if (m_getLoadedAssemDelegate != null)
            {
                return m_getLoadedAssemDelegate();
            }
            ArrayList reg = new ArrayList();
            reg.Add(ArrayAssembly.GetArrayAssembly());
            return reg;
        }

        public static void SetOldObjPickleDelegate(OldObjPickleDelegate del)
        {
            m_oldObjPickleDelegate = del;
        }
        public static Hashtable CallOldObjPickleDelegate(object obj)
        {
            if (m_oldObjPickleDelegate == null)
            {
                return null;
            }
            else
            {
                Hashtable ret = m_oldObjPickleDelegate(obj);
                return ret;
            }
        }

        public static void SetOldObjUnpickleDelegates(OldObjUnpickleDelegate unpickle, OldObjFixupDelegate fixup)
        {
            m_oldObjUnpickleDelegate = unpickle;
            m_oldObjFixupDelegate = fixup;
        }
        public static object CallOldObjUnpickleDelegate(string modulename, string classname)
        {
            if (m_oldObjUnpickleDelegate == null)
            {
                return null;
            }
            else
            {
                return m_oldObjUnpickleDelegate(modulename, classname);
            }
        }
        public static void CallOldObjFixupDelegate(object obj, Hashtable cd, Hashtable id)
        {
            if (m_oldObjFixupDelegate == null)
            {
                return;
            }
            else
            {
                m_oldObjFixupDelegate(obj, cd, id);
            }
        }


        /// <summary>
        /// Register the overriding class for a given type
        /// </summary>
        /// <param name="selector"></param>
        /// <param name="t"></param>
        private static void AddPythonSurrogate(SurrogateSelector selector, Type t)
        {
            selector.AddSurrogate(t, new StreamingContext(StreamingContextStates.All), new BasicPythonSurrogate());
        }

        /// <summary>
        /// Register all the Surrogates
        /// </summary>
        /// <param name="selector"></param>
        private static void AddSurrogates(SurrogateSelector selector)
        {
            AddPythonSurrogate(selector, typeof(IronPython.Runtime.PythonRange));
            AddPythonSurrogate(selector, typeof(IronPython.Runtime.SetCollection));
            // not [Serializable] in IronPython 3
            AddPythonSurrogate(selector, typeof(IronPython.Runtime.PythonList));
            AddPythonSurrogate(selector, typeof(IronPython.Runtime.PythonTuple));
            AddPythonSurrogate(selector, typeof(IronPython.Runtime.PythonDictionary));

        }

        /// <summary>
        /// Return true if the given type has a substitute class that will serialize it
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool HasSerializationSurrogate(Type t)
        {
            if (t == typeof(IronPython.Runtime.PythonRange))
            {
                return true;
            }
            if (t == typeof(IronPython.Runtime.SetCollection))
            {
                return true;
            }
            if (t == typeof(IronPython.Runtime.PythonList) || t == typeof(IronPython.Runtime.PythonTuple) || t == typeof(IronPython.Runtime.PythonDictionary))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Serialize to a stream
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="stream"></param>
        public static void SerializeObj(object obj, Stream stream)
        {
            SurrogateSelector ss = new SurrogateSelector();
            AddSurrogates(ss);
            BinaryFormatter bf = new BinaryFormatter();
            bf.SurrogateSelector = ss;
            bf.Serialize(stream, obj);
        }

        /// <summary>
        /// Serialize to a buffer (as a MemoryStream object)
        /// </summary>
        /// <param name="obj"></param>
        public static MemoryStream SerializeObj(object obj)
        {
            MemoryStream stream = new MemoryStream();
            SerializeObj(obj,stream);
            return stream;
        }

        public static object DeserializeObj(Stream stream)
        {
            SurrogateSelector ss = new SurrogateSelector();
            AddSurrogates(ss);
            BinaryFormatter bf = new BinaryFormatter();
            bf.SurrogateSelector = ss;
            bf.Binder = new MelvaraSerializationBinder();
            object result = bf.Deserialize(stream);
            return result;
        }
    }
}
