using System;
using System.Runtime.Serialization;
using IronPython.Runtime;
using IronPython.Runtime.Types;
using System.Collections;
using Microsoft.Scripting.Math;

namespace SolraRa.Pickling
{
    public class BasicPythonSurrogate : ISerializationSurrogate
    {
        //--------------------------------------------------------------------
        // This is the BasicPythonSurrogate class , ISerializationSurrogate 
        //--------------------------------------------------------------------

        public void GetObjectData(Object obj, SerializationInfo info, StreamingContext context)
        {
            if (obj is IronPython.Runtime.List)
            {
                List o = obj as List;
                int len = o.__len__();
                object[] ary = new object[len];
                ((System.Collections.Generic.ICollection<object>)o).CopyTo(ary, 0);
                info.AddValue("entries", ary, typeof(object[]));
                Console.WriteLine("Adding 'entries' field of length {0}", ary.Length);
                return;
            }
            else if (obj is IronPython.Runtime.PythonTuple)
            {
                PythonTuple tuple = obj as IronPython.Runtime.PythonTuple;
                int len = ((ICollection)tuple).Count;
                object[] items = new object[len];
                for (int i = 0; i < len; i++)
                {
                    items[i] = tuple[i];
                }
                info.AddValue("entries", items, typeof(object[]));
                return;
            }
            else if (obj is IronPython.Runtime.XRange)
            {
                throw new NotImplementedException("Pickling of xrange objects currently does not work");
            }
            else if (obj is IronPython.Runtime.PythonDictionary)
            {
                PythonDictionary o = obj as IronPython.Runtime.PythonDictionary;
                IEnumerator kvps = o.iteritems();
                ArrayList keyvalues = new ArrayList();
                while (kvps.MoveNext())
                {
                    PythonTuple kvp = kvps.Current as PythonTuple;
                    keyvalues.Add(kvp);
                }
                info.AddValue("kvp", keyvalues);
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
                info.SetType(typeof(PythonSetRef));
            }
            else if (obj is IronPython.Runtime.Types.OldClass)
            {
            }
            else if (obj is IronPython.Runtime.Types.OldInstance)
            {
                Hashtable r = MelvaraPickleHelper.CallOldObjPickleDelegate(obj);
                if (r != null)
                {
                    info.AddValue("module", r["module"]);
                    info.AddValue("classname", r["class"]);
                    Hashtable cd = (Hashtable)r["cd"];
                    ArrayList cdkeys = new ArrayList(cd.Count);
                    ArrayList cdvals = new ArrayList(cd.Count);
                    foreach (object k in cd.Keys)
                    {
                        cdkeys.Add(k);
                        cdvals.Add(cd[k]);
                    }
                    Hashtable id = (Hashtable)r["id"];
                    ArrayList idkeys = new ArrayList(id.Count);
                    ArrayList idvals = new ArrayList(id.Count);
                    foreach (object k in id.Keys)
                    {
                        idkeys.Add(k);
                        idvals.Add(id[k]);
                    }
                    info.AddValue("cdkeys", cdkeys);
                    info.AddValue("cdvals", cdvals);
                    info.AddValue("idkeys", idkeys);
                    info.AddValue("idvals", idvals);
                }
                info.SetType(typeof(PythonOldObjRef));
            }
            else
            {
                if (obj is Complex64)
                {
                    Complex64 c = (Complex64)obj;
                    info.AddValue("re", c.Real);
                    info.AddValue("im", c.Imag);
                }
                else if (obj is BigInteger)
                {
                    BigInteger b = (BigInteger)obj;
                    info.AddValue("bytes", b.ToByteArray());
                }

            }
        }

        public object SetObjectData(Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            object source = obj;
            if (obj is IronPython.Runtime.List)
            {
                object[] ary = (object[])info.GetValue("entries", typeof(object[]));
                List ret = new IronPython.Runtime.List();
                foreach (object val in ary)
                {
                    ret.append(val);
                }
                source = ret;
            }
            else if (obj is IronPython.Runtime.PythonTuple)
            {
                object[] items = (object[])info.GetValue("entries", typeof(object[]));
                PythonTuple tuple = new IronPython.Runtime.PythonTuple(items);
                source = tuple;
            }
            else if (obj is IronPython.Runtime.XRange)
            {
                int start = info.GetInt32("start");
                int stop = info.GetInt32("stop");
                int step = info.GetInt32("step");

                IronPython.Runtime.XRange o = new XRange(start, stop, step);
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
                if (obj is Complex64)
                {
                    obj = new Complex64(info.GetDouble("re"), info.GetDouble("im"));
                    source = obj;
                }
                else if (obj is BigInteger)
                {
                    obj = BigInteger.Create((byte[])info.GetValue("bytes", typeof(byte[])));
                    source = obj;
                }
                else if (obj is IronPython.Runtime.Types.OldClass)
                {
                    source = obj;
                }
                else if (obj is IronPython.Runtime.Types.OldInstance)
                {
                    // old instances are now handled by the other PythonOldObjRef surrogate, and should never end up here;
                    throw new Exception("not implemented...");
                }
            }
            return source;
        }


        //--------------------------------------------------------------------
        // Helper class that implements IObjectReference
        //--------------------------------------------------------------------

        [Serializable]
        public class PythonDictRef : IObjectReference, IDeserializationCallback, ISerializable
        {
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
                if (_outObj != null && _savedInfo != null)
                {
                    IronPython.Runtime.PythonDictionary o = _outObj;
                    ArrayList keyvalues = (ArrayList)_savedInfo.GetValue("kvp", typeof(ArrayList));
                    foreach (PythonTuple kvp in keyvalues)
                    {
                        o[kvp[0]] = kvp[1];
                    }
                }
            }

            // This method, required by IObjectReference, is called after 
            // the OnDeserialization method.
            public Object GetRealObject(StreamingContext context)
            {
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
                if (_outObj != null && _savedInfo != null)
                {
                    IronPython.Runtime.SetCollection o = _outObj;
                    ArrayList keyvalues = (ArrayList)_savedInfo.GetValue("ent", typeof(ArrayList));
                    foreach (object item in keyvalues)
                    {
                        o.add(item);
                    }
                }
            }

            // This method, required by IObjectReference, is called after 
            // the OnDeserialization method.
            public Object GetRealObject(StreamingContext context)
            {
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
                    MelvaraPickleHelper.CallOldObjFixupDelegate(_outObj, cd, id);
                }

            }

            // This method, required by IObjectReference, is called after 
            // the OnDeserialization method.
            public Object GetRealObject(StreamingContext context)
            {
                object ret = MelvaraPickleHelper.CallOldObjUnpickleDelegate(module, classname);
                _outObj = ret;
                return ret;
            }

        } // class PythonOldObjRef

        [Serializable]
        public class PythonOpsRefTypeRef : IObjectReference
        {
            public string name;

            public Object GetRealObject(StreamingContext context)
            {
                return name;
            }
        }



    }
}
