namespace Numerics.Array
{
    /// <summary>
    /// Represents a 2-dimensional array of single-precision floating point numbers.
    /// </summary>
    [System.Reflection.DefaultMember("Item"), System.SerializableAttribute]
    internal partial class DenseSingleArray : FloatArray, INumArray<float>, IElementCompare<float>, IArrayEnumerable<float>, IMelvaraInternals<float>, IMelvaraInternalsDenseNumeric<float>, IMelvaraInternalsComparer<float>, IMelvaraInternalsDense<float>, IArrayAccessor<float>
    {
        #region Static fields

        /// <summary>
        /// The multiplication routine used by the * operator; it starts as the managed
        /// implementation and is swapped to the MKL path by EnableFastMath, so every instance sees
        /// the change at once.
        /// </summary>
        private static MultMatDelegate MultiplyProc = MultImpl;

        #endregion

        #region Static methods
        /// <summary>
        /// MKL path for this * b: requires a's columns to equal b's rows, and returns a
        /// 0x0 array whenever any of the three dimensions is zero instead of calling the kernel.
        /// </summary>
        private static DenseSingleArray MultMKL(DenseSingleArray a, INumArray<float> b)
        {
            DenseSingleArray result;
            int size0 = a.sizedim1;
            if( size0 != (b).size0 )
            {
                throw new System.ArgumentException( ArrayExceptStrings.arrMultMismatch );
            }

            // Any zero dimension skips the kernel; note the empty result is 0x0 rather than size0
            // x size1 of the product, unlike MultImpl.
            if( a.sizedim0 != 0 && size0 != 0 && (b).size1 != 0 )
            {
                int firstDimSize = a.size0;
                int secondDim = a.size1;
                int thirdDimSize = (b).size1;
                result = new DenseSingleArray( firstDimSize, thirdDimSize );

                // alpha 1 and beta 0 make the kernel overwrite result with the plain product, so
                // the fresh array need not be zeroed first.
                MultIntoMKL( 1.0f, a, false, b, false, 0.0f, result,
                    firstDimSize, thirdDimSize, secondDim );
                return result;
            }
            return new DenseSingleArray( 0, 0 );
        }

        /// <summary>
        /// Computes a*a' (transFirst false) or a'*a (transFirst true) through MKL; the result is
        /// always square with side equal to the kept dimension, e.g. a 3x5 input gives 3x3 or 5x5.
        /// </summary>
        private static DenseSingleArray MultTransMKL(DenseSingleArray a, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool transFirst)
        {
            int size0;
            DenseSingleArray result;
            int size1;
            if( transFirst )
            {
                size0 = a.sizedim1;
                size1 = a.sizedim0;
            }
            else
            {
                size0 = a.sizedim0;
                size1 = a.sizedim1;
            }

            result = new DenseSingleArray( size0, size0 );
            // The same matrix is passed twice with opposite transpose flags, so k is the dimension
            // that is summed over.
            MultIntoMKL( 1.0f, a, transFirst, a, !transFirst, 0.0f, result, size0, size0, size1 );

            return result;
        }

        /// <summary>
        /// Switches the * operator between the MKL and managed implementations for all arrays at
        /// once.
        /// </summary>
        internal static void EnableFastMath([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool enable)
        {
            if( enable )
            {
                DenseSingleArray.MultiplyProc = MultMKL;
            }
            else
            {
                DenseSingleArray.MultiplyProc = MultImpl;
            }
        }
        #endregion

        #region Array properties
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        internal bool IsContiguous()
        {
            // A 2-D array is contiguous only when rows are packed back to back: unit column stride
            // and row stride equal to the column count, e.g. a 3x4 array needs stride0 4 and
            // stride1 1; a transposed view fails this test.
            if( numdim <= 2 )
            {
                return ( ( stride1 == 1 ) && ( stride0 == sizedim1 ) ) ? true : false;
            }
            else
            {
                return MultiDimData.contiguous;
            }
        }
        #endregion

        #region constructors

        public DenseSingleArray( int size0, int size1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool zero)
            : base(size0, size1, zero) { }

        #endregion

        #region serialization
        /// <summary>
        /// Private constructor required by the <see cref="System.Runtime.Serialization.ISerializable"/> interface.
        /// </summary>
        /// <param name="info">
        /// Serialization information.
        /// </param>
        /// <param name="context">
        /// Serialization context.
        /// </param>
        public DenseSingleArray( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context){}


        /// <summary>
        /// Forces the default interface type to be ISerializable. Creating and immediately destroying one of these objects
        /// has no effect anywhere else.
        /// </summary>
        private DenseSingleArray ForceISerializableCtor()
        {
            System.Runtime.Serialization.StreamingContext ctx = new System.Runtime.Serialization.StreamingContext();
            // Constructed only so the serialization constructor is referenced; the instance is
            // discarded.
            return new DenseSingleArray( null, ctx );
        }

        /// <summary>
        /// Uses the inherited method invocation for serialization.
        /// </summary>
        /// <param name="info">
        /// Serialization information data.
        /// </param>
        /// <param name="context">
        /// Serialization context.
        /// </param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData( info, context );
        }

        #endregion

        #region implementation of ICopyable
        /// <summary>
        /// Create an array by copying the input array
        /// </summary>
        /// <param name="inputArray">An object of type <see cref="IArrayBase"/>,
        /// possibly representing a multidimensional array.</param>
        private unsafe void CreateFromArray(IArrayBase inputArray)
        {
            // 2-D inputs are copied with the row/column routine; any other rank goes through the
            // size list so N-D shapes are preserved.
            if( inputArray.NumDim == 2 )
            {
                float* pxx;
                int n1 = inputArray.size0;
                int n2 = inputArray.size1;
                MemoryBlock testsho = new MemoryBlock( SizeInit2D( n1, n2 ) );
                this.shomem = testsho;
                pxx = testsho.MemoryPtr();
                memPtr = pxx;
                // Zero-sized arrays skip the copy; a false return from SetFromArray means the
                // element type is not supported and is reported as an argument error.
                if( !hasZeroSize && !(SetFromArray( pxx, inputArray, n1, n2 )) )
                {
                    throw new System.ArgumentException( ArrayExceptStrings.notImplementedType );
                }
            }
            else
            {
                System.Collections.Generic.IList<int> sz = inputArray.Size;
                MemoryBlock testsho = new MemoryBlock( SizeInitND( sz ) );
                this.shomem = testsho;
                float* pxx = testsho.MemoryPtr();
                memPtr = pxx;
                if( !hasZeroSize)
                {
                    bool approved = SetFromArray( pxx, inputArray, sz );
                    if( !approved )
                    {
                        throw new System.ArgumentException( ArrayExceptStrings.notImplementedType );
                    }
                }
            }
        }
        /// <summary>
        /// Create from another array of elements of the same type
        /// </summary>
        /// <param name="inputArray">An object of type <see cref="IArray{T}"/>,
        /// possibly representing a multidimensional array.</param>
        private unsafe void CreateFromIArray(IArray<float> inputArray)
        {
            // Inputs of rank 0, 1 or 2 use the 2-D copy and then keep the source rank in numdim;
            // higher ranks fall back to the general copy.
            if( inputArray.NumDim <= 2 )
            {
                float* pxx;
                int n1 = inputArray.size0;
                int n2 = inputArray.size1;
                MemoryBlock testsho = new MemoryBlock( SizeInit2D( n1, n2 ) );
                this.shomem = testsho;
                pxx = testsho.MemoryPtr();
                memPtr = pxx;
                if( !hasZeroSize )
                {
                    SetArrayValsSameType( pxx, inputArray, n1, n2 );
                }
                numdim = inputArray.NumDim;
            }
            else
            {
                CreateFromArray( inputArray );
            }
        }
        /// <summary>
        /// Create from another array of elements of the same type
        /// </summary>
        /// <param name="inputArray">An object of type <see cref="DenseSingleArray"/>,
        /// possibly representing a multidimensional array.</param>
        private unsafe void CreateFromArrayImpl( DenseSingleArray inputArray )
        {
            // Takes over every layout field of a fresh deep copy so this array owns separate
            // storage with stride-1 layout rather than sharing the input's memory.
            DenseSingleArray cpy = (DenseSingleArray)inputArray.CopyDeep();
            shomem = cpy.shomem;
            memPtr = cpy.memPtr;
            offset = cpy.offset;
            sizedim0 = cpy.sizedim0;
            sizedim1 = cpy.sizedim1;
            stride0 = cpy.stride0;
            stride1 = cpy.stride1;
            minidx0 = cpy.minidx0;
            minidx1 = cpy.minidx1;
            step0 = cpy.step0;
            step1 = cpy.step1;
            len = cpy.len;
            numdim = cpy.numdim;
            MultiDimData = cpy.MultiDimData;
            isVector = cpy.isVector;
        }
        #endregion

