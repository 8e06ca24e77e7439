/*
 * Lets the .NET binary formatter write and read IronPython lists, tuples, ranges, dictionaries and
 * sets, plus Complex and BigInteger values, by flattening each into named SerializationInfo
 * members. GetObjectData stores lists and tuples as a count plus one member per item and ranges as
 * three Int32 bounds, and it redirects dictionaries and sets to the nested PythonDictRef and
 * PythonSetRef types through SetType. SetObjectData rebuilds lists, tuples and ranges from those
 * members. The Ref types rebuild dictionaries and sets: GetRealObject makes the empty container
 * and OnDeserialization fills it from the saved info. PythonOldObjRef hands construction and field
 * restore to delegates held by MelvaraPickleHelper.
 */
using System;
using System.Runtime.Serialization;
using IronPython.Runtime;
using IronPython.Runtime.Types;
using System.Collections;
using System.Numerics;

namespace SolraRa.Pickling
{
    /// <summary>
    /// One instance serves every type it is registered for, and each method branches on the runtime
    /// type of obj.
    /// </summary>
    public class BasicPythonSurrogate : ISerializationSurrogate
    {
        //--------------------------------------------------------------------
        // This is the BasicPythonSurrogate class , ISerializationSurrogate 
        //--------------------------------------------------------------------

        public void GetObjectData(Object obj, SerializationInfo info, StreamingContext context)
        {
            if (obj is IronPython.Runtime.PythonList)
            {
                // The list is copied into a fixed array through ICollection<object>, which is
                // sized from __len__ so that CopyTo at index 0 fills it exactly.
                PythonList o = obj as PythonList;
                int len = o.__len__();
                object[] ary = new object[len];
                ((System.Collections.Generic.ICollection<object>)o).CopyTo(ary, 0);
                AddEntries(info, ary);
                return;
            }
            else if (obj is IronPython.Runtime.PythonTuple)
            {
                PythonTuple tuple = obj as IronPython.Runtime.PythonTuple;
                // Count comes through the non-generic ICollection view, and the items are then
                // read by index one at a time.
                int len = ((ICollection)tuple).Count;
                object[] items = new object[len];
                for (int i = 0; i < len; i++)
                {
                    items[i] = tuple[i];
                }
                AddEntries(info, items);
                return;
            }
            else if (obj is IronPython.Runtime.PythonRange)
            {
                // Stored as SetObjectData reads them, as Int32: bounds past Int32 are refused here.
                PythonRange o = obj as PythonRange;
                info.AddValue("start", Converter.ConvertToInt32(o.start));
                info.AddValue("stop", Converter.ConvertToInt32(o.stop));
                info.AddValue("step", Converter.ConvertToInt32(o.step));
            }
            else if (obj is IronPython.Runtime.PythonDictionary)
            {
                PythonDictionary o = obj as IronPython.Runtime.PythonDictionary;
                // items() yields one (key, value) PythonTuple per entry, and each tuple is itself
                // written by this surrogate when the ArrayList is serialized.
                IEnumerator kvps = ((IEnumerable)o.items()).GetEnumerator();
                ArrayList keyvalues = new ArrayList();
                while (kvps.MoveNext())
                {
                    // If an item were not a PythonTuple, the as-cast would add null to the list.
                    PythonTuple kvp = kvps.Current as PythonTuple;
                    keyvalues.Add(kvp);
                }
                info.AddValue("kvp", keyvalues);
                // SetType makes the stream record PythonDictRef in place of PythonDictionary, so
                // on reading the formatter constructs a PythonDictRef through its deserialization
                // constructor.
                info.SetType(typeof(PythonDictRef));
            }
            else if (obj is IronPython.Runtime.SetCollection)
            {
                SetCollection o = obj as IronPython.Runtime.SetCollection;
                ArrayList keyvalues = new ArrayList();
                foreach (object item in o)
                {
                    keyvalues.Add(item);
                }
                info.AddValue("ent", keyvalues);
                // As with dictionaries, the stream records PythonSetRef, and that type rebuilds
                // the set from the "ent" list.
                info.SetType(typeof(PythonSetRef));
            }
            else
            {
                // Complex and BigInteger values get their own members here; any other type adds
                // nothing to info.
                if (obj is Complex)
                {
                    Complex c = (Complex)obj;
                    info.AddValue("re", c.Real);
                    info.AddValue("im", c.Imaginary);
                }
                else if (obj is BigInteger)
                {
                    BigInteger b = (BigInteger)obj;
                    // ToByteArray gives the two's-complement little-endian bytes that the
                    // BigInteger(byte[]) constructor in SetObjectData reads back.
                    info.AddValue("bytes", b.ToByteArray());
                }

            }
        }

