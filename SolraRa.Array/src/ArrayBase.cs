/*
 * Wraps a dense or sparse array implementation in one class that exposes it as IArray<TYPE>, IList
 * and IList<TYPE>, and forwards nearly every member to that wrapped object. Most constructors pick
 * the sparse factory when the runtime type of the object being built implements
 * ISparseArray<TYPE>, and the dense factory otherwise. Overloads taking index lists, storage
 * formats or sparse files use only the sparse factory, and the multi-size overload only the dense
 * one. After the factory call, InitInterfaces derives the secondary views, so the four interface
 * fields are views of one backing object that must exist before any forwarding member is used.
 * Persistence uses BinaryFormatter: SaveToStream writes the whole wrapper, and the Stream and file
 * constructors read one back and adopt its backing object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


namespace SolraRa.Array
{
    /// <summary>
    /// TYPE must have a public parameterless constructor. The Serializable attribute lets
    /// BinaryFormatter write this wrapper and its fields in SaveToStream.
    /// </summary>
    [Serializable()]
    public abstract class ArrayBase<TYPE> 
        : IArray<TYPE>, IArrayBase, IDisposable, IList<TYPE>, IList, IArrayEnumerable<TYPE>
        where TYPE: new() 
    {
        /// <summary>
        /// Primary backing object that every forwarding member reads. InitInterfaces overwrites it
        /// with sparseArrayInterf whenever that field is set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IArray<TYPE> arrayInterf;
        /// <summary>
        /// Set by an as cast in InitInterfaces, so it is null when the backing object does not
        /// implement IArrayEnumerable&lt;TYPE&gt;. Elements and the more-than-two-dimension path of
        /// AlongDim depend on it being non-null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IArrayEnumerable<TYPE> arrayEnumInterf;
        /// <summary>
        /// Also set by an as cast, so it is null unless the backing object implements
        /// IArrayAccessor&lt;TYPE&gt;. SetArrayEntries and the up-to-two-dimension path of AlongDim
        /// depend on it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IArrayAccessor<TYPE> arrayAccInterf;
        /// <summary>
        /// Set by the constructors that build or copy sparse storage, and by the file and stream
        /// constructors when the loaded object is sparse. When it is non-null, arrayInterf refers
        /// to this same object after InitInterfaces.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ISparseArray<TYPE> sparseArrayInterf;
        /// <summary>
        /// Read-only alias of arrayInterf. The copy and slice members use it to reach another
        /// instance's storage.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IArray<TYPE> Interf {
            [DebuggerStepThrough]
            get {
                return arrayInterf;
            }
        }

        // This is called in all of the legitimate constructors to get the appropriate interfaces.
        protected void InitInterfaces() {
            // Sparse storage takes precedence. Constructors that only fill sparseArrayInterf rely
            // on this copy to get a usable arrayInterf, so the call must come after the factory
            // call and before the two casts below.
            if (sparseArrayInterf != null) {
                arrayInterf = sparseArrayInterf;
            }
            // Both casts give null rather than throwing when the backing object lacks the
            // interface.
            arrayAccInterf = arrayInterf as IArrayAccessor<TYPE>;
            arrayEnumInterf = arrayInterf as IArrayEnumerable<TYPE>;
        }

        // Need this to implement IDisposable.
        // This destroys the typed parts of the array by implementing IDisposable & dereferencing the matrix
        // interface direct pointer.
        private bool disposed;
        /// <summary>
        /// Takes the managed cleanup path and tells the GC not to finalize this instance.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops, so the backing object is disposed at
        /// most once through this wrapper. With disposing false, only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (arrayInterf != null)
                    {
                        arrayInterf.Dispose();
                    }
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Leaves every interface field null and does not call InitInterfaces. A subclass using it
        /// must set arrayInterf itself before any forwarding member, including ToString, is used.
        /// </summary>
        protected ArrayBase() { }

        // C-tor from MatrixInterf.
        protected ArrayBase(IArray<TYPE> inputInterfacePtr)
        {
            // Adopts the given object as storage without copying it, so the caller and this
            // wrapper share it. If it is sparse, InitInterfaces assigns the same reference back to
            // arrayInterf.
            this.arrayInterf = inputInterfacePtr;
            sparseArrayInterf = inputInterfacePtr as ISparseArray<TYPE>;    // wrap the Interf inside a class object.
            InitInterfaces();
        }

        /// <summary>
        /// Builds new storage from another wrapper, choosing by the kind of this object and of the
        /// source. Sparse from sparse deep-copies, sparse from dense goes through FromDenseArray,
        /// dense from dense uses FromSameTypeArray, and dense from sparse calls Densify. For
        /// example, a dense subclass given a sparse source ends up with a dense backing object.
        /// </summary>
        protected ArrayBase(ArrayBase<TYPE> inputArray)
        {
            try
            {
                // Inside a base constructor, this already has the runtime type of the derived
                // class being built, so the test selects storage by subclass. The same test recurs
                // in the constructors below.
                if (this is ISparseArray<TYPE>)
                {
                    if (inputArray.sparseArrayInterf == null)
                    {
                        sparseArrayInterf = SparseArrayFactory<TYPE, ISparseArray<TYPE>>.
                          FromDenseArray(inputArray.Interf);
                    }
                    else
                    {
                        // CopyDeep returns IArray<TYPE>, and the as cast yields null if that copy
                        // is not sparse.
                        sparseArrayInterf =
                          (inputArray.sparseArrayInterf).CopyDeep() as ISparseArray<TYPE>;
                    }
                }
                else
                {
                    if (inputArray.sparseArrayInterf == null)
                    {
                        arrayInterf = ArrayFactory<TYPE, IArray<TYPE>>.
                            FromSameTypeArray(inputArray.Interf);
                    }
                    else
                    {
                        arrayInterf = inputArray.sparseArrayInterf.Densify();
                    }
                }
                InitInterfaces();
            }
            catch (Exception exc)
            {
                // Any failure from the factory or from InitInterfaces is passed, as the original
                // exception, to ArrayExceptionHelper.ThrowInnerCreateException. The other
                // storage-building constructors use the same pattern.
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        /// <summary>
        /// One-dimensional storage of the given length, sparse or dense according to the subclass.
        /// </summary>
        protected ArrayBase(int length)
        {
            try
            {
                if (this is ISparseArray<TYPE>)
                {
                    sparseArrayInterf = SparseArrayFactory<TYPE, ISparseArray<TYPE>>.OneDim(length);
                    
                }
                else
                {
                    arrayInterf = ArrayFactory<TYPE, IArray<TYPE>>.OneDim(length);
                }
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        /// <summary>
        /// Two-dimensional storage of size0 by size1, sparse or dense according to the subclass.
        /// </summary>
        protected ArrayBase(int size0, int size1)
        {
            try
            {
                if (this is ISparseArray<TYPE>)
                {
                    sparseArrayInterf =
                        SparseArrayFactory<TYPE, ISparseArray<TYPE>>.TwoDim(size0, size1);
                }
                else
                {
                    arrayInterf =
                        ArrayFactory<TYPE, IArray<TYPE>>.TwoDim(size0, size1);
                }
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }


        /// <summary>
        /// Unlike the other size constructors, this one uses only the dense factory, even when the
        /// subclass implements ISparseArray&lt;TYPE&gt;, so sparseArrayInterf stays null.
        /// </summary>
        protected ArrayBase(params int[] sizes)
        {
            try
            {
                arrayInterf = ArrayFactory<TYPE, IArray<TYPE>>.MultiDim(sizes);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        /// <summary>
        /// Under the C# overload rules, an argument whose static type implements
        /// IEnumerable&lt;TYPE&gt; binds to the generic constructor below instead. A TYPE[,] or a
        /// value typed only as IEnumerable comes here.
        /// </summary>
        protected ArrayBase(IEnumerable input)
        {
            try
            {
                // The sparse branch hands every input to FromEnumerable without the shape tests
                // used by the dense branch.
                if (this is ISparseArray<TYPE>)
                {
                    sparseArrayInterf =
                        SparseArrayFactory<TYPE, ISparseArray<TYPE>>.FromEnumerable(input);
                }
                else
                {
                    // The dense branch tests specific shapes first: another IArrayBase, then
                    // TYPE[], then TYPE[,]. Each of these also implements IEnumerable, so the
                    // general FromEnumerable call runs only as the fallback.
                    IArrayBase inputArrayBase = input as IArrayBase;
                    if (inputArrayBase != null)
                    {
                        arrayInterf =
                            ArrayFactory<TYPE, IArray<TYPE>>.FromArray(inputArrayBase);
                    }
                    else
                    {
                        TYPE[] typedInput1d = input as TYPE[];
                        if (typedInput1d != null)
                        {
                            arrayInterf = ArrayFactory<TYPE, IArray<TYPE>>.
                                FromSystemArray1d(typedInput1d);
                        }
                        else
                        {
                            TYPE[,] typedInput2d = input as TYPE[,];
                            if (typedInput2d != null)
                            {
                                arrayInterf = ArrayFactory<TYPE, IArray<TYPE>>.
                                    FromSystemArray2d(typedInput2d);
                            }
                            else
                            {
                                arrayInterf =
                                    ArrayFactory<TYPE, IArray<TYPE>>.FromEnumerable(input);
                            }
                        }
                    }
                }
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        /// <summary>
        /// Dense subclasses get one-dimensional storage through FromEnumerable1d, while sparse
        /// subclasses use the same FromEnumerable call as the non-generic constructor.
        /// </summary>
        protected ArrayBase(IEnumerable<TYPE> input)
        {
            try
            {
                if (this is ISparseArray<TYPE>)
                {
                    sparseArrayInterf =
                        SparseArrayFactory<TYPE, ISparseArray<TYPE>>.FromEnumerable(input);
                }
                else
                {
                    arrayInterf =
                        ArrayFactory<TYPE, IArray<TYPE>>.FromEnumerable1d(input);
                }
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        /// <summary>
        /// Builds a one-dimensional sparse array from an index list and a parallel value list,
        /// whatever the subclass. The following overloads add an explicit size0, a useFastInsert
        /// flag, or both, passed through unchanged.
        /// </summary>
        protected ArrayBase(IList index0List, IList valueList)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.OneDimFromLists(
                        index0List, valueList);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        protected ArrayBase(int size0, IList index0List, IList valueList)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.OneDimFromLists(size0,
                        index0List, valueList);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        protected ArrayBase(IList index0List, IList valueList, bool useFastInsert)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.OneDimFromLists(
                        index0List, valueList, useFastInsert);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        protected ArrayBase(int size0, IList index0List, IList valueList, bool useFastInsert)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.OneDimFromLists(size0,
                        index0List, valueList, useFastInsert);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        /// <summary>
        /// Two-dimensional counterpart taking row indices, column indices and values. The overloads
        /// after it add explicit size0 and size1, useFastInsert, or both.
        /// </summary>
        protected ArrayBase(IList index0List, IList index1List, IList valueList)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.TwoDimFromLists(
                        index0List, index1List, valueList);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        protected ArrayBase(int size0, int size1, IList index0List, 
            IList index1List, IList valueList)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.TwoDimFromLists(size0, size1,
                        index0List, index1List, valueList);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        protected ArrayBase(IList index0List, IList index1List, IList valueList,
            bool useFastInsert)
        {
            try
            {

                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.TwoDimFromLists(
                        index0List, index1List, valueList, useFastInsert);
                InitInterfaces();

            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        protected ArrayBase(int size0, int size1, IList index0List,
            IList index1List, IList valueList, bool useFastInsert)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.TwoDimFromLists(size0, size1, 
                        index0List, index1List, valueList, useFastInsert);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }


        /// <summary>
        /// Sparse storage in the requested storage format, with one dimension here and two in the
        /// next overload.
        /// </summary>
        protected ArrayBase(int size, SparseStorageFormat storageFormat)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.OneDimStorageFormat(size,
                        storageFormat);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        protected ArrayBase(int size0, int size1, SparseStorageFormat storageFormat)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.TwoDimStorageFormat(size0, size1,
                        storageFormat);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        /// <summary>
        /// The density value is forwarded unchanged to TwoDimDensityStorageFormat together with the
        /// sizes and format.
        /// </summary>
        protected ArrayBase(int size0, int size1, float density, SparseStorageFormat storageFormat)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.TwoDimDensityStorageFormat(
                        size0, size1, density, storageFormat);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }


        /// <summary>
        /// Converts another wrapper to the given sparse format. A sparse source is passed as its
        /// ISparseArray&lt;TYPE&gt; view and a dense one as its IArray&lt;TYPE&gt; view, so each
        /// reaches the FromStorageFormat overload for its static type.
        /// </summary>
        protected ArrayBase(ArrayBase<TYPE> inputArray, SparseStorageFormat storageFormat)
        {
            try
            {
                if (inputArray.sparseArrayInterf != null)
                {
                    sparseArrayInterf = 
                        SparseArrayFactory<TYPE, ISparseArray<TYPE>>.FromStorageFormat(
                        inputArray.sparseArrayInterf, storageFormat);
                }
                else 
                {
                    sparseArrayInterf =
                        SparseArrayFactory<TYPE, ISparseArray<TYPE>>.FromStorageFormat(
                        inputArray.Interf, storageFormat);
                }
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }


        /// <summary>
        /// Any object is handed to FromObjectStorageFormat. Whether its type is accepted is decided
        /// there, and a rejection surfaces through the create-exception helper.
        /// </summary>
        protected ArrayBase(object obj, SparseStorageFormat storageFormat)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.FromObjectStorageFormat(obj,
                    storageFormat);
                InitInterfaces();
            }
            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }


        /// <summary>
        /// Loads a sparse file, forwarding the file format, zeroIndexing and storage format for the
        /// factory to apply.
        /// </summary>
        protected ArrayBase(string fileName, SparseFileFormat fileFormat, bool zeroIndexing,
            SparseStorageFormat storageFormat)
        {
            try
            {
                sparseArrayInterf =
                    SparseArrayFactory<TYPE, ISparseArray<TYPE>>.FromSparseFile(fileName, fileFormat,
                    zeroIndexing, storageFormat);
                InitInterfaces();
            }

            catch (Exception exc)
            {
                ArrayExceptionHelper.ThrowInnerCreateException(exc);
            }
        }

        /// <summary>
        /// Precondition: the file holds a serialized ArrayBase&lt;TYPE&gt;. Otherwise the as cast
        /// yields null and reading o.Interf throws. Errors here bypass ArrayExceptionHelper, and
        /// only the loaded wrapper's backing object is kept.
        /// </summary>
        protected ArrayBase(string fileName)
        {
            ArrayBase<TYPE> o = Deserialize(fileName) as ArrayBase<TYPE>;
            arrayInterf = o.Interf;
            sparseArrayInterf = arrayInterf as ISparseArray<TYPE>;
            // This is to unwrap it if it is not a genuine sparse array;
            InitInterfaces();
        }

        /// <summary>
        /// Works like the file constructor but reads from the current position of a stream the
        /// caller owns; this constructor does not close it.
        /// </summary>
        protected ArrayBase(Stream stream)
        {
            ArrayBase<TYPE> o = Deserialize(stream) as ArrayBase<TYPE>;
            arrayInterf = o.Interf;
            sparseArrayInterf = arrayInterf as ISparseArray<TYPE>;
            InitInterfaces();
        }

        /// <summary>
        /// The using block closes the file even when deserialization throws.
        /// </summary>
        private static object Deserialize(string fileName)
        {
            object o = null;
            using (FileStream fileStream = File.OpenRead(fileName))
            {
                o = Deserialize(fileStream);
            }
            return o;
        }

        private static object Deserialize(Stream stream) {
            object o = null;
            
            // The resolve handler is installed only for this call and removed in the finally
            // block, whether deserialization succeeds or throws.
            ArrayLoad.SetResolveHandler();

            try
            {
                BinaryFormatter binFormat = new BinaryFormatter();
                o = binFormat.Deserialize(stream);
            }
            catch (System.Runtime.Serialization.SerializationException sException) {
                // A SerializationException whose message starts with "End of Stream" is turned
                // into an EndOfStreamException, which lets code reading several arrays from one
                // stream catch that type. Any other SerializationException is rethrown by throw;,
                // which keeps its stack trace.
                if (sException.Message.StartsWith("End of Stream")) {
                    throw new EndOfStreamException();
                }
                throw;
            }
            finally
            {
                ArrayLoad.UnsetResolveHandler();
            }
            return o;
        }
        
        /// <summary>
        /// Writes the binary form through SaveToStream; the using block closes the file afterwards.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            using (FileStream fileStream = File.OpenWrite(fileName))
            {
                SaveToStream(fileStream);
            }
        }

        public void SaveToStream(Stream stream)
        {
            // Serializes the whole wrapper, including the interface fields and everything they
            // reference, so all of it must be serializable. The Stream and file constructors read
            // this format back.
            BinaryFormatter binFormat = new BinaryFormatter();
            binFormat.Serialize(stream, this);
        }

        /// <summary>
        /// Delegates to the backing object's own text form.
        /// </summary>
        public override string ToString()
        {
            return arrayInterf.ToString ();
        }

        /// <summary>
        /// For example, sizes 1×5, 5×1 and 1×1 give true and 3×4 gives false. Any array whose
        /// NumDim is not 2 gives false, whatever its length.
        /// </summary>
        public bool IsVector()
        {
            return NumDim == 2 && (size0 == 1 || size1 == 1);
        }

        #region element access
        /// <summary>
        /// Every indexer forwards to arrayInterf, so bounds checking and storage behaviour come
        /// from the backing object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TYPE this[int index]
        {
            get
            {
                return arrayInterf[index];
            }
            set
            {
                arrayInterf[index] = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TYPE this[int index0, int index1]
        {
            get
            {
                return arrayInterf[index0, index1];
            }
            set
            {
                arrayInterf[index0, index1] = value;
            }
        }



        /// <summary>
        /// The params form lets callers pass any number of indices, and the array is handed on as
        /// one argument.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TYPE this[params int[] indices]
        {
            get
            {
                return arrayInterf[indices];

            }
            set
            {
                arrayInterf[indices] = value;
            }
        }

        /// <summary>
        /// Indexes by an IArrayEntry instead of separate integers.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TYPE this[IArrayEntry arrayEntry] 
        {
            get
            {
                return arrayInterf[arrayEntry];
            }
            set
            {
                arrayInterf[arrayEntry] = value;
            }
        }


        /// <summary>
        /// These explicit interface indexers make calls through IArray&lt;TYPE&gt; and
        /// IList&lt;TYPE&gt; reach the same backing object as the public indexers.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TYPE IArray<TYPE>.this[int index]
        {
            get
            {
                return arrayInterf[index];
            }
            set
            {
                arrayInterf[index] = value;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TYPE IList<TYPE>.this[int index]
        {
            get
            {
                return arrayInterf[index];
            }
            set
            {
                arrayInterf[index] = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TYPE IArray<TYPE>.this[int index0, int index1]
        {
            get
            {
                return arrayInterf[index0, index1];
            }
            set
            {
                arrayInterf[index0, index1] = value;
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TYPE IArray<TYPE>.this[IList<int> indices]
        {
            get
            {
                return arrayInterf[indices];

            }
            set
            {
                arrayInterf[indices] = value;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TYPE IArray<TYPE>.this[IArrayEntry arrayEntry]
        {
            get
            {
                return arrayInterf[arrayEntry];
            }
            set
            {
                arrayInterf[arrayEntry] = value;
                
            }
        }
        #endregion

        #region element slice access

        /// <summary>
        /// The ArrayBase overloads check for null before forwarding because they read
        /// arrayToCopy.Interf. The IArray overloads check too, and the value overloads have nothing
        /// to check.
        /// </summary>
        public void SetSlice(ArrayBase<TYPE> arrayToCopy, int firstIndex, int lastIndex)
        {
            if (arrayToCopy == null)
            {
                throw new ArgumentNullException("arrayToCopy");
            }
            arrayInterf.SetSlice(arrayToCopy.Interf, firstIndex, lastIndex);
        }

        public void SetSlice(IArray<TYPE> arrayToCopy, int firstIndex, int lastIndex)
        {
            if (arrayToCopy == null)
            {
                throw new ArgumentNullException("arrayToCopy");
            }
            arrayInterf.SetSlice(arrayToCopy, firstIndex, lastIndex);
        }


        /// <summary>
        /// Fills the one-dimensional range with a single value instead of copying from another
        /// array.
        /// </summary>
        public void SetSlice(TYPE value, int firstIndex, int lastIndex)
        {
            arrayInterf.SetSlice(value, firstIndex, lastIndex);
        }
        
        /// <summary>
        /// The step variants pass the stride after the range.
        /// </summary>
        public void SetSlice(ArrayBase<TYPE> arrayToCopy, int firstIndex, int lastIndex, int step)
        {
            if (arrayToCopy == null)
            {
                throw new ArgumentNullException("arrayToCopy");
            }
            arrayInterf.SetSlice(arrayToCopy.Interf, firstIndex, lastIndex, step);
        }


        public void SetSlice(IArray<TYPE> arrayToCopy, int firstIndex, int lastIndex, int step)
        {
            if (arrayToCopy == null)
            {
                throw new ArgumentNullException("arrayToCopy");
            }
            arrayInterf.SetSlice(arrayToCopy, firstIndex, lastIndex, step);
        }


        public void SetSlice(TYPE value, int firstIndex, int lastIndex, int step)
        {
            arrayInterf.SetSlice(value, firstIndex, lastIndex, step);
        }


        /// <summary>
        /// The two-dimensional overloads pass row and column ranges as given. The step variants
        /// insert stepRow after the row range and stepCol after the column range.
        /// </summary>
        public void SetSlice(ArrayBase<TYPE> arrayToCopy, int firstRow, int lastRow,
            int firstCol, int lastCol)
        {
            if (arrayToCopy == null)
            {
                throw new ArgumentNullException("arrayToCopy");
            }
            arrayInterf.SetSlice(arrayToCopy.Interf, firstRow, lastRow, firstCol, lastCol);
        }


        public void SetSlice(IArray<TYPE> arrayToCopy, int firstRow, int lastRow, 
            int firstCol, int lastCol)
        {
            if (arrayToCopy == null)
            {
                throw new ArgumentNullException("arrayToCopy");
            }
            arrayInterf.SetSlice(arrayToCopy, firstRow, lastRow, firstCol, lastCol);
        }

        public void SetSlice(TYPE value, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            arrayInterf.SetSlice(value, firstRow, lastRow, firstCol, lastCol);
        }

        public void SetSlice(ArrayBase<TYPE> arrayToCopy, int firstRow, int lastRow, 
            int stepRow, int firstCol, int lastCol, int stepCol)
        {
            if (arrayToCopy == null)
            {
                throw new ArgumentNullException("arrayToCopy");
            }
            arrayInterf.SetSlice(arrayToCopy.Interf, firstRow, lastRow, stepRow, 
                firstCol, lastCol, stepCol);
        }

        public void SetSlice(IArray<TYPE> arrayToCopy, int firstRow, int lastRow,
            int stepRow, int firstCol, int lastCol, int stepCol)
        {
            if (arrayToCopy == null)
            {
                throw new ArgumentNullException("arrayToCopy");
            }
            arrayInterf.SetSlice(arrayToCopy, firstRow, lastRow, stepRow,
            firstCol, lastCol, stepCol);
        }

        public void SetSlice(TYPE value, int firstRow, int lastRow,
            int stepRow, int firstCol, int lastCol, int stepCol)
        {
            arrayInterf.SetSlice(value, firstRow, lastRow, stepRow,
                firstCol, lastCol,stepCol);
        }


        /// <summary>
        /// The Slice[] is copied into a List&lt;ISlice&gt; with one entry per slice in the same
        /// order, because the backing SetSlice takes IList&lt;ISlice&gt;. A null slices array
        /// throws when Length is read, and an empty one gives an empty list.
        /// </summary>
        public void SetSlice(ArrayBase<TYPE> arrayToCopy, params Slice[] slices)
        {
            if (arrayToCopy == null)
            {
                throw new ArgumentNullException("arrayToCopy");
            }
            // This creates a deep copy from Slices to ISlices.
            var islices = new List<ISlice>(slices.Length);
            for (int i = 0; i < slices.Length; ++i)
            {
                islices.Add(slices[i]);
            }
            arrayInterf.SetSlice(arrayToCopy.Interf, islices);
        }


        public void SetSlice(IArray<TYPE> arrayToCopy, params Slice[] slices)
        {
            if (arrayToCopy == null)
            {
                throw new ArgumentNullException("arrayToCopy");
            }
            // This creates a deep copy from Slices to ISlices.
            var islices = new List<ISlice>(slices.Length);
            for (int i = 0; i < slices.Length; ++i)
            {
                islices.Add(slices[i]);
            }
            arrayInterf.SetSlice(arrayToCopy, islices);
        }

        /// <summary>
        /// Same conversion as above, then the single value is written into every position the
        /// slices select.
        /// </summary>
        public void SetSlice(TYPE value, params Slice[] slices)
        {
            // This creates a deep copy from Slices to ISlices.
            var islices = new List<ISlice>(slices.Length);
            for (int i = 0; i < slices.Length; ++i)
            {
                islices.Add(slices[i]);
            }
            arrayInterf.SetSlice(value, islices);
        }
        /// <summary>
        /// Protected helpers for subclasses. The shallow helper calls GetSlice and the deep one
        /// GetSliceDeep on the same converted list. Each returns the backing object's result, not a
        /// new wrapper.
        /// </summary>
        protected IArray<TYPE> GetSliceShallowParams(params Slice[] slices)
        {
            // This creates a deep copy from Slices to ISlices.
            var islices = new List<ISlice>(slices.Length);
            for (int i = 0; i < slices.Length; ++i)
            {
                islices.Add(slices[i]);
            }
            return arrayInterf.GetSlice(islices);
        }

         protected IArray<TYPE> GetSliceDeepParams(params Slice[] slices)
         {
             // This creates a deep copy from Slices to ISlices.
             var islices = new List<ISlice>(slices.Length);
             for (int i = 0; i < slices.Length; ++i)
             {
                 islices.Add(slices[i]);
             }
             return arrayInterf.GetSliceDeep(islices);
         }
    
        #endregion

        #region element format access

        /// <summary>
        /// Depends on arrayAccInterf, which is set only when the backing object implements
        /// IArrayAccessor&lt;TYPE&gt;.
        /// </summary>
        public void SetArrayEntries(TYPE value, IEnumerable<IArrayEntry> arrayEntries)
        {
            arrayAccInterf.SetEntries(value, arrayEntries);
        }
        #endregion

        #region elements
        /// <summary>
        /// Comes from the enumeration view, so it depends on arrayEnumInterf being non-null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<ArrayEntry<TYPE>> Elements {
            get {
                return arrayEnumInterf.Elements;
            }
        }

        /// <summary>
        /// For up to two dimensions, dim 0 gives Rows and any other value, such as 1 or 7, gives
        /// Cols. Only arrays with more than two dimensions reach AlongDim on the enumeration view.
        /// </summary>
        IEnumerable<IArray<TYPE>> IArrayEnumerable<TYPE>.AlongDim(int dim)
        {
            if (NumDim <= 2)
            {
                return dim == 0 ? arrayAccInterf.Rows : arrayAccInterf.Cols;
            }
            else
            {
                return arrayEnumInterf.AlongDim(dim);
            }
        }
        #endregion
        
        // This converts automatically from a one-dimensional to a two-dimensional matrix.
        public void Deepen()
        {
            // The change is made inside the backing object, so the shape reported by NumDim and
            // Size afterwards comes from there.
            arrayInterf.Deepen();
        }

        #region copying
        /// <summary>
        /// Returns a TYPE[,] whatever NumDim is; how a one-dimensional array is shaped into it is
        /// left to the backing object.
        /// </summary>
        public TYPE[,] ToSystemArray()
        {
            return arrayInterf.ToSystemArray();
        }

        /// <summary>
        /// Flat counterpart returning a one-dimensional TYPE[].
        /// </summary>
        public TYPE[] ToFlatSystemArray()
        {
            return arrayInterf.ToFlatSystemArray();
        }

        /// <summary>
        /// Both copies are produced by the backing object and returned as IArray&lt;TYPE&gt;, not
        /// wrapped in a new ArrayBase.
        /// </summary>
        IArray<TYPE> IArray<TYPE>.CopyDeep() {
            return arrayInterf.CopyDeep();
        }

        IArray<TYPE> IArray<TYPE>.CopyShallow()
        {
            return arrayInterf.CopyShallow();
        }
        #endregion

        /// <summary>
        /// Reads and writes of the diagonal both go to the backing object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IArray<TYPE> IArray<TYPE>.Diagonal {
            get {
                return arrayInterf.Diagonal;
            }
            set {
                arrayInterf.Diagonal = value;
            }
        }

        /// <summary>
        /// The explicit GetSlice and GetSliceDeep overloads forward their arguments unchanged, and
        /// like the helpers above they return the backing object's result.
        /// </summary>
        IArray<TYPE> IArray<TYPE>.GetSliceDeep(int firstIndex, int lastIndex)
        {
            return arrayInterf.GetSliceDeep(firstIndex, lastIndex);
        }

        IArray<TYPE> IArray<TYPE>.GetSlice(int firstIndex, int lastIndex)
        {
            return arrayInterf.GetSlice(firstIndex, lastIndex);
        }

        IArray<TYPE> IArray<TYPE>.GetSliceDeep(int firstIndex, int lastIndex, int step)
        {
            return arrayInterf.GetSliceDeep(firstIndex, lastIndex, step);
        }


        IArray<TYPE> IArray<TYPE>.GetSlice(int firstIndex, int lastIndex, int step)
        {
            return arrayInterf.GetSlice(firstIndex, lastIndex, step);
        }


        IArray<TYPE> IArray<TYPE>.GetSliceDeep(int firstRow, int lastRow,
            int firstCol, int lastCol)
        {
            return arrayInterf.GetSliceDeep(firstRow, lastRow, firstCol, lastCol);
        }

        IArray<TYPE> IArray<TYPE>.GetSlice(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            return arrayInterf.GetSlice(firstRow, lastRow, firstCol, lastCol);
        }
        IArray<TYPE> IArray<TYPE>.GetSliceDeep(int firstRow, int lastRow,
            int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return arrayInterf.GetSliceDeep(firstRow, lastRow, stepRow, firstCol,
                lastCol, stepCol);
        }
        IArray<TYPE> IArray<TYPE>.GetSlice(int firstRow, int lastRow,
            int stepRow, int firstCol, int lastCol, int stepCol)
        {
            return arrayInterf.GetSlice(firstRow, lastRow, stepRow, firstCol, lastCol, stepCol);
        }

        IArray<TYPE> IArray<TYPE>.GetSliceDeep(IList<ISlice> slices)
        {
            return arrayInterf.GetSliceDeep(slices);
        }
        IArray<TYPE> IArray<TYPE>.GetSlice(IList<ISlice> slices)
        {
            return arrayInterf.GetSlice(slices);
        }

        /// <summary>
        /// The explicit IArray&lt;TYPE&gt; SetSlice overloads forward without the null check on
        /// arrayToCopy that the public overloads perform.
        /// </summary>
        void IArray<TYPE>.SetSlice(IArray<TYPE> arrayToCopy, int firstIndex, int lastIndex)
        {
            arrayInterf.SetSlice(arrayToCopy, firstIndex, lastIndex);
        }

        void IArray<TYPE>.SetSlice(TYPE value, int firstIndex, int lastIndex)
        {
            arrayInterf.SetSlice(value, firstIndex, lastIndex);
        }

        void IArray<TYPE>.SetSlice(IArray<TYPE> arrayToCopy, int firstIndex, int lastIndex, int step)
        {
            arrayInterf.SetSlice(arrayToCopy, firstIndex, lastIndex, step);
        }

        void IArray<TYPE>.SetSlice(TYPE value, int firstIndex, int lastIndex, int step)
        {
            arrayInterf.SetSlice(value, firstIndex, lastIndex, step);
        }

        void IArray<TYPE>.SetSlice(IArray<TYPE> arrayToCopy, int firstRow, int lastRowInclusive, 
            int firstCol, int lastColInclusive)
        {
            arrayInterf.SetSlice(arrayToCopy, firstRow, lastRowInclusive, firstCol, lastColInclusive);
        }

        void IArray<TYPE>.SetSlice(TYPE value, int firstRow, int lastRowInclusive, 
            int firstCol, int lastColInclusive)
        {
            arrayInterf.SetSlice(value, firstRow, lastRowInclusive, firstCol, lastColInclusive);
        }
        void IArray<TYPE>.SetSlice(IArray<TYPE> arrayToCopy, 
            int firstRow, int lastRowInclusive, int stepRow,
            int firstCol, int lastColInclusive, int stepCol)
        {
            arrayInterf.SetSlice(arrayToCopy,
                firstRow, lastRowInclusive, stepRow,
                firstCol, lastColInclusive, stepCol);
        }

        void IArray<TYPE>.SetSlice(TYPE value,
            int firstRow, int lastRowInclusive, int stepRow,
            int firstCol, int lastColInclusive, int stepCol)
        {
            arrayInterf.SetSlice(value, firstRow, lastRowInclusive, stepRow,
            firstCol, lastColInclusive, stepCol);
        }

        /// <summary>
        /// Takes the slice list as given, without the Slice[] conversion used by the public
        /// overloads.
        /// </summary>
        void IArray<TYPE>.SetSlice(IArray<TYPE> arrayToCopy, IList<ISlice> slices) {
            arrayInterf.SetSlice(arrayToCopy, slices);
        }

        void IArray<TYPE>.SetSlice(TYPE value, IList<ISlice> slices)
        {
            arrayInterf.SetSlice(value, slices);
        }

        /// <summary>
        /// T, ToVector, Transpose and TransposeDeep each return an IArray&lt;TYPE&gt; produced by
        /// the backing object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IArray<TYPE> IArray<TYPE>.T {
            get {
                return arrayInterf.T;
            }
        }

        IArray<TYPE> IArray<TYPE>.ToVector()
        {
            return arrayInterf.ToVector();
        }

        IArray<TYPE> IArray<TYPE>.TransposeDeep()
        {
            return arrayInterf.TransposeDeep();
        }

        IArray<TYPE> IArray<TYPE>.Transpose()
        {
            return arrayInterf.Transpose();
        }

        /// <summary>
        /// Accepts any IArrayBase, including another ArrayBase, and leaves the comparison to the
        /// backing object.
        /// </summary>
        public bool SameSize(IArrayBase arrToCompare)
        {
            return arrayInterf.SameSize(arrToCompare);
        }

        #region dimensions


        /// <summary>
        /// Length and Count are separate properties of the backing object, and this class does not
        /// relate them.
        /// </summary>
        public int Length
        {
            get
            {
                return arrayInterf.Length;
            }
        }

        /// <summary>
        /// Declared as long, so a count such as 50000 × 50000 = 2,500,000,000, beyond
        /// Int32.MaxValue of 2,147,483,647, can be represented.
        /// </summary>
        public long NumElements
        {
            get
            {
                return arrayInterf.NumElements;
            }
        }

        public int NumDim
        {
            get
            {
                return arrayInterf.NumDim;
            }
        }

        public int[] Size
        {
            get
            {
                return arrayInterf.Size;
            }
        }

        /// <summary>
        /// size0 and size1 are the two extents that IsVector tests.
        /// </summary>
        public int size0
        {
            get
            {
                return arrayInterf.size0;
            }
        }

        public int size1
        {
            get
            {
                return arrayInterf.size1;
            }
        }

        /// <summary>
        /// The dimension number is passed through, so the backing object decides what happens for
        /// dim outside 0 to NumDim − 1.
        /// </summary>
        public int GetLength(int dim)
        {
            return arrayInterf.GetLength(dim);
        }
    
        /// <summary>
        /// Both enumerators come from the backing object, so the generic and non-generic forms
        /// yield the same sequence.
        /// </summary>
        public IEnumerator<TYPE> GetEnumerator()
        {
            return arrayInterf.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return arrayInterf.GetEnumerator();
        }

        /// <summary>
        /// The IList&lt;TYPE&gt; and IList members below may change the element count. Whether that
        /// is allowed is left to the backing object, which also reports IsFixedSize.
        /// </summary>
        int IList<TYPE>.IndexOf(TYPE item) {
            return arrayInterf.IndexOf(item);
        }

        void IList<TYPE>.Insert(int index, TYPE item) {
            arrayInterf.Insert(index, item);
        }

        public void RemoveAt(int index) {
            // Assigning to a local of type IList<TYPE> selects the generic interface's RemoveAt on
            // the backing object.
            IList<TYPE> list = arrayInterf;
            list.RemoveAt(index);
        }

        /// <summary>
        /// Follows IList by taking an object and returning an int from the backing object.
        /// </summary>
        public int Add(object value) {
            return arrayInterf.Add(value);
        }

        public bool Contains(object value) {
            return arrayInterf.Contains(value);
        }

        public int IndexOf(object value) {
            return arrayInterf.IndexOf(value);
        }

        public void Insert(int index, object value) {
            arrayInterf.Insert(index, value);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFixedSize {
            get { return arrayInterf.IsFixedSize; }
        }

        public void Remove(object value) {
            arrayInterf.Remove(value);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IList.this[int index] {
            get {
                // Returns the typed element, boxed as object for value types.
                return arrayInterf[index];
            }
            set {
                // The setter writes through the non-generic IList indexer, which takes an object,
                // rather than the typed indexer the getter uses.
                IList list = arrayInterf;
                list[index] = value;
            }
        }

        void ICollection<TYPE>.Add(TYPE item) {
            // The ICollection<TYPE> local selects the generic Add that takes a TYPE.
            ICollection<TYPE> collection = arrayInterf;
            collection.Add(item);
        }

        public void Clear() {
            // Clear is also called through an ICollection<TYPE> local on the backing object.
            ICollection<TYPE> collection = arrayInterf;
            collection.Clear();
        }

        bool ICollection<TYPE>.Contains(TYPE item) {
            return arrayInterf.Contains(item);
        }

        public void CopyTo(TYPE[] array, int arrayIndex) {
            arrayInterf.CopyTo(array, arrayIndex);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count {
            get {
                return arrayInterf.Count;
            }
        }

        /// <summary>
        /// Fixed at false here, unlike IsFixedSize, which comes from the backing object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsReadOnly {
            get {
                return false;
            }
        }

        bool ICollection<TYPE>.Remove(TYPE item) {
            return arrayInterf.Remove(item);
        }

        public void CopyTo(System.Array array, int index) {
            arrayInterf.CopyTo(array, index);
        }

        /// <summary>
        /// IsSynchronized and SyncRoot are taken from the backing object, so any locking on
        /// SyncRoot coordinates with that object and not with this wrapper.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSynchronized {
            get {
                return arrayInterf.IsSynchronized;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public object SyncRoot {
            get {
                return arrayInterf.SyncRoot;
            }
        }

        #endregion

    }
}