        #region Strong typed array methods
        /// <summary>
        /// Transposes a matrix.  The result is another array that is deep copied.
        /// </summary>
        public virtual unsafe IArray<float> TransposeDeep()
        {
            DenseSingleArray ret;
            // With unit column stride a deep copy is made first and then viewed transposed;
            // otherwise the transposed view is built over the shared memory and then deepened,
            // which avoids copying twice.
            if( stride1 == 1 )
            {
                ret = (DenseSingleArray)CopyDeep();
                Transpose( ret );
            }
            else
            {
                ret = new DenseSingleArray();
                ret.shomem = shomem;
                ret.memPtr = memPtr;
                Transpose( ret );
                DeepenStorage( ret );
            }
            return ret;
        }
        /// <summary>
        /// Transposes a matrix.  The result is another array that shares the same underlying vector.
        /// </summary>
        public virtual IArray<float> Transposed
        {
            get
            {
                return this.Transpose();
            }
        }
        /// <summary>
        /// Transposes a matrix.  The result is another array that shares the same underlying vector.
        /// </summary>
        public virtual unsafe IArray<float> Transpose()
        {
            // The result shares shomem and memPtr with this array, so writes through either are
            // visible in both.
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            Transpose( ret );
            return ret;
        }
        /// <summary>
        /// Returns a stride-1 copy even if the array is a lazy transposed view
        /// </summary>
        public virtual IArray<float> CopyDeep()
        {
            DenseSingleArray ret;
            // Arrays of rank 2 or less are rebuilt from the two dimension sizes, so numdim is
            // restored afterwards to keep a vector a vector.
            if( numdim <= 2 )
            {
                ret = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ret = new DenseSingleArray( Size );
            }
            this.CopyDeep( ret );

            ret.numdim = numdim;
            return ret;
        }
        /// <summary>
        /// Returns a shares core to the original array
        /// </summary>
        public virtual unsafe IArray<float> CopyShallow()
        {
            // Shares the memory block; only the view description is copied.
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            CopyShallow( ret );

            ret.numdim = numdim;
            return ret;
        }

        public virtual void CopyTo( IArray<float> destArray )
        {
            base.CopyTo( destArray as DenseSingleArray );
        }

        /// <summary>
        /// Ensures that the underlying memory is deep copied if lazy copy has taken place.
        /// </summary>
        public virtual void Deepen()
        {
            DeepenStorage( this );
        }
        /// <summary>
        /// Adds a constant value to all the elements of a matrix.
        /// </summary>
        /// <param name="value">The value to add.</param>
        public virtual INumArray<float> Add( float value )
        {
            return this.AddScalarImpl( value );
        }
        /// <summary>
        /// Adds the two matrices together elementwise.
        /// </summary>
        /// <param name="arr">
        /// The matrix to add.
        /// </param>
        public virtual INumArray<float> Add( INumArray<float> arr )
        {
            return this.AddImpl( arr );

        }
        /// <summary>
        /// Subtracts a value from all the elements of a matrix.
        /// </summary>
        /// <param name="value">The value to subtract.</param>
        public virtual INumArray<float> Subtract( float value )
        {
            return this.SubtractScalarImpl( value );
        }
        /// <summary>
        /// Subtracts the two matrices elementwise.
        /// </summary>
        /// <param name="arr">
        /// The matrix to subtract.
        /// </param>
        public virtual INumArray<float> Subtract( INumArray<float> arr )
        {
            return this.SubtractImpl( arr );

        }
        /// <summary>
        /// Multiplies all elements of a matrix by a constant value.
        /// </summary>
        /// <param name="value">The value to multiply.</param>
        public virtual INumArray<float> Multiply( float value )
        {
            return this.MultiplyScalarImpl( value );
        }
        /// <summary>
        /// Multiplies two matrices.
        /// </summary>
        /// <param name="arr">
        /// The <paramref name="arr"/> matrix is used
        /// as the right multiplicand of the product using the
        /// standard rules of matrix multiplication.
        /// (<see href="http://en.wikipedia.org/wiki/Matrix_multiplication#Definition" />).
        /// </param>
        /// <exception cref="ArgumentException">
        /// <list type="bullet">
        ///     <listheader>
        ///     <term>Exception type</term><description>Condition</description>
        ///     </listheader>
        ///     <item><term>ArgumentException</term><description>if the size of the first input has size[1] not equal to
        ///     the size[0] of the second input.</description></item>
        /// </list>
        /// </exception>
        public virtual INumArray<float> Multiply( INumArray<float> arr )
        {
            return this.op_Multiply( arr );
        }
        /// <summary>
        /// Compute <c>this</c> = <paramref name="alpha"/> op( <paramref name="a"/>) op( <paramref name="b"/>)
        ///   + <paramref name="beta"/> <c>this</c>
        /// </summary>
        /// <param name="alpha">The scaling factor for the matrix product</param>
        /// <param name="a">The first matrix in the product</param>
        /// <param name="transa">If true, use Transpose(<paramref name="a"/>) in the product</param>
        /// <param name="b">The second matrix in the product</param>
        /// <param name="transb">If true, use Transpose(<paramref name="b"/>) in the product</param>
        /// <param name="beta">scaling factor for <c>this</c> matrix</param>
        /// <exception cref="ArgumentException">
        /// <list type="bullet">
        ///     <listheader>
        ///     <term>Exception type</term><description>Condition</description>
        ///     </listheader>
        ///     <item><term>ArgumentException</term><description>if the matrix size for the product does not match the
        ///     size of <c>this</c></description></item>
        ///     <item><term>ArgumentException</term><description>if any given matrix is not 2-dimensional (Rank != 2
        ///     or Ndim != 2)</description></item>
        /// </list>
        /// </exception>
        /// <remarks>
        /// <para>
        /// If an exception is thrown, no result is computed.
        /// </para>
        /// <para>
        /// The arguments <paramref name="transa"/> and <paramref name="transb"/> have been added
        /// to allow transposes of the arrays to be taken without a possibly large data copy.
        /// </para>
        /// <para>
        /// The method computes the result element by element without using MKL unless fast math is enabled
        /// in ArrayInternalSettings. In the other case, MKL is used.
        /// </para>
        /// </remarks>
        public virtual void MultiplyInto( float alpha, INumArray<float> a, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool transa, INumArray<float> b, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool transb, float beta )
        {
            MultIntoImpl( alpha, a, transa, b, transb, beta, ArrayInternalSettings.GetFastMathEnabled() );
        }


        /// <summary>
        /// Computes <paramref name="a"/> &lt;dot&gt; <paramref name="b"/> into <c>this</c>
        /// </summary>
        /// <param name="a">The multiplicand matrix</param>
        /// <param name="b">The multiplier matrix</param>
        /// <exception cref="ArgumentException">
        /// <list type="bullet">
        ///     <listheader>
        ///     <term>Exception type</term><description>Condition</description>
        ///     </listheader>
        ///     <item><term>ArgumentException</term><description>if the matrix size for the product does not match the
        ///     size of <c>this</c></description></item>
        ///     <item><term>ArgumentException</term><description>if any given matrix is not 2-dimensional (Rank != 2
        ///     or Ndim != 2)</description></item>
        /// </list>
        /// </exception>
        /// <remarks>
        /// <para>
        /// If an exception is thrown, no result is computed.
        /// </para>
        /// <para>
        /// The method computes the result element by element without using MKL unless fast math is enabled
        /// in ArrayInternalSettings. In the other case, MKL is used.
        /// </para>
        /// </remarks>
        public virtual void MultiplyInto( INumArray<float> a, INumArray<float> b )
        {
            MultIntoImpl( 1.0f, a, false, b, false, 0.0f, ArrayInternalSettings.GetFastMathEnabled() );
        }

        /// <summary>
        /// Computes the product of this matrix and its transpose, taking advantage
        /// of special structure.
        /// </summary>
        /// <param name="transFirst"><c>true</c> if the product to be calculated is <c>Transpose(this) *
        /// this</c>.  <c>false</c> if the product to be calculated is <c>this*Transpose(this)</c>.
        /// </param>
        public virtual INumArray<float> MultiplyTranspose( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool transFirst )
        {
            // Managed fallback multiplies by a transposed view, which shares storage, so no copy
            // of this array is made.
            this.CheckDim();
            if( ArrayInternalSettings.GetFastMathEnabled() )
            {
                return MultTransMKL( this, transFirst );
            }
            else
            {
                DenseSingleArray transThis = (DenseSingleArray)this.Transpose();

                DenseSingleArray result;
                if( transFirst )
                {
                    result = MultImpl( transThis, this );
                }
                else
                {
                    result = MultImpl( this, transThis );
                }

                return result;
            }
        }

        /// <summary>
        /// Performs an element-wise product between current and the specified arrays.
        /// </summary>
        /// <param name="otherArray">An array of the same dimension as the current array.
        /// </param>
        /// <returns>A new array containing the result of element-wise product.
        /// </returns>
        public virtual INumArray<float> ElementMultiply( INumArray<float> otherArray )
        {
            return this.ElementMultiplyImpl( otherArray );
        }

        /// <summary>
        /// Performs an element-wise division of the current by the specified array.
        /// </summary>
        /// <param name="otherArray">An array of the same dimension as the current array.
        /// </param>
        /// <returns>A new array containing the result of element-wise division.
        /// </returns>
        public virtual INumArray<float> ElementDivide( INumArray<float> otherArray )
        {
            return this.ElementDivideImpl( otherArray );
        }

        /// <summary>
        /// Performs an element-wise sum between the current array and an input array where the input array need not be
        /// the same size.
        /// </summary>
        /// <param name="otherArray">An array of arbitrary dimensions where for each dimension, the size is either 1 or
        /// is matching the size of the current array at the corresponding dimension.
        /// </param>
        /// <returns>A new array containing the elementwise sum result.
        /// </returns>
        public virtual INumArray<float> AddBroadcast( INumArray<float> otherArray )
        {
            return this.AddBroadcastImpl( otherArray );
        }

        /// <summary>
        /// Performs an element-wise subtraction between the current array and an input array where the input array need
        /// not be the same size.
        /// </summary>
        /// <param name="otherArray">An array of arbitrary dimensions where for each dimension, the size is either 1 or
        /// is matching the size of the current array at the corresponding dimension.
        /// </param>
        /// <returns>A new array containing the elementwise subtraction result.
        /// </returns>
        public virtual INumArray<float> SubtractBroadcast( INumArray<float> otherArray )
        {
            return this.SubtractBroadcastImpl( otherArray );
        }