        /// <summary>
        /// obj is an uninitialized instance of the recorded type; it only selects the branch, and
        /// the new object returned in source replaces it.
        /// </summary>
        public object SetObjectData(Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            object source = obj;
            if (obj is IronPython.Runtime.PythonList)
            {
                object[] ary = GetEntries(info);
                // Items are appended in stored order, so member i0 becomes list[0].
                PythonList ret = new IronPython.Runtime.PythonList();
                foreach (object val in ary)
                {
                    ret.append(val);
                }
                source = ret;
            }
            else if (obj is IronPython.Runtime.PythonTuple)
            {
                object[] items = GetEntries(info);
                PythonTuple tuple = new IronPython.Runtime.PythonTuple(items);
                source = tuple;
            }
            else if (obj is IronPython.Runtime.PythonRange)
            {
                // The three Int32 members are read back; for example, range(0, 10, 2) is rebuilt
                // as PythonRange(0, 10, 2).
                int start = info.GetInt32("start");
                int stop = info.GetInt32("stop");
                int step = info.GetInt32("step");

                IronPython.Runtime.PythonRange o = new PythonRange(start, stop, step);
                source = o;

            }
            else if (obj is IronPython.Runtime.PythonDictionary)
            {
                throw new Exception("not implemented...");
            }
            else if (obj is IronPython.Runtime.SetCollection)
            {
                throw new Exception("not implemented...");
            }
            else
            {
                if (obj is Complex)
                {
                    obj = new Complex(info.GetDouble("re"), info.GetDouble("im"));
                    source = obj;
                }
                else if (obj is BigInteger)
                {
                    obj = new BigInteger((byte[])info.GetValue("bytes", typeof(byte[])));
                    source = obj;
                }
            }
            // For a type with no branch, source is still obj, the uninitialized instance passed
            // in.
            return source;
        }

        // Each item is its own member: the formatter fixes up members, not the items of an array
        // member, before SetObjectData, so nested containers would come back as None.
        static void AddEntries(SerializationInfo info, object[] items)
        {
            // For example, the tuple (1, 'a') becomes n = 2, i0 = 1, i1 = 'a', and an empty
            // container stores only n = 0.
            info.AddValue("n", items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                info.AddValue("i" + i, items[i]);
            }
        }

        static object[] GetEntries(SerializationInfo info)
        {
            // n sets the array length, and GetValue throws SerializationException if any of the
            // i-members is missing.
            object[] items = new object[info.GetInt32("n")];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = info.GetValue("i" + i, typeof(object));
            }
            return items;
        }


        //--------------------------------------------------------------------
        // Helper class that implements IObjectReference
        //--------------------------------------------------------------------

        [Serializable]
        public class PythonDictRef : IObjectReference, IDeserializationCallback, ISerializable
        {
            /// <summary>
            /// The constructor's info is kept so the kvp list can be read later, once the formatter
            /// has finished the nested tuples.
            /// </summary>
            private SerializationInfo _savedInfo;
            private IronPython.Runtime.PythonDictionary _outObj;

            #region ISerializable Members

            // This method is called during serialization.
            void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // There is no custom data to request.
            }
            #endregion

            // The deserialization constructor.
            protected PythonDictRef(SerializationInfo info, StreamingContext context)
            {
                _savedInfo = info;
            }


            // This method, required by IDeserializationCallback, is called after 
            // the deserialization constructor.
            void IDeserializationCallback.OnDeserialization(Object sender)
            {
                // Entries are added only if GetRealObject has already created the dictionary;
                // otherwise nothing is filled.
                if (_outObj != null && _savedInfo != null)
                {
                    IronPython.Runtime.PythonDictionary o = _outObj;
                    ArrayList keyvalues = (ArrayList)_savedInfo.GetValue("kvp", typeof(ArrayList));
                    foreach (PythonTuple kvp in keyvalues)
                    {
                        // Assigning by key means that a repeated key keeps the last value in list
                        // order.
                        o[kvp[0]] = kvp[1];
                    }
                }
            }