        /// <summary>
        /// Performs an element-wise multiplication between the current array and an input array where the input array
        /// need not be the same size.
        /// </summary>
        /// <param name="otherArray">An array of arbitrary dimensions where for each dimension, the size is either 1 or
        /// is matching the size of the current array at the corresponding dimension.
        /// </param>
        /// <returns>A new array containing the elementwise multiplication result.
        /// </returns>
        public virtual INumArray<float> ElementMultiplyBroadcast( INumArray<float> otherArray )
        {
            return this.ElementMultiplyBroadcastImpl( otherArray );
        }

        /// <summary>
        /// Performs an element-wise division between the current array and an input array where the input array need not be
        /// the same size.
        /// </summary>
        /// <param name="otherArray">An array of arbitrary dimensions where for each dimension, the size is either 1 or
        /// is matching the size of the current array at the corresponding dimension.
        /// </param>
        /// <returns>A new array containing the elementwise division result.
        /// </returns>
        public virtual INumArray<float> ElementDivideBroadcast( INumArray<float> otherArray )
        {
            return this.ElementDivideBroadcastImpl( otherArray );
        }
        #endregion

        #region Element-wise operators
        #region INumArray Members

        [System.Runtime.CompilerServices.SpecialName]
        internal DenseSingleArray op_Addition( INumArray<float> otherArray )
        {
            return this.AddImpl( otherArray );
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal DenseSingleArray op_Subtraction( INumArray<float> otherArray )
        {
            return this.SubtractImpl( otherArray );
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal DenseSingleArray op_Multiply( INumArray<float> otherArray )
        {
            // Only 1-D and 2-D operands are accepted; a sparse right operand is handed to the
            // sparse type's own dense-times-sparse routine.
            this.CheckDim();
            if( ( otherArray ).NumDim > 2 )
            {
                throw new System.NotImplementedException( ArrayExceptStrings.notSupportedMultiDim );
            }

            IMelvaraInternalsSparse<float> os = otherArray as IMelvaraInternalsSparse<float>;
            if( null != os )
            {
                return ( (DenseSingleArray)os.RDenseMult( this ) ); // operator overloading of sparse array entails changing the multiplication
            }

            // Dispatches to the managed or MKL routine selected by EnableFastMath.
            return MultiplyProc( this, otherArray );
        }

        #endregion
        #endregion

        #region implementing methods

        /// <summary>
        /// Shapes must match exactly; a dense right operand uses the pointer routine, any other 2-D
        /// operand the generic interface routine, and a non-dense N-D operand is rejected.
        /// </summary>
        private unsafe DenseSingleArray ElementMultiplyImpl( INumArray<float> otherArray )
        {
            this.CheckSameSize( otherArray );

            DenseSingleArray ourNewArray;
            DenseSingleArray ot = otherArray as DenseSingleArray;
            // The result always has fresh storage with the same shape as this array, whatever the
            // operand's layout.
            if( numdim <= 2 )
            {
                ourNewArray = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ourNewArray = new DenseSingleArray( Size );
            }

            if( null != ot )
            {
                ElementMultiplyFast( memPtr, ot, ot.memPtr, ourNewArray, ourNewArray.memPtr);
            }
            else if( numdim <= 2 )
            {
                ElementMultiplySlow( memPtr, otherArray, ourNewArray, ourNewArray.memPtr);
            }
            else
            {
                throw new System.ArgumentException( ArrayExceptStrings.invalidType );
            }
            return ourNewArray;
        }

        private unsafe DenseSingleArray ElementDivideImpl( INumArray<float> otherArray )
        {
            this.CheckSameSize( otherArray );

            DenseSingleArray ourNewArray;
            DenseSingleArray ot = otherArray as DenseSingleArray;
            if( numdim <= 2 )
            {
                ourNewArray = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ourNewArray = new DenseSingleArray( Size );
            }

            if( null != ot )
            {
                ElementDivideFast( memPtr, ot, ot.memPtr, ourNewArray, ourNewArray.memPtr);
            }
            else if( numdim <= 2 )
            {
                ElementDivideSlow( memPtr, otherArray, ourNewArray, ourNewArray.memPtr);
            }
            else
            {
                throw new System.ArgumentException( ArrayExceptStrings.invalidType );
            }
            return ourNewArray;
        }

        private unsafe DenseSingleArray AddImpl( INumArray<float> otherArray )
        {
            this.CheckSameSize( otherArray );

            DenseSingleArray ourNewArray;
            DenseSingleArray ot = otherArray as DenseSingleArray;
            if( numdim <= 2 )
            {
                ourNewArray = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ourNewArray = new DenseSingleArray( Size );
            }

            if( null != ot )
            {
                AddFast( memPtr, ot, ot.memPtr, ourNewArray, ourNewArray.memPtr);
            }
            else if( numdim <= 2 )
            {
                AddSlow( memPtr, otherArray, ourNewArray, ourNewArray.memPtr);
            }
            else
            {
                throw new System.ArgumentException( ArrayExceptStrings.invalidType );
            }
            return ourNewArray;
        }

        private unsafe DenseSingleArray SubtractImpl( INumArray<float> otherArray )
        {
            this.CheckSameSize( otherArray );

            DenseSingleArray ourNewArray;
            DenseSingleArray ot = otherArray as DenseSingleArray;
            if( numdim <= 2 )
            {
                ourNewArray = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ourNewArray = new DenseSingleArray( Size );
            }

            if( null != ot )
            {
                SubtractFast( memPtr, ot, ot.memPtr, ourNewArray, ourNewArray.memPtr);
            }
            else if( numdim <= 2 )
            {
                SubtractSlow( memPtr, otherArray, ourNewArray, ourNewArray.memPtr);
            }
            else
            {
                throw new System.ArgumentException( ArrayExceptStrings.invalidType );
            }
            return ourNewArray;
        }

        /// <summary>
        /// Scalar operations always allocate a new array of this array's shape; the in-place
        /// variants below write into this array's storage instead.
        /// </summary>
        private unsafe DenseSingleArray AddScalarImpl( float value )
        {
            DenseSingleArray ourNewArray;
            if( numdim <= 2 )
            {
                ourNewArray = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ourNewArray = new DenseSingleArray( Size );
            }

            AddScalar( memPtr, value, ourNewArray, ourNewArray.memPtr);
            return ourNewArray;
        }

        private unsafe DenseSingleArray SubtractScalarImpl( float value )
        {
            DenseSingleArray ourNewArray;
            if( numdim <= 2 )
            {
                ourNewArray = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ourNewArray = new DenseSingleArray( Size );
            }

            SubtractScalar( memPtr, value, ourNewArray, ourNewArray.memPtr);
            return ourNewArray;
        }

        private unsafe DenseSingleArray MultiplyScalarImpl( float value )
        {
            DenseSingleArray ourNewArray;
            if( numdim <= 2 )
            {
                ourNewArray = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ourNewArray = new DenseSingleArray( Size );
            }

            MultiplyScalar( memPtr, value, ourNewArray, ourNewArray.memPtr);
            return ourNewArray;
        }

        private unsafe DenseSingleArray DivideScalarImpl( float value )
        {
            DenseSingleArray ourNewArray;
            if( numdim <= 2 )
            {
                ourNewArray = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ourNewArray = new DenseSingleArray( Size );
            }

            DivideScalar( memPtr, value, ourNewArray, ourNewArray.memPtr);
            return ourNewArray;
        }

        private unsafe DenseSingleArray RSubtractImpl( float value )
        {
            DenseSingleArray ourNewArray;
            if( numdim <= 2 )
            {
                ourNewArray = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ourNewArray = new DenseSingleArray( Size );
            }

            RSubtractScalar( memPtr, value, ourNewArray, ourNewArray.memPtr);
            return ourNewArray;
        }

        private unsafe DenseSingleArray RDivideImpl( float value )
        {
            DenseSingleArray ourNewArray;
            if( numdim <= 2 )
            {
                ourNewArray = new DenseSingleArray( sizedim0, sizedim1 );
            }
            else
            {
                ourNewArray = new DenseSingleArray( Size );
            }

            RDivideScalar( memPtr, value, ourNewArray, ourNewArray.memPtr);
            return ourNewArray;
        }

        /// <summary>
        /// In-place update of this array's storage; any views sharing that memory see the change.
        /// </summary>
        private unsafe void PlusEqualsImpl( INumArray<float> otherArray )
        {
            this.CheckSameSize( otherArray );

            DenseSingleArray ot = otherArray as DenseSingleArray;
            if( null != ot )
            {
                AddInPlaceFast( memPtr, ot, ot.memPtr);
            }
            else if( numdim <= 2 )
            {
                AddInPlaceSlow( memPtr, otherArray);
            }
            else
            {
                throw new System.ArgumentException( ArrayExceptStrings.invalidType );
            }
        }

        private unsafe void MinusEqualsImpl( INumArray<float> otherArray )
        {
            this.CheckSameSize( otherArray );

            DenseSingleArray ot = otherArray as DenseSingleArray;
            if( null != ot )
            {
                SubtractInPlaceFast( memPtr, ot, ot.memPtr);
            }
            else if( numdim <= 2 )
            {
                SubtractInPlaceSlow( memPtr, otherArray);
            }
            else
            {
                throw new System.ArgumentException( ArrayExceptStrings.invalidType );
            }
        }

        private unsafe void PlusEqualsScalarImpl( float value )
        {
            AddScalarInPlace( memPtr, value);
        }

        private unsafe void MinusEqualsScalarImpl( float value )
        {
            SubtractScalarInPlace( memPtr, value);
        }

        private unsafe void TimesEqualsScalarImpl( float value )
        {
            MultiplyScalarInPlace( memPtr, value);
        }

        private unsafe void DivEqualsScalarImpl( float value )
        {
            DivideScalarInPlace( memPtr, value);
        }

        private unsafe DenseSingleArray AddBroadcastImpl( INumArray<float> otherArray )
        {
            DenseSingleArray ret;
            DenseSingleArray hisArray = otherArray as DenseSingleArray;
            int n1 = 0, n2 = 0;
            int[] bsize;
            int[] asize, bsizev;
            bool  broadcast = false;

            // FAST  HALF
            if( ( numdim <= 2 ) && ( ( otherArray ).NumDim <= 2 ) )
            {
                this.GetBroadcastSize( otherArray, ref n1, ref n2 );
                ret = new DenseSingleArray( n1, n2 );
                if( !ret.hasZeroSize )
                { 
                    if( hisArray != null )
                    {
                        BroadcastAdd( memPtr, hisArray, hisArray.memPtr, ret, ret.memPtr, n1, n2 );
                    }
                    else
                    {
                        BroadcastAddSlow( memPtr, otherArray, ret, ret.memPtr, n1, n2 );
                    }
                }
                return ret;
            }
            // The N-D branch needs direct memory access, so the other operand must be a dense
            // single array.
            if( null == hisArray )
            {
                throw new System.ArgumentException( ArrayExceptStrings.invalidType );
            }

            // SLOW  HALF
            asize = this.Size;
            bsize = hisArray.Size;

            // When the flag comes back set, the empty result shaped bsizev is returned without
            // computing any elements.
            bsizev = GetBroadcastSizeMultid( asize, hisArray, bsize, ref broadcast );
            ret = new DenseSingleArray( bsizev );
            if( broadcast )
            {
                return ret;
            }

            // The N-D path expects the result to carry multi-dimensional metadata; this only
            // checks that in debug builds.
            byte broadcasted = ( ret.MultiDimData != null ) ? (byte)1 : (byte)0;
            System.Diagnostics.Debug.Assert( broadcasted != 0 );

            Module1.BroadcastAddMultiDim( this, memPtr, asize, hisArray, hisArray.memPtr, bsize, ret, ret.memPtr, bsizev );
            return ret;
        }

        private unsafe DenseSingleArray SubtractBroadcastImpl( INumArray<float> otherArray )
        {
            DenseSingleArray ret;
            DenseSingleArray hisArray = otherArray as DenseSingleArray;
            int n1 = 0, n2 = 0;
            int[] bsize;
            int[] asize, bsizev;
            bool  broadcast = false;

            // Same split as AddBroadcastImpl: 2-D operands take the direct path, N-D ones require
            // a dense operand.
            if( ( numdim <= 2 ) && ( ( otherArray ).NumDim <= 2 ) )
            {
                this.GetBroadcastSize( otherArray, ref n1, ref n2 );
                ret = new DenseSingleArray( n1, n2 );
                if( !ret.hasZeroSize )
                { 
                    if( hisArray != null )
                    {
                        BroadcastSubtract( memPtr, hisArray, hisArray.memPtr, ret, ret.memPtr, n1, n2 );
                    }
                    else
                    {
                        BroadcastSubtractSlow( memPtr, otherArray, ret, ret.memPtr, n1, n2 );
                    }
                }
                return ret;
            }
            if( null == hisArray )
            {
                throw new System.ArgumentException( ArrayExceptStrings.invalidType );
            }

            // SLOW  HALF
            asize = this.Size;
            bsize = hisArray.Size;

            bsizev = GetBroadcastSizeMultid( asize, hisArray, bsize, ref broadcast );
            ret = new DenseSingleArray( bsizev );
            if( broadcast )
            {
                return ret;
            }

            byte broadcasted = ( ret.MultiDimData != null ) ? (byte)1 : (byte)0;
            System.Diagnostics.Debug.Assert( broadcasted != 0 );

            Module1.BroadcastSubtractMultiDim( this, memPtr, asize, hisArray, hisArray.memPtr, bsize, ret, ret.memPtr, bsizev );
            return ret;
        }

        private unsafe DenseSingleArray ElementMultiplyBroadcastImpl( INumArray<float> otherArray )
        {
            DenseSingleArray ret;
            DenseSingleArray hisArray = otherArray as DenseSingleArray;
            int n1 = 0, n2 = 0;
            int[] bsize;
            int[] asize, bsizev;
            bool  broadcast = false;

            // FAST  HALF
            if( ( numdim <= 2 ) && ( ( otherArray ).NumDim <= 2 ) )
            {
                this.GetBroadcastSize( otherArray, ref n1, ref n2 );
                ret = new DenseSingleArray( n1, n2 );
                if( !ret.hasZeroSize)
                { 
                    if( hisArray != null )
                    {
                        BroadcastMultiply( memPtr, hisArray, hisArray.memPtr, ret, ret.memPtr, n1, n2 );
                    }
                    else
                    {
                        BroadcastMultiplySlow( memPtr, otherArray, ret, ret.memPtr, n1, n2 );
                    }
                }
                return ret;
            }
            else if( null == hisArray )
            {
                throw new System.ArgumentException( ArrayExceptStrings.invalidType );
            }

            // SLOW  HALF
            asize = this.Size;
            bsize = hisArray.Size;

            bsizev = GetBroadcastSizeMultid( asize, hisArray, bsize, ref broadcast );
            ret = new DenseSingleArray( bsizev );
            if( broadcast )
            {
                return ret;
            }

            byte broadcasted = ( ret.MultiDimData != null ) ? (byte)1 : (byte)0;
            System.Diagnostics.Debug.Assert( broadcasted != 0 );

            Module1.BroadcastMultiplyMultiDim( this, memPtr, asize, hisArray, hisArray.memPtr, bsize, ret, ret.memPtr, bsizev );
            return ret;
        }

        private unsafe DenseSingleArray ElementDivideBroadcastImpl( INumArray<float> otherArray )
        {
            DenseSingleArray ret;
            DenseSingleArray hisArray = otherArray as DenseSingleArray;
            int n1 = 0, n2 = 0;
            int[] bsize;
            int[] asize, bsizev;
            bool  broadcast = false;

            // FAST  HALF
            if( ( numdim <= 2 ) && ( ( otherArray ).NumDim <= 2 ) )
            {
                this.GetBroadcastSize( otherArray, ref n1, ref n2 );
                ret = new DenseSingleArray( n1, n2 );
                if( !ret.hasZeroSize )
                { 
                    if( hisArray != null )
                    {
                        BroadcastDivide( memPtr, hisArray, hisArray.memPtr, ret, ret.memPtr, n1, n2 );
                    }
                    else
                    {
                        BroadcastDivideSlow( memPtr, otherArray, ret, ret.memPtr, n1, n2 );
                    }
                }
                return ret;
            }
            if( null == hisArray )
            {
                throw new System.ArgumentException( ArrayExceptStrings.invalidType );
            }

            // SLOW  HALF
            asize = this.Size;
            bsize = hisArray.Size;

            bsizev = GetBroadcastSizeMultid( asize, hisArray, bsize, ref broadcast );
            ret = new DenseSingleArray( bsizev );
            if( broadcast )
            {
                return ret;
            }

            byte broadcasted = ( ret.MultiDimData != null ) ? (byte)1 : (byte)0;
            System.Diagnostics.Debug.Assert( broadcasted != 0 );

            Module1.BroadcastDivideMultiDim( this, memPtr, asize, hisArray, hisArray.memPtr, bsize, ret, ret.memPtr, bsizev );
            return ret;
        }

        /// <summary>
        /// Managed matrix product. Checks rank and inner dimension, then picks a kernel by the
        /// operands' memory layout; results are zero-filled before accumulation.
        /// </summary>
        private static DenseSingleArray MultImpl( DenseSingleArray a, INumArray<float> b )
        {
            if( ( a ).NumDim > 2 )
            {
                throw new System.NotImplementedException( ArrayExceptStrings.notSupportedMultiDim );
            }
            if( ( b ).NumDim > 2 )
            {
                throw new System.NotImplementedException( ArrayExceptStrings.notSupportedMultiDim );
            }


            if( a.sizedim1 != ( b ).size0 )
            {
                throw new System.ArgumentException( ArrayExceptStrings.arrMultMismatch );
            }

            DenseSingleArray realA2;
            int thirdDim;

            int size0 = a.sizedim0;
            thirdDim = (b).size1;
            realA2 = b as DenseSingleArray;
            // When either outer dimension is zero the zero-filled size0 x thirdDim result is
            // returned without a kernel call.
            if( size0 != 0 && thirdDim != 0 )
            {
                if( null != realA2 )
                {
                    // Row-major left operand with column-major right operand: both inner loops run
                    // along unit stride.
                    if( a.stride1 == 1 && realA2.stride0 == 1 )
                    {
                        DenseSingleArray result = new DenseSingleArray( size0, thirdDim, true );
                        a.MultFastOverK( realA2, result );
                        return result;
                    }
                    else if( realA2.stride1 == 1 )
                    {
                        DenseSingleArray result = new DenseSingleArray( size0, thirdDim, true );
                        a.MultFastOverM( realA2, result );
                        return result;
                    }
                    else if( a.stride0 == 1 )
                    {
                        DenseSingleArray result = new DenseSingleArray( thirdDim, size0, true );
                        result = result.Transpose() as DenseSingleArray;
                        a.MultFastOverN( realA2, result );
                        return result;
                    }
                }
                {
                    // Fallback for non-dense right operands or layouts matched above; also writes
                    // into a column-major result.
                    DenseSingleArray result = new DenseSingleArray( thirdDim, size0, true );
                    result = result.Transpose() as DenseSingleArray;
                    a.MultSlow( b, result );
                    return result;
                }
            }
            else
            {
                return new DenseSingleArray( size0, thirdDim, true );
            }
        }

        private static DenseSingleArray MultTransSlow( DenseSingleArray arr, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool transFirst )
        {
            DenseSingleArray transAArray = (DenseSingleArray)arr.Transpose();
            if( transFirst )
            {
                return MultImpl( transAArray, arr );
            }
            else
            {
                return MultImpl( arr, transAArray );
            }
        }

        /// <summary>
        /// Managed form of this = alpha*op(a)*op(b) + beta*this: scale this first, then add the
        /// scaled product; alpha 0 leaves only the beta scaling.
        /// </summary>
        private void MultIntoSlow( float alpha, INumArray<float> a, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool transa, INumArray<float> b, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool transb, float beta, int m, int n, int k )
        {
            // beta 1 skips the scaling; beta 0 still goes through TimesEquals, so existing values
            // are multiplied rather than ignored.
            if( beta != 1.0 )
            {
                TimesEquals( beta );
            }
            if( alpha != 0.0 )
            {
                // cast operands
                if( transa )
                {
                    // Transposes are views, so no element data is copied here.
                    a = a.Transpose() as INumArray<float>;
                }
                if( transb )
                {
                    b = b.Transpose() as INumArray<float>;
                }
                DenseSingleArray realA = (a) as DenseSingleArray;
                if( null == realA )
                {
                    // MultImpl needs a dense left operand, so other array types are copied into
                    // one.
                    realA = new DenseSingleArray( a );
                }

                // multiply into product;
                DenseSingleArray product = MultImpl( realA, b );

                // scale if needed
                if( alpha != 1.0 )
                {
                    product.TimesEquals( alpha );
                }

                // ourselves
                this.PlusEquals( product );

            }
        }

        /// <summary>
        /// Derives m, n, k from the flags, e.g. a 3x4 with transa gives m=4 and k=3, so b must then
        /// have 3 rows (or 3 columns if transb); this array must be at least m x n.
        /// </summary>
        private void MultIntoImpl( float alpha, INumArray<float> a, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool transa, INumArray<float> b, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool transb, float beta, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool fastMath )
        {
            int k, m, n;
            if( ( a ).NumDim <= 2 && ( b ).NumDim <= 2 && numdim <= 2 )
            {
                if( transa )
                {
                    m = ( a ).size1;
                    k = ( a ).size0;
                }
                else
                {
                    m = ( a ).size0;
                    k = ( a ).size1;
                }
                if( transb )
                {
                    n = ( b ).size0;
                    if( k != ( b ).size1 )
                    {
                        throw new System.ArgumentException( ArrayExceptStrings.arrMultMismatch );
                    }
                }
                else
                {
                    n = ( b ).size1;
                    if( k != ( b ).size0 )
                    {
                        throw new System.ArgumentException( ArrayExceptStrings.arrMultMismatch );
                    }
                }

                // Only a lower bound is checked; a target larger than m x n is accepted.
                if( sizedim0 < m )
                {
                    throw new System.ArgumentException( ArrayExceptStrings.tooSmallRows );
                }
                if( sizedim1 < n )
                {
                    throw new System.ArgumentException( ArrayExceptStrings.tooSmallCols );
                }

                // Check if I have to use the other
                if( fastMath )
                {
                    MultIntoMKL( alpha, a, transa, b, transb, beta, this, m, n, k );
                }
                else
                {
                    MultIntoSlow( alpha, a, transa, b, transb, beta, m, n, k );
                }
            }
            else
            {
                throw new System.NotImplementedException( ArrayExceptStrings.notSupportedMultiDim );
            }
        }

        /// <summary>
        /// Subtracts each element of a matrix from a value.
        /// </summary>
        public virtual INumArray<float> RSubtract( float value )
        {
            return this.RSubtractImpl( value );
        }
        public virtual INumArray<float> RDivide( float value )
        {
            return this.RDivideImpl( value );
        }
        /// <summary>
        /// Divides all the elements of a matrix by a value.
        /// </summary>
        /// <param name="value">The value to use as divisor.</param>
        public virtual INumArray<float> Divide( float value )
        {
            return this.DivideScalarImpl( value );
        }
        /// <summary>
        /// Performs elementwise addition of corresponding components of two matrices.
        /// </summary>
        /// <param name="otherArray">
        /// A matrix with the same dimensions as the current matrix.
        /// </param>
        /// <exception cref="ArgumentException">
        /// Both matrices are of different dimensions.
        /// </exception>
        public virtual void PlusEquals( INumArray<float> otherArray )
        {
            this.PlusEqualsImpl( otherArray );
        }
        public virtual unsafe void PlusEquals( float value )
        {
            AddScalarInPlace( memPtr, value);
        }
        /// <summary>
        /// Performs elementwise subtraction of corresponding components of two matrices.
        /// </summary>
        /// <param name="otherArray">
        /// A matrix with the same dimensions as the current matrix.
        /// </param>
        /// <exception cref="ArgumentException">
        /// Both matrices are of different dimensions.
        /// </exception>
        public virtual void MinusEquals( INumArray<float> otherArray )
        {
            this.MinusEqualsImpl( otherArray );
        }
        public virtual unsafe void MinusEquals( float value )
        {
            SubtractScalarInPlace( memPtr, value);
        }
        public virtual unsafe void TimesEquals( float value )
        {
            MultiplyScalarInPlace( memPtr, value);
        }
        public virtual unsafe void DivEquals( float value )
        {
            DivideScalarInPlace( memPtr, value);
        }
        #endregion

        #region IArray Members

        public virtual unsafe IArray<float> Squeeze()
        {
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            Squeeze( ret );
            return ret;
        }

        #endregion

        #region IArray<float> Members

        /// <summary>
        /// Deep slice: simple slices are taken as a view and then deepened; slices that need
        /// resizing fall back to index-list gathering.
        /// </summary>
        public virtual unsafe IArray<float> GetSliceDeep( System.Collections.Generic.IList<ISlice> slices )
        {
            bool resize = false, newAxis = false;
            GetSliceState( slices, false, ref resize, ref newAxis );
            if( !resize )
            {
                DenseSingleArray ret = new DenseSingleArray();
                ret.shomem = shomem;
                ret.memPtr = memPtr;
                if( !newAxis )
                {
                    GetSlice( ret, slices );
                }
                else
                {
                    GetSliceNewAxis( ret, slices );
                }
                DeepenStorage( ret );
                return ret;
            }
            // A vector addressed by a single slice is gathered by its index list.
            if( isVector && slices.Count == 1 )
            {
                return this.GetSliceEnum( slices[0].Indices );
            }
            int nd = numdim;
            // Index-list slicing needs one slice per dimension.
            if( slices.Count != nd )
            {
                throw new System.ArgumentException( ArrayExceptStrings.sliceMismatch );
            }
            if( nd == 2 )
            {
                return this.GetSliceEnum( slices[0], slices[1] );
            }
            else
            {
                return this.GetSliceEnum( slices );
            }
        }

        /// <summary>
        /// Create a new array from two-dimensional slices of the current array.
        /// </summary>
        /// <param name="firstRow">
        /// The first row to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row.
        /// </param>
        /// <param name="lastRow">
        /// The last row to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row.
        /// </param>
        /// <param name="stepRow">
        /// The step to use in slicing the current array and creating the new array.
        /// </param>
        /// <param name="firstCol">
        /// The first column to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last column.
        /// </param>
        /// <param name="lastCol">
        /// The last column to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last column.
        /// </param>
        /// <param name="stepCol">
        /// The step to use in slicing the current array and creating the new array.
        /// </param>
        public virtual unsafe IArray<float> GetSliceDeep( int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol )
        {
            this.Check2D();
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            GetSlice( ret, firstRow, lastRow, stepRow, firstCol, lastCol, stepCol );

            DeepenStorage( ret );

            return ret;
        }

        /// <summary>
        /// Create a new array from two-dimensional slices of the current array.
        /// </summary>
        /// <param name="firstRow">
        /// The first row to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row.
        /// </param>
        /// <param name="lastRow">
        /// The last row to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row.
        /// </param>
        /// <param name="firstCol">
        /// The first column to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last column.
        /// </param>
        /// <param name="lastCol">
        /// The last column to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last column.
        /// </param>
        public virtual unsafe IArray<float> GetSliceDeep( int firstRow, int lastRow, int firstCol, int lastCol )
        {
            this.Check2D();
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            GetSlice( ret, firstRow, lastRow, 1, firstCol, lastCol, 1 );

            DeepenStorage( ret );

            return ret;
        }

        /// <summary>
        /// Create a new array from a slice of the current array by indices of a 1-dimensional array.
        /// </summary>
        /// <param name="firstIndex">
        /// The first index to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row or column.
        /// </param>
        /// <param name="lastIndex">
        /// The last index to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row or column.
        /// </param>
        /// <param name="step">
        /// The step to use in slicing the current array and creating the new array.
        /// </param>
        public virtual unsafe IArray<float> GetSliceDeep( int firstIndex, int lastIndex, int step )
        {
            CheckVector();
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            this.GetSlice( ret, firstIndex, lastIndex, step );

            DeepenStorage( ret );

            return ret;
        }

        /// <summary>
        /// Create a new array from a slice of the current array by indices of a 1-dimensional array.
        /// </summary>
        /// <param name="firstIndex">
        /// The first index to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row or column.
        /// </param>
        /// <param name="lastIndex">
        /// The last index to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row or column.
        /// </param>
        public virtual unsafe IArray<float> GetSliceDeep( int firstIndex, int lastIndex )
        {
            CheckVector();
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            this.GetSlice( ret, firstIndex, lastIndex, 1 );

            DeepenStorage( ret );

            return ret;
        }

        /// <summary>
        /// Returns a view sharing this array's memory; writes through it change this array.
        /// </summary>
        public virtual unsafe IArray<float> GetSlice( System.Collections.Generic.IList<ISlice> slices )
        {
            bool resize = false, newAxis = false;
            GetSliceState( slices, true, ref resize, ref newAxis );
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            if( !newAxis )
            {
                GetSlice( ret, slices );
            }
            else
            {
                GetSliceNewAxis( ret, slices );
            }
            return ret;
        }

        /// <summary>
        /// Create a new array from two-dimensional slices of the current array.
        /// </summary>
        /// <param name="firstRow">
        /// The first row to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row.
        /// </param>
        /// <param name="lastRow">
        /// The last row to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row.
        /// </param>
        /// <param name="stepRow">
        /// The step to use in slicing the current array and creating the new array.
        /// </param>
        /// <param name="firstCol">
        /// The first column to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last column.
        /// </param>
        /// <param name="lastCol">
        /// The last column to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last column.
        /// </param>
        /// <param name="stepCol">
        /// The step to use in slicing the current array and creating the new array.
        /// </param>
        public virtual unsafe IArray<float> GetSlice( int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol )
        {
            this.Check2D();
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            this.GetSlice( ret, firstRow, lastRow, stepRow, firstCol, lastCol, stepCol );
            return ret;
        }

        /// <summary>
        /// Create a new array from two-dimensional slices of the current array.
        /// </summary>
        /// <param name="firstRow">
        /// The first row to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row.
        /// </param>
        /// <param name="lastRow">
        /// The last row to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row.
        /// </param>
        /// <param name="firstCol">
        /// The first column to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last column.
        /// </param>
        /// <param name="lastCol">
        /// The last column to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last column.
        /// </param>
        public virtual unsafe IArray<float> GetSlice( int firstRow, int lastRow, int firstCol, int lastCol )
        {
            this.Check2D();
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            this.GetSlice( ret, firstRow, lastRow, 1, firstCol, lastCol, 1 );
            return ret;
        }

        /// <summary>
        /// Create a new array from a slice of the current array by indices of a 1-dimensional array.
        /// </summary>
        /// <param name="firstIndex">
        /// The first index to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row or column.
        /// </param>
        /// <param name="lastIndex">
        /// The last index to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row or column.
        /// </param>
        /// <param name="step">
        /// The step to use in slicing the current array and creating the new array.
        /// </param>
        public virtual unsafe IArray<float> GetSlice( int firstIndex, int lastIndex, int step )
        {
            CheckVector();
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            this.GetSlice( ret, firstIndex, lastIndex, step );
            return ret;
        }

        /// <summary>
        /// Create a new array from a slice of the current array by indices of a 1-dimensional array.
        /// </summary>
        /// <param name="firstIndex">
        /// The first index to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row or column.
        /// </param>
        /// <param name="lastIndex">
        /// The last index to include in the slice. This parameter is a number >= 0 or
        /// a negative number to indicate counting from the last row or column.
        /// </param>
        public virtual unsafe IArray<float> GetSlice( int firstIndex, int lastIndex )
        {
            CheckVector();
            DenseSingleArray ret = new DenseSingleArray();
            ret.shomem = shomem;
            ret.memPtr = memPtr;
            this.GetSlice( ret, firstIndex, lastIndex, 1 );
            return ret;
        }

        #endregion

        /// <summary>
        /// Gathers the listed flat indices into a new vector oriented like this one: a row vector
        /// when size0 is 1, otherwise a column.
        /// </summary>
        private unsafe IArray<float> GetSliceEnum( System.Collections.Generic.IList<int> indices )
        {
            if( indices.Count == 0 )
            {
                throw new System.ArgumentException( "The index list cannot be empty." );
            }
            int i;
            DenseSingleArray ret;
            if( size0 == 1 )
            {
                ret = new DenseSingleArray( 1, indices.Count );
            }
            else
            {
                ret = new DenseSingleArray( indices.Count , 1 );
            }
            for( i = 0; i < indices.Count; ++i )
            {
                float val;
                int j = indices[i];
                long dim0 = len;

                // A negative index counts from the end, e.g. -1 with 5 elements reads index 4;
                // anything still outside 0..len-1 throws.
                if( j < 0 )
                {
                    j += (int)dim0;
                }
                long dim01 = len;
                if( j < 0 || j >= dim01 )
                {
                    throw new System.ArgumentOutOfRangeException( ArrayExceptStrings.invalidIndex );
                }
                val = Get( j, memPtr );
                ret.Set( i, val, ret.memPtr );
            }
            return ret;

        }

        public virtual unsafe IArray<float> GetEntries( System.Collections.Generic.IEnumerable<IArrayEntry> entries )
        {
            // Any entry request on an empty array is reported as out of range.
            bool hasZeroSize = this.hasZeroSize;
            if( !hasZeroSize )
            {
                return new DenseSingleArray( GetEntries( entries, memPtr ) );
            }
            throw new System.ArgumentOutOfRangeException( ArrayExceptStrings.invalidIndex );
        }

        #region IArrayMath members

        public virtual unsafe IArray<float> Diagonal

        {
            get
            {
                CheckDim();
 
                int size0 = sizedim0;
                // A zero dimension yields 0x0; otherwise the diagonal length is the smaller
                // dimension, e.g. 3 for a 3x5 matrix.
                if (size0 != 0)
                {
                    int size1 = sizedim1;
                    if (size1 != 0)
                    {
                        int minDim;
                        if (size0 >= size1)
                        {
                            minDim = size1;
                        }
                        else
                        {
                            minDim = size0;
                        }
                        DenseSingleArray ret = new DenseSingleArray(minDim);
                        GetDiagonal(memPtr, ret, ret.memPtr);
                        return ret;
                    }
                }
                return new DenseSingleArray(0, 0);
            }
            set
            {
                base.Diagonal = value;
            }
        }

        #endregion

        /// <summary>
        /// Converts an IArray to a vector.
        /// </summary>
        /// <remarks>
        /// The elements are laid out in "Fortran order".
        /// </remarks>
        /// <returns>A one dimensional array containing all the elements of the original array.</returns>
        public virtual IArray<float> ToVector()
        {
            DenseSingleArray ret;
            long dim0 = len;
            // The vector constructor takes an int length, so element counts above int.MaxValue are
            // rejected.
            if( dim0 > int.MaxValue )
            {
                throw new System.Exception( "Array too long to convert to vector in 32-bit" );
            }
            ret = new DenseSingleArray( System.Convert.ToInt32( dim0 ) );
            this.Flatten( ret );

            return ret;
        }

        /// <summary>
        /// Copies the index list with the reduced dimension's size set to 1, e.g. dim 1 of {4,6,2}
        /// gives {4,1,2}.
        /// </summary>
        public static int[] GetReducedIndices( int dimToReduce, int[] srcIndices )
        {
            int i;
            int[] reduceArray;

            int count = srcIndices.Length;
            reduceArray = new int[count];

            for( i = 0; i < count; ++i )
            {
                if( i != dimToReduce )
                {
                    reduceArray[i] = srcIndices[i];
                }
                else
                {
                    reduceArray[i] = 1;
                }
            }
            return reduceArray;
        }


        public virtual INumArray<float> Sort( DimOp dim )
        {
            return Sort( dim, null );
        }
        /// <summary>
        /// Sorts a deep copy, so this array is unchanged. For 2-D, DimOne (and DimNum) sorts each
        /// row, DimTwo and any other value sort each column; each row or column is sorted through a
        /// view into the copy.
        /// </summary>
        private unsafe INumArray<float> Sort( DimOp dim, IndicatorMatrix indexArray )
        {
            int d;
            this.CheckDim();
            DenseSingleArray ret = (DenseSingleArray)this.CopyDeep();
            if( numdim == 2 )
            {
                switch( dim )
                {
                    case DimOp.DimNum:
                    case DimOp.DimOne:
                    {
                        int end2 = ret.size1 - 1;
                        int d0 = ret.size0;
                        for( d = 0; d < d0; ++d )
                        {
                            DenseSingleArray roop = (DenseSingleArray)ret.GetSlice( d, d, 0, end2 );
                            if( null == indexArray )
                            {
                                Module1.SortVectorAscending( roop, roop.memPtr );
                            }
                            else
                            {
                                // The index matrix is sliced the same way so its entries track the
                                // permutation of that row.
                                IndicatorMatrix index = (IndicatorMatrix)indexArray.GetSlice( d, d, 0, end2 );
                                Module1.SortVectorAscending( roop, roop.memPtr, index, index.memPtr);
                            }
                        }
                    } break;

                    case DimOp.DimTwo:
                    default:
                    {
                        int end1 = ret.size0 - 1;
                        int d1 = ret.size1;
                        for( d = 0; d < d1; ++d )
                        {
                            DenseSingleArray ncol = (DenseSingleArray)ret.GetSlice( 0, end1, d, d );
                            if( null == indexArray )
                            {
                                Module1.SortVectorAscending( ncol, ncol.memPtr );
                            }
                            else
                            {
                                IndicatorMatrix index = (IndicatorMatrix)indexArray.GetSlice( 0, end1, d, d );
                                Module1.SortVectorAscending( ncol, ncol.memPtr, index, index.memPtr);
                            }
                        }
                        break;
                    }
                }
            }
            else if( dim == DimOp.DimNum || dim == DimOp.DimOne )
            {
                if( null == indexArray )
                {
                    Module1.SortVectorAscending( ret, ret.memPtr );
                }
                else
                {
                    Module1.SortVectorAscending( ret, ret.memPtr, indexArray, indexArray.memPtr);
                }
            }
            return ret;
        }

        /// <summary>
        /// Descending counterpart of Sort with the same dimension rules.
        /// </summary>
        private unsafe INumArray<float> SortDesc( DimOp dim, IndicatorMatrix indexArray )
        {
            int d;
            this.CheckDim();
            DenseSingleArray ret = (DenseSingleArray)this.CopyDeep();
            if( numdim == 2 )
            {
                switch( dim )
                {
                    case DimOp.DimNum:
                    case DimOp.DimOne:
                    {
                        int end2 = ret.size1 - 1;
                        int d0 = ret.size0;
                        for( d = 0; d < d0; ++d )
                        {
                            DenseSingleArray roop = (DenseSingleArray)ret.GetSlice( d, d, 0, end2 );
                            if( null == indexArray )
                            {
                                Module1.SortVectorDescending( roop, roop.memPtr );
                            }
                            else
                            {
                                IndicatorMatrix index = (IndicatorMatrix)indexArray.GetSlice( d, d, 0, end2 );
                                Module1.SortVectorDescending( roop, roop.memPtr, index, index.memPtr);
                            }
                        }
                    } break;

                    case DimOp.DimTwo:
                    default:
                    {
                        int end1 = ret.size0 - 1;
                        int d1 = ret.size1;
                        for( d = 0; d < d1; ++d )
                        {
                            DenseSingleArray ncol = (DenseSingleArray)ret.GetSlice( 0, end1, d, d );
                            if( null == indexArray )
                            {
                                Module1.SortVectorDescending( ncol, ncol.memPtr );
                            }
                            else
                            {
                                IndicatorMatrix index = (IndicatorMatrix)indexArray.GetSlice( 0, end1, d, d );
                                Module1.SortVectorDescending( ncol, ncol.memPtr, index, index.memPtr);
                            }
                        }
                        break;
                    }
                }
            }
            else if( dim == DimOp.DimNum || dim == DimOp.DimOne )
            {
                if( null == indexArray )
                {
                    Module1.SortVectorDescending( ret, ret.memPtr );
                }
                else
                {
                    Module1.SortVectorDescending( ret, ret.memPtr, indexArray, indexArray.memPtr);
                }
            }
            return ret;
        }

        /// <summary>
        /// Sorts all elements in ascending order.
        /// </summary>
        /// <returns>A new vector holding the sorted elements.</returns>
        public virtual unsafe INumArray<float> Sort()
        {
            DenseSingleArray toSort;
            if( isVector )
            {
                toSort = (DenseSingleArray)CopyDeep();
            }
            else
            {
                toSort = (DenseSingleArray)ToVector();
            }
            Module1.SortVectorAscending( toSort, toSort.memPtr );
            return toSort;
        }

        public virtual INumArray<float> SortDesc( DimOp dim )
        {
            return SortDesc( dim, null );
        }
        public virtual unsafe INumArray<float> SortDesc()
        {
            DenseSingleArray toSort;
            if( isVector )
            {
                toSort = (DenseSingleArray)CopyDeep();
            }
            else
            {
                toSort = (DenseSingleArray)ToVector();
            }
            Module1.SortVectorDescending( toSort, toSort.memPtr );
            return toSort;
        }

        public virtual INumArray<float> SortIndex( DimOp dim, out INumArray<int> indexArray )
        {
            // Index matrix has the same 2-D shape as this array and receives the sort permutation.
            IndicatorMatrix index = new IndicatorMatrix( sizedim0, sizedim1);
            indexArray = index;
            return Sort( dim, index );
        }
        public virtual unsafe INumArray<float> SortIndex( out INumArray<int> indexArray )
        {
            DenseSingleArray toSort;
            if( isVector )
            {
                toSort = (DenseSingleArray)CopyDeep();
            }
            else
            {
                toSort = (DenseSingleArray)ToVector();
            }
            // Index vector sized to the element count from the two dimension sizes.
            IndicatorMatrix index = new IndicatorMatrix( sizedim1 * sizedim0);
            Module1.SortVectorAscending( toSort, toSort.memPtr, index, index.memPtr);
            indexArray = index;
            return toSort;
        }

        public virtual INumArray<float> SortDescIndex( DimOp dim, out INumArray<int> indexArray )
        {
            IndicatorMatrix index = new IndicatorMatrix( sizedim0, sizedim1 );
            indexArray = index;
            return SortDesc( dim, index );
        }
        public virtual unsafe INumArray<float> SortDescIndex( out INumArray<int> indexArray )
        {
            DenseSingleArray toSort;
            if( isVector )
            {
                toSort = (DenseSingleArray)CopyDeep();
            }
            else
            {
                toSort = (DenseSingleArray)ToVector();
            }
            IndicatorMatrix index = new IndicatorMatrix( sizedim1 * sizedim0);
            Module1.SortVectorDescending( toSort, toSort.memPtr, index, index.memPtr);
            indexArray = index;
            return toSort;
        }

        #region element-wise ordering

        /// <summary>
        /// Arrays above 2-D use a separate routine; otherwise shapes must match and the result is
        /// an integer indicator matrix, with the routine chosen by the other array's element type.
        /// </summary>
        private IArray<int> ElementLTImpl( IArrayBase arrb )
        {
            if( this.NumDim > 2 )
            {
                return this.CompareLessThanMultiDim( arrb );
            }
            IndicatorMatrix bret;
            INumArray<int> bothR;
            INumArray<float> bothS;
            INumArray<double> bothT;
            int a1 = this.sizedim0;
            int b1 = this.sizedim1;
            if( ( a1 != arrb.size0 ) || ( b1 != arrb.size1 ) )
            {
                throw new System.ArgumentException( ArrayExceptStrings.arrayMismatch );
            }
            bret = new IndicatorMatrix( a1, b1, true );
            bothT = arrb as INumArray<double>;
            if( null != bothT )
            {
                this.CompareLessThan( bothT, bret );
                return bret;
            }
            bothS = arrb as INumArray<float>;
            if( null != bothS )
            {
                this.CompareLessThan( bothS, bret );
                return bret;
            }
            bothR = arrb as INumArray<int>;
            if( null != bothR )
            {
                this.CompareLessThan( bothR, bret );
                return bret;
            }
            // Other element types than double, float and int are rejected.
            throw new System.NotImplementedException( ArrayExceptStrings.notImplementedType );
        }

        private IArray<int> ElementLEImpl( IArrayBase arrb )
        {
            if( this.NumDim > 2 )
            {
                return this.CompareLessOrEqualMultiDim( arrb );
            }
            IndicatorMatrix bret;
            INumArray<int> bothR;
            INumArray<float> bothS;
            INumArray<double> bothT;
            int a1 = this.sizedim0;
            int b1 = this.sizedim1;
            if( ( a1 != arrb.size0 ) || ( b1 != arrb.size1 ) )
            {
                throw new System.ArgumentException( ArrayExceptStrings.arrayMismatch );
            }
            bret = new IndicatorMatrix( a1, b1, true );
            bothT = arrb as INumArray<double>;
            if( null != bothT )
            {
                this.CompareLessOrEqual( bothT, bret );
                return bret;
            }
            bothS = arrb as INumArray<float>;
            if( null != bothS )
            {
                this.CompareLessOrEqual( bothS, bret );
                return bret;
            }
            bothR = arrb as INumArray<int>;
            if( null != bothR )
            {
                this.CompareLessOrEqual( bothR, bret );
                return bret;
            }
            throw new System.NotImplementedException( ArrayExceptStrings.notImplementedType );
        }

        private IArray<int> ElementGTImpl( IArrayBase arrb )
        {
            if( this.NumDim > 2 )
            {
                return this.CompareGreaterThanMultiDim( arrb );
            }
            IndicatorMatrix bret;
            INumArray<int> bothR;
            INumArray<float> bothS;
            INumArray<double> bothT;
            int a1 = this.sizedim0;
            int b1 = this.sizedim1;
            if( ( a1 != arrb.size0 ) || ( b1 != arrb.size1 ) )
            {
                throw new System.ArgumentException( ArrayExceptStrings.arrayMismatch );
            }
            bret = new IndicatorMatrix( a1, b1, true );
            bothT = arrb as INumArray<double>;
            if( null != bothT )
            {
                this.CompareGreaterThan( bothT, bret );
                return bret;
            }
            bothS = arrb as INumArray<float>;
            if( null != bothS )
            {
                this.CompareGreaterThan( bothS, bret );
                return bret;
            }
            bothR = arrb as INumArray<int>;
            if( null != bothR )
            {
                this.CompareGreaterThan( bothR, bret );
                return bret;
            }
            throw new System.NotImplementedException( ArrayExceptStrings.notImplementedType );
        }

        private IArray<int> ElementGEImpl( IArrayBase arrb )
        {
            if( this.NumDim > 2 )
            {
                return this.CompareGreaterOrEqualMultiDim( arrb );
            }
            IndicatorMatrix bret;
            INumArray<int> bothR;
            INumArray<float> bothS;
            INumArray<double> bothT;
            int a1 = this.sizedim0;
            int b1 = this.sizedim1;
            if( ( a1 != arrb.size0 ) || ( b1 != arrb.size1 ) )
            {
                throw new System.ArgumentException( ArrayExceptStrings.arrayMismatch );
            }
            bret = new IndicatorMatrix( a1, b1, true );
            bothT = arrb as INumArray<double>;
            if( null != bothT )
            {
                this.CompareGreaterOrEqual( bothT, bret );
                return bret;
            }
            bothS = arrb as INumArray<float>;
            if( null != bothS )
            {
                this.CompareGreaterOrEqual( bothS, bret );
                return bret;
            }
            bothR = arrb as INumArray<int>;
            if( null != bothR )
            {
                this.CompareGreaterOrEqual( bothR, bret );
                return bret;
            }
            throw new System.NotImplementedException( ArrayExceptStrings.notImplementedType );
        }

        private IArray<int> ElementEQImpl( IArrayBase arrb )
        {
            if( this.NumDim > 2 )
            {
                return this.CompareEqualMultiDim( arrb );
            }
            IndicatorMatrix bret;
            INumArray<int> bothR;
            INumArray<float> bothS;
            INumArray<double> bothT;
            int a1 = this.sizedim0;
            int b1 = this.sizedim1;
            if( ( a1 != arrb.size0 ) || ( b1 != arrb.size1 ) )
            {
                throw new System.ArgumentException( ArrayExceptStrings.arrayMismatch );
            }
            bret = new IndicatorMatrix( a1, b1, true );
            bothT = arrb as INumArray<double>;
            if( null != bothT )
            {
                this.CompareEqual( bothT, bret );
                return bret;
            }
            bothS = arrb as INumArray<float>;
            if( null != bothS )
            {
                this.CompareEqual( bothS, bret );
                return bret;
            }
            bothR = arrb as INumArray<int>;
            if( null != bothR )
            {
                this.CompareEqual( bothR, bret );
                return bret;
            }
            throw new System.NotImplementedException( ArrayExceptStrings.notImplementedType );
        }

        private IArray<int> ElementNEImpl( IArrayBase arrb )
        {
            if( this.NumDim > 2 )
            {
                return this.CompareNotEqualMultiDim( arrb );
            }
            IndicatorMatrix bret;
            INumArray<int> bothR;
            INumArray<float> bothS;
            INumArray<double> bothT;
            int a1 = this.sizedim0;
            int b1 = this.sizedim1;
            if( ( a1 != arrb.size0 ) || ( b1 != arrb.size1 ) )
            {
                throw new System.ArgumentException( ArrayExceptStrings.arrayMismatch );
            }
            bret = new IndicatorMatrix( a1, b1, true );
            bothT = arrb as INumArray<double>;
            if( null != bothT )
            {
                this.CompareNotEqual( bothT, bret );
                return bret;
            }
            bothS = arrb as INumArray<float>;
            if( null != bothS )
            {
                this.CompareNotEqual( bothS, bret );
                return bret;
            }
            bothR = arrb as INumArray<int>;
            if( null != bothR )
            {
                this.CompareNotEqual( bothR, bret );
                return bret;
            }
            throw new System.NotImplementedException( ArrayExceptStrings.notImplementedType );
        }

        #endregion

        #region ArrayMath Members

        public virtual IArray<int> ElementLT( IArrayBase inputArray )
        {
            return this.ElementLTImpl( inputArray );

        }
        public virtual IArray<int> ElementLT( float value )
        {
            return this.CompareLessThanScalar( value );
        }
        public virtual IArray<int> ElementLE( IArrayBase inputArray )
        {
            return this.ElementLEImpl( inputArray );
        }
        public virtual IArray<int> ElementLE( float value )
        {
            return this.CompareLessOrEqualScalar( value );
        }
        public virtual IArray<int> ElementGT( IArrayBase inputArray )
        {
            return this.ElementGTImpl( inputArray );
        }
        public virtual IArray<int> ElementGT( float value )
        {
            return this.CompareGreaterThanScalar( value );
        }
        public virtual IArray<int> ElementGE( IArrayBase inputArray )
        {
            return this.ElementGEImpl( inputArray );
        }
        public virtual IArray<int> ElementGE( float value )
        {
            return this.CompareGreaterOrEqualScalar( value );
        }
        public virtual IArray<int> ElementEQ( IArrayBase inputArray )
        {
            return this.ElementEQImpl( inputArray );
        }
        public virtual IArray<int> ElementEQ( float value )
        {
            return this.CompareEqualScalar( value );
        }
        public virtual IArray<int> ElementNE( IArrayBase inputArray )
        {
            return this.ElementNEImpl( inputArray );
        }
        public virtual IArray<int> ElementNE( float value )
        {
            return this.CompareNotEqualScalar( value );
        }

        #endregion


        #region EnumerableObject Members
        public virtual System.Collections.Generic.IEnumerator<float> GetEnumerator()
        {
            // Up to 2-D uses the 2-D enumerator; N-D picks a faster enumerator when storage is
            // contiguous.
            if( numdim <= 2 )
            {
                return new DenseEnumerator( this );
            }
            if( MultiDimData.contiguous )
            {
                return new ContiguousEnumerator( this );
            }
            else
            {
                return new StridedEnumerator( this );
            }
        }
        public virtual System.Collections.IEnumerator GetEnumeratorObj()
        {
            if( numdim <= 2 )
            {
                return new DenseEnumerator( this );
            }
            if( MultiDimData.contiguous )
            {
                return new ContiguousEnumerator( this );
            }
            else
            {
                return new StridedEnumerator( this );
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorObj();
        }
        #endregion

        #region Strongly typed IEnumerable<IArray<T>> in form GetEnumeratorX() methods.
        /// <summary>
        /// Create an enumerable object that moves through the rows of the current array from first to last.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<IArray<float>> Rows
        {
            get
            {
                CheckDim();
                return new RowsEnumerable( this );
            }
        }

        /// <summary>
        /// Create an enumerable object that moves through the columns of the current array from first to last.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<IArray<float>> Cols
        {
            get
            {
                CheckDim();
                return new ColumnsEnumerable( this );
            }
        }

        /// <summary>
        /// Create an enumerable object that moves through the elements of the current array from first to last.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<ArrayEntry<float>> Elements
        {
            get
            {
                if( numdim == 2 )
                {
                    return new ElementsEnumerable2D( this );
                }
                return new ElementsEnumerable( this, MultiDimData );
            }
        }

        /// <summary>
        /// Create an enumerable object that moves through the columns of a row from first to last.
        /// </summary>
        /// <param name="rowIndex">The index of the row to enumerate.</param>
        public virtual System.Collections.Generic.IEnumerable<ArrayEntry<float>> RowElements( int rowIndex )
        {
            Check2D();

            return Module1.RowEntries( this, rowIndex );
        }

        /// <summary>
        /// Create an enumerable object that moves through the rows of a column from first to last.
        /// </summary>
        /// <param name="colIndex">The index of the column to enumerate.</param>
        public virtual System.Collections.Generic.IEnumerable<ArrayEntry<float>> ColumnElements( int colIndex )
        {
            Check2D();
            return Module1.ColumnEntries( this, colIndex );
        }

        /// <summary>
        /// Allows to enumerate IArray objects along the provided dimension.
        /// </summary>
        /// <param name="dim">The target dimension.</param>
        public virtual System.Collections.Generic.IEnumerable<IArray<float>> AlongDim( int dim )
        {
            return new AlongDimEnumerable( this, MultiDimData, dim );
        }
        #endregion


        #region IList members

        /// <summary>
        /// Gets an object that can be used to synchronize access to the array.
        /// </summary>
        public virtual object SyncRoot
        {
            get
            {
                // The array itself serves as the lock object.
                return this;
            }
        }

        /// <summary>
        /// Fixed-size array: every operation that would change the element count throws.
        /// </summary>
        int System.Collections.IList.Add( object value )
        {
            throw new System.NotImplementedException( ArrayExceptStrings.notImpl );
        }

        /// <summary>
        /// Clears the array.
        /// </summary>
        public virtual void Clear()
        {
            throw new System.NotImplementedException( ArrayExceptStrings.notImpl );
        }

        /// <summary>
        /// Determines if the current array contains the provided value.
        /// </summary>
        /// <param name="value">The object to search for in the array.</param>
        public virtual bool Contains( object value )
        {
            // The argument is converted to float before the search.
            return base.Contains( SingleOps.ConvertVal( value ) );
        }

        unsafe object System.Collections.IList.this[int index]
        {
            get
            {
                // Index is bounds-checked; the value is converted to float on write.
                return GetCheck( index, memPtr );
            }
            set
            {
                SetCheck( index, SingleOps.ConvertVal( value ), memPtr );
            }
        }

        /// <summary>
        /// Returns the index of the provided value in the array.
        /// </summary>
        /// <param name="value">The object to search for.</param>
        public virtual int IndexOf( object value )
        {
            return base.IndexOf( SingleOps.ConvertVal( value ) );
        }

        /// <summary>
        /// Inserts the value at a specified index.
        /// </summary>
        /// <param name="index">The index where to insert.</param>
        /// <param name="value">The value to insert.</param>
        public virtual void Insert( int index, object value )
        {
            throw new System.NotImplementedException( ArrayExceptStrings.notImpl );
        }

        /// <summary>
        /// Removes the first occurrence of the provided value in the array if the array is of type object.
        /// </summary>
        /// <param name="value">The value to remove.</param>
        public virtual void Remove( object value )
        {
            throw new System.NotImplementedException( ArrayExceptStrings.notImpl );
        }

        /// <summary>
        /// Removes an entry from a specified location in the array.
        /// </summary>
        /// <param name="index">The index of the element in the array where to remove the element from.</param>
        public virtual void RemoveAt( int index )
        {
            throw new System.NotImplementedException( ArrayExceptStrings.notImpl );
        }

        void System.Collections.Generic.ICollection<float>.Add( float value )
        {
            throw new System.NotImplementedException( ArrayExceptStrings.notImpl );
        }

        void System.Collections.Generic.ICollection<float>.Clear()
        {
            throw new System.NotImplementedException( ArrayExceptStrings.notImpl );
        }

        void System.Collections.Generic.IList<float>.Insert( int index, float value )
        {
            throw new System.NotImplementedException( ArrayExceptStrings.notImpl );
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        bool System.Collections.Generic.ICollection<float>.Remove( float value )
        {
            throw new System.NotImplementedException( ArrayExceptStrings.notImpl );
        }
        void System.Collections.Generic.IList<float>.RemoveAt( int index )
        {
            throw new System.NotImplementedException( ArrayExceptStrings.notImpl );
        }
        #endregion

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool disposing )
        {
            if( disposing )
            {
                base.Dispose(true);
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

}