            // This method, required by IObjectReference, is called after 
            // the OnDeserialization method.
            public Object GetRealObject(StreamingContext context)
            {
                // The dictionary is returned empty here, and _outObj lets OnDeserialization fill
                // this same instance.
                IronPython.Runtime.PythonDictionary o = new IronPython.Runtime.PythonDictionary();
                _outObj = o;
                return o;
            }
        } // class PythonDictRef

        //--------------------------------------------------------------------
        // Helper class that implements IObjectReference
        //--------------------------------------------------------------------
        [Serializable]
        public class PythonSetRef : IObjectReference, IDeserializationCallback, ISerializable
        {
            private SerializationInfo _savedInfo;
            private IronPython.Runtime.SetCollection _outObj;

            #region ISerializable Members

            // This method is called during serialization.
            void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // There is no custom data to request.
            }
            #endregion

            // The deserialization constructor.
            protected PythonSetRef(SerializationInfo info, StreamingContext context)
            {
                _savedInfo = info;
            }


            // This method, required by IDeserializationCallback, is called after 
            // the deserialization constructor.
            void IDeserializationCallback.OnDeserialization(Object sender)
            {
                // Items are added only once GetRealObject has created the set.
                if (_outObj != null && _savedInfo != null)
                {
                    IronPython.Runtime.SetCollection o = _outObj;
                    ArrayList keyvalues = (ArrayList)_savedInfo.GetValue("ent", typeof(ArrayList));
                    foreach (object item in keyvalues)
                    {
                        // add on a set drops duplicate items, so a repeated entry appears once.
                        o.add(item);
                    }
                }
            }

            // This method, required by IObjectReference, is called after 
            // the OnDeserialization method.
            public Object GetRealObject(StreamingContext context)
            {
                // The set is returned empty, and _outObj holds it for OnDeserialization to fill.
                IronPython.Runtime.SetCollection o = new IronPython.Runtime.SetCollection();
                _outObj = o;
                return o;
            }
        } // class PythonSetRef

        //--------------------------------------------------------------------
        // Helper class that implements IObjectReference
        //--------------------------------------------------------------------
        [Serializable]
        public class PythonOldObjRef : IObjectReference, IDeserializationCallback, ISerializable
        {
            /// <summary>
            /// module and classname are read in the deserialization constructor and passed to the
            /// unpickle delegate in GetRealObject.
            /// </summary>
            public string module;
            public string classname;

            private SerializationInfo _savedInfo;
            private object _outObj;

            #region ISerializable Members

            // This method is called during serialization.
            void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // There is no custom data to request.
            }
            #endregion

            // The deserialization constructor.
            protected PythonOldObjRef(SerializationInfo info, StreamingContext context)
            {
                _savedInfo = info;
                this.module = info.GetString("module");
                this.classname = info.GetString("classname");
            }


            // This method, required by IDeserializationCallback, is called after 
            // the deserialization constructor.
            void IDeserializationCallback.OnDeserialization(Object sender)
            {
                if (_outObj != null && _savedInfo != null)
                {
                    // The cd and id tables arrive as parallel key and value lists paired by index.
                    // Each values list needs at least as many entries as its keys list, and a
                    // repeated key makes Hashtable.Add throw.
                    ArrayList cdkeys = (ArrayList)_savedInfo.GetValue("cdkeys", typeof(ArrayList));
                    ArrayList cdvals = (ArrayList)_savedInfo.GetValue("cdvals", typeof(ArrayList));
                    ArrayList idkeys = (ArrayList)_savedInfo.GetValue("idkeys", typeof(ArrayList));
                    ArrayList idvals = (ArrayList)_savedInfo.GetValue("idvals", typeof(ArrayList));
                    Hashtable cd = new Hashtable();
                    int i;
                    for (i = 0; i < cdkeys.Count; i++)
                    {
                        cd.Add(cdkeys[i], cdvals[i]);
                    }
                    Hashtable id = new Hashtable();
                    for (i = 0; i < idkeys.Count; i++)
                    {
                        id.Add(idkeys[i], idvals[i]);
                    }
                    // The helper returns without action when no fixup delegate is set.
                    MelvaraPickleHelper.CallOldObjFixupDelegate(_outObj, cd, id);
                }

            }

            // This method, required by IObjectReference, is called after 
            // the OnDeserialization method.
            public Object GetRealObject(StreamingContext context)
            {
                // This returns null when no unpickle delegate is registered; _outObj then stays
                // null and OnDeserialization skips the fixup.
                object ret = MelvaraPickleHelper.CallOldObjUnpickleDelegate(module, classname);
                _outObj = ret;
                return ret;
            }

        } // class PythonOldObjRef

        [Serializable]
        public class PythonOpsRefTypeRef : IObjectReference
        {
            /// <summary>
            /// This field is filled by the formatter's default field serialization, since the type
            /// is [Serializable] and does not implement ISerializable.
            /// </summary>
            public string name;

            public Object GetRealObject(StreamingContext context)
            {
                // The deserialized reference is replaced by the name string itself, not by a type
                // object.
                return name;
            }
        }



    }
}
