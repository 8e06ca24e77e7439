/*
 * Computes whole-array statistics (mean, median, norms, variance, standard deviation) and
 * determinant and inverse for float and int arrays. It also forwards dimension-wise statistics and
 * element-wise function application for double, float and int arrays. Each public entry casts the
 * interface argument to the single concrete class its ops type serves, asserts the cast in debug
 * builds, and hands the work to a static helper. Determinant and inverse choose between the slow
 * helpers and the Module1 routines by comparing the matrix order with a crossover picked from the
 * fast-math setting. The int ops return double, so integer data is never averaged or halved in
 * integer arithmetic. Defining DEBUG at the top keeps the Debug.Assert calls in this file compiled
 * whatever the build configuration.
 */
#define DEBUG

namespace Numerics.Array {
    
    
    /// <summary>
    /// Implementation Ops for internal classes
    /// </summary>
    internal    partial    class    FloatStatisticsOps    :    IMelvaraInternalOps<float, float, float>    {
        
        /// <summary>
        /// Casting through object lets the as-conversion compile whatever the static relation
        /// between the interface and DenseSingleArray; an input of another type becomes null and
        /// reaches the assert in the overload below.
        /// </summary>
        public    virtual    float    Mean(    INumArray<float>    inputArray    )    {
            return    Mean(    (    (object)    inputArray as DenseSingleArray)    );
        }
        
        /// <summary>
        /// Divides the float sum by the element count: rows times columns for up to two dimensions,
        /// and the stored element total otherwise. Both operands are divided in double and the
        /// quotient is narrowed to float; a 2x3 array summing to 9 gives 9/6 = 1.5. The count
        /// passes through float first, so counts above 2^24 are rounded to a representable float
        /// before dividing.
        /// </summary>
        private    static    float    Mean(    DenseSingleArray    arrayImpl    )    {
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            // Runs before the sum and count so an empty array is handled here rather than reaching
            // the division with a count of zero.
            arrayImpl.    CheckZeroSize();
            float    sum    =    arrayImpl.    Sum();
            long    count;
            if(    arrayImpl.    numdim    <=    2)    {
                // Each dimension is widened to long before multiplying, so the product of two
                // large int sizes does not wrap.
                count    =    (    (long)    arrayImpl.    sizedim1    *    (long)    arrayImpl.    sizedim0    );
            }
            else    {
                count    =    arrayImpl.    MultiDimData.    numElements;
            }
            return    (    (float)    (    (    (    (double)    sum    )    /    (    (double)    (float)    count    )    )    )    );
        }
        
        /// <summary>
        /// Forwards to the DenseSingleArray overload; InfinityNorm below follows the same pattern.
        /// </summary>
        public    virtual    float    OneNorm(    INumArray<float>    inputArray    )    {
            return    OneNorm(    (    (object)    inputArray as DenseSingleArray)    );
        }
        
        public    virtual    float    InfinityNorm(    INumArray<float>    inputArray    )    {
            return    InfinityNorm(    (    (object)    inputArray as DenseSingleArray)    );
        }
        
        public    virtual    float    Median(    INumArray<float>    inputArray    )    {
            return    Median(    (    (object)    inputArray as DenseSingleArray)    );
        }
        
        /// <summary>
        /// Takes the middle of the sorted elements: for an odd count the element at count/2, for an
        /// even count the mean of the two around the middle. Five elements use index 2; four
        /// elements average indices 1 and 2, so 1,2,4,8 gives (2+4)/2 = 3.
        /// </summary>
        internal    static    float    Median(    DenseSingleArray    arrayImpl    )    {
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            arrayImpl.    CheckZeroSize();
            IArray<float>    iarray    =    arrayImpl.    Sort();
            long    numElements    =    iarray.    NumElements;
            // The indexer below takes int, so counts above int.MaxValue cannot be addressed and
            // are refused with an exception.
            if(    numElements    >    2147483647L)    {
                throw    new    System.    Exception(    "Cannot take median of array: too long"    );
            }
            int    count    =    (    (int)    numElements    );
            float    result;
            if(    (    count    %    2    )    ==    0)    {
                int    half    =    (    count    /    2    );
                // The two middle values are added in double, so their sum is not rounded to float
                // before being halved and narrowed back.
                result    =    (    (float)    (    (    (    (    (double)    iarray    [    (    half    -    1    )    ]    )    +    (    (double)    iarray    [    half    ]    )    )    *    0.5    )    )    );
            }
            else    {
                result    =    iarray    [    (    count    /    2    )    ];
            }
            return    result;
        }
        
        /// <summary>
        /// Returns the smallest absolute value of a vector; matrices and higher-dimensional arrays
        /// throw NotImplementedException. An empty vector returns float.MaxValue because the loop
        /// never runs.
        /// </summary>
        public    virtual    unsafe    float    NegInfinityNorm(    INumArray<float>    inputArray    )    {
            DenseSingleArray    arrayImpl    =    (    (object)    inputArray as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            if(    arrayImpl    .    isVector    )    {
                // Starts at float.MaxValue so any finite element replaces it on the first
                // comparison.
                float    minAbs    =    3.40282347E+38f;
                for(    int    i    =    0;    i    <    arrayImpl    .    len    ;    i    ++    )    {
                    float    value    =    arrayImpl    .    Get(    i,    arrayImpl    .    memPtr    );
                    float    absValue    =    (    (float)    System.    Math    .    Abs(    (    (double)    value    )    )    );
                    // A NaN element never compares less, so NaNs are skipped and do not become the
                    // result.
                    if(    (    (double)    absValue    <    (    (double)    minAbs    )    )    )    {
                        minAbs    =    absValue;
                    }
                }
                return    minAbs;
            }
            throw    new    System.    NotImplementedException(    ArrayExceptStrings.    notSupportedMultiDim    );
        }
        
        /// <summary>
        /// Accepts only square arrays, otherwise throws ArgumentException. Orders above the
        /// crossover go to Module1.FastDet, the rest to DetSlow. With fast math on the crossover is
        /// 75, otherwise 3: an order-10 matrix uses DetSlow when fast math is on and FastDet when
        /// it is off.
        /// </summary>
        public    virtual    float    Det(    INumArray<float>    inputArray    )    {
            DenseSingleArray    arrayImpl    =    (    (object)    inputArray as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            if(    (    (long)    arrayImpl    .    sizedim0    )    ==    (    (long)    arrayImpl    .    sizedim1    )    )    {
                // The zero-size check comes after the shape test, so an empty non-square array
                // gets the not-square error instead.
                arrayImpl.    CheckZeroSize();
                int    sizedim    =    arrayImpl.    sizedim0;
                int    crossover;
                if(    ArrayInternalSettings.    GetFastMathEnabled()    )    {
                    crossover    =    FloatStatisticsOps.    DET_CROSSOVER_FAST;
                }
                else    {
                    crossover    =    FloatStatisticsOps.    DET_CROSSOVER_SLOW;
                }
                if(    sizedim    >    crossover    )    {
                    return    global::Module1.    FastDet(    arrayImpl    );
                }
                return    FloatStatisticsOps    .    DetSlow(    arrayImpl    );
            }
            else    {
                throw    new    System.    ArgumentException(    ArrayExceptStrings.    arrayNotSquare    );
            }
        }
        
        /// <summary>
        /// After CheckDim, an empty input returns a new empty array of the same sizes rather than
        /// throwing; otherwise the order selects the inverse routine.
        /// </summary>
        public    virtual    INumArray<float>    Inv(    INumArray<float>    inputArray    )    {
            DenseSingleArray    arrayImpl    =    (    (object)    inputArray as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            arrayImpl.    CheckDim();
            if(    arrayImpl    .    hasZeroSize    )    {
                return    new    DenseSingleArray(    arrayImpl    .    sizedim0,    arrayImpl    .    sizedim1    );
            }
            int    sizedim    =    arrayImpl.    sizedim0;
            int    crossover;
            if(    ArrayInternalSettings.    GetFastMathEnabled()    )    {
                crossover    =    FloatStatisticsOps.    INV_CROSSOVER_FAST;
            }
            else    {
                crossover    =    FloatStatisticsOps.    INV_CROSSOVER_SLOW;
            }
            // Both inverse crossovers are 20, so the fast-math setting does not change the route:
            // order 21 and up use FastInv, order 20 and below use InvSlow.
            if(    sizedim    >    crossover    )    {
                return    global::Module1.    FastInv(    arrayImpl    );
            }
            return    FloatStatisticsOps    .    InvSlow(    arrayImpl    );
        }
        
        /// <summary>
        /// Sample variance with denominator n - 1, computed by VarWrapper from the array and this
        /// denominator. A one-element vector returns 0 before the denominator could reach 0; a 2x3
        /// array uses 5.
        /// </summary>
        public    virtual    float    Var(    INumArray<float>    inputArray    )    {
            DenseSingleArray    arrayImpl    =    (    (object)    inputArray as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            arrayImpl.    CheckZeroSize();
            float    den;
            if(    arrayImpl    .    numdim    <=    2    )    {
                if(    (    arrayImpl    .    isVector    &&    (    arrayImpl    .    len    ==    1L    )    )    )    {
                    return    0f;
                }
                den    =    (    arrayImpl    .    sizedim1    *    arrayImpl    .    sizedim0    )    -    1f;
            }
            else    {
                // Arrays with more than two dimensions take the count from their multi-dimensional
                // data.
                den    =    arrayImpl    .    MultiDimData    .    numElements    -    1f;
            }
            return    FloatStatisticsOps    .    VarWrapper(    arrayImpl,    den    );
        }
        
        /// <summary>
        /// Population variance with denominator n; a 2x3 array uses 6. The one-element vector
        /// shortcut returns the same 0 the formula would give.
        /// </summary>
        public    virtual    float    VarN(    INumArray<float>    inputArray    )    {
            DenseSingleArray    arrayImpl    =    (    (object)    inputArray as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            arrayImpl.    CheckZeroSize();
            float    den;
            if(    arrayImpl    .    numdim    <=    2    )    {
                if(    (    arrayImpl    .    isVector    &&    (    arrayImpl    .    len    ==    1L    )    )    )    {
                    return    0f;
                }
                den    =    arrayImpl    .    sizedim1    *    arrayImpl    .    sizedim0;
            }
            else    {
                den    =    arrayImpl    .    MultiDimData    .    numElements;
            }
            return    FloatStatisticsOps    .    VarWrapper(    arrayImpl,    den    );
        }
        
        /// <summary>
        /// Square root of the sample variance from Var, taken in double and narrowed to float.
        /// </summary>
        public    virtual    float    Std(    INumArray<float>    inputArray    )    {
            return    (    (float)    System.    Math    .    Sqrt(    (    (double)    Var(    inputArray    )    )    )    );
        }
        
        /// <summary>
        /// Matrix orders above these values use the Module1 routines; the FAST values apply when
        /// ArrayInternalSettings reports fast math enabled. They are static and not readonly, so a
        /// change affects every instance.
        /// </summary>
        private    static    int    DET_CROSSOVER_SLOW    =    3;
        private    static    int    DET_CROSSOVER_FAST    =    75;
        private    static    int    INV_CROSSOVER_SLOW    =    20;
        private    static    int    INV_CROSSOVER_FAST    =    20;
    }
    
    /// <summary>
    /// Implementation Ops for internal classes
    /// </summary>
    internal    partial    class    IntStatisticsOps    :    IMelvaraInternalOps<int, double, double>    {
        
        /// <summary>
        /// Forwards to the IndicatorMatrix overload, which returns a double mean of int data.
        /// </summary>
        public    virtual    double    Mean(    INumArray<int>    inputArray    )    {
            return    Mean(    (    (object)    inputArray as IndicatorMatrix)    );
        }
        
        private    static    double    Mean(    IndicatorMatrix    arrayImpl    )    {
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            arrayImpl.    CheckZeroSize();
            int    sum    =    arrayImpl.    Sum();
            long    count;
            if(    arrayImpl.    numdim    <=    2    )    {
                count    =    (    (long)    arrayImpl.    sizedim1    *    (long)    arrayImpl.    sizedim0    );
            }
            else    {
                count    =    arrayImpl.    MultiIndex.    numElements;
            }
            // Dividing in double keeps the fraction: a sum of 7 over 2 elements gives 3.5, not 3.
            return    (    (    (double)    sum    )    /    (    (double)    count    )    );
        }
        
        public    virtual    double    OneNorm(    INumArray<int>    inputArray    )    {
            return    OneNorm(    (    (object)    inputArray as IndicatorMatrix)    );
        }
        
        public    virtual    double    InfinityNorm(    INumArray<int>    inputArray    )    {
            return    InfinityNorm(    (    (object)    inputArray as IndicatorMatrix)    );
        }
        
        public    virtual    double    Median(    INumArray<int>    inputArray    )    {
            return    Median(    (    (object)    inputArray as IndicatorMatrix)    );
        }
        
        /// <summary>
        /// Same middle-element rule as the float median, but on sorted int data with a double
        /// result; four elements 1,2,4,7 give (2+4)*0.5 = 3.0.
        /// </summary>
        internal    static    double    Median(    IndicatorMatrix    arrayImpl    )    {
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            arrayImpl.    CheckZeroSize();
            INumArray<int>    inumArray    =    arrayImpl.    Sort();
            long    numElements    =    inumArray.    NumElements;
            if(    numElements    >    2147483647L)    {
                throw    new    System.    Exception(    "Cannot take median of array: too long"    );
            }
            int    count    =    (    (int)    numElements    );
            double    result;
            if(    (    count    %    2    )    ==    0)    {
                int    half    =    (    count    /    2    );
                // The two middle ints are widened to double before adding, so a pair near
                // int.MaxValue does not wrap before the multiply by 0.5.
                result    =    (    (    (    (double)    inumArray    [    (    half    -    1    )    ]    )    +    (    (double)    inumArray    [    half    ]    )    )    *    0.5    );
            }
            else    {
                // With an odd count the single middle int is widened to double unchanged.
                result    =    inumArray    [    (    count    /    2    )    ];
            }
            return    result;
        }
        
        /// <summary>
        /// Smallest absolute value of an int vector, tracked in double; an empty vector returns
        /// double.MaxValue and non-vector arrays throw NotImplementedException.
        /// </summary>
        public    virtual    unsafe    double    NegInfinityNorm(    INumArray<int>    inputArray    )    {
            IndicatorMatrix    arrayImpl    =    (    (object)    inputArray as IndicatorMatrix)    ;
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            if(    arrayImpl    .    isVector    )    {
                double    minAbs    =    1.7976931348623157E+308;
                for(    int    i    =    0;    i    <    arrayImpl    .    len    ;    i    ++    )    {
                    double    absValue    =    System.    Math    .    Abs(    arrayImpl    .    Get(    i,    arrayImpl    .    memPtr    )    );
                    if(    absValue    <    minAbs    )    {
                        minAbs    =    absValue;
                    }
                }
                return    minAbs;
            }
            throw    new    System.    NotImplementedException(    ArrayExceptStrings.    notSupportedMultiDim    );
        }
        
        /// <summary>
        /// Same square check and crossover routing as the float determinant, using this class's own
        /// crossover fields.
        /// </summary>
        public    virtual    double    Det(    INumArray<int>    inputArray    )    {
            IndicatorMatrix    arrayImpl    =    (    (object)    inputArray as IndicatorMatrix)    ;
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            if(    (    (long)    arrayImpl    .    sizedim0    )    ==    (    (long)    arrayImpl    .    sizedim1    )    )    {
                arrayImpl.    CheckZeroSize();
                int    sizedim    =    arrayImpl.    sizedim0;
                int    crossover;
                if(    ArrayInternalSettings.    GetFastMathEnabled()    )    {
                    crossover    =    IntStatisticsOps.    DET_CROSSOVER_FAST;
                }
                else    {
                    crossover    =    IntStatisticsOps.    DET_CROSSOVER_SLOW;
                }
                if(    sizedim    >    crossover    )    {
                    return    global::Module1.    FastDet(    arrayImpl    );
                }
                return    IntStatisticsOps    .    DetSlow(    arrayImpl    );
            }
            else    {
                throw    new    System.    ArgumentException(    ArrayExceptStrings.    arrayNotSquare    );
            }
        }
        
        /// <summary>
        /// Inverts int data into a double array; an empty input returns a new empty DenseMatrix of
        /// the same sizes.
        /// </summary>
        public    virtual    INumArray<double>    Inv(    INumArray<int>    inputArray    )    {
            IndicatorMatrix    arrayImpl    =    (    (object)    inputArray as IndicatorMatrix)    ;
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            arrayImpl.    CheckDim();
            if(    arrayImpl    .    hasZeroSize    )    {
                return    new    DenseMatrix(    arrayImpl    .    sizedim0,    arrayImpl    .    sizedim1    );
            }
            int    sizedim    =    arrayImpl.    sizedim0;
            int    crossover;
            if(    ArrayInternalSettings.    GetFastMathEnabled()    )    {
                crossover    =    IntStatisticsOps.    INV_CROSSOVER_FAST;
            }
            else    {
                crossover    =    IntStatisticsOps.    INV_CROSSOVER_SLOW;
            }
            if(    sizedim    >    crossover    )    {
                return    global::Module1.    FastInv(    arrayImpl    );
            }
            return    IntStatisticsOps    .    InvSlow(    arrayImpl    );
        }
        
        /// <summary>
        /// Sample variance of int data; the denominator is kept in double so VarWrapper divides in
        /// floating point.
        /// </summary>
        public    virtual    double    Var(    INumArray<int>    inputArray    )    {
            IndicatorMatrix    arrayImpl    =    (    (object)    inputArray as IndicatorMatrix)    ;
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            arrayImpl.    CheckZeroSize();
            double    den;
            if(    arrayImpl    .    numdim    <=    2    )    {
                if(    (    arrayImpl    .    isVector    &&    (    arrayImpl    .    len    ==    1L    )    )    )    {
                    return    0.0;
                }
                den    =    (    arrayImpl    .    sizedim1    *    arrayImpl    .    sizedim0    )    -    1.0;
            }
            else    {
                den    =    arrayImpl    .    MultiIndex    .    numElements    -    1.0;
            }
            return    IntStatisticsOps    .    VarWrapper(    arrayImpl,    den    );
        }
        
        /// <summary>
        /// Population variance of int data with denominator n; one-element vectors return 0.0.
        /// </summary>
        public    virtual    double    VarN(    INumArray<int>    inputArray    )    {
            IndicatorMatrix    arrayImpl    =    (    (object)    inputArray as IndicatorMatrix)    ;
            System.Diagnostics.Debug.    Assert(    (    null    !=    arrayImpl)    );
            arrayImpl.    CheckZeroSize();
            double    den;
            if(    arrayImpl    .    numdim    <=    2    )    {
                if(    (    arrayImpl    .    isVector    &&    (    arrayImpl    .    len    ==    1L    )    )    )    {
                    return    0.0;
                }
                den    =    (    arrayImpl    .    sizedim1    *    arrayImpl    .    sizedim0    );
            }
            else    {
                den    =    arrayImpl    .    MultiIndex    .    numElements;
            }
            return    IntStatisticsOps    .    VarWrapper(    arrayImpl,    den    );
        }
        
        /// <summary>
        /// Square root of the sample variance, already a double, so no narrowing is needed.
        /// </summary>
        public    virtual    double    Std(    INumArray<int>    inputArray    )    {
            return    System.    Math    .    Sqrt(    Var(    inputArray    )    );
        }
        
        /// <summary>
        /// Crossovers for the int determinant and inverse, chosen the same way as in the float
        /// class.
        /// </summary>
        private    static    int    DET_CROSSOVER_SLOW    =    3;
        private    static    int    DET_CROSSOVER_FAST    =    75;
        private    static    int    INV_CROSSOVER_SLOW    =    20;
        private    static    int    INV_CROSSOVER_FAST    =    20;
    }
    
    /// <summary>
    /// Implementation Ops for internal classes
    /// </summary>
    internal    partial    class    DoubleMatrixOps    :    IMelvaraInternalMatrixOps<double, double, double>    {
        
        /// <summary>
        /// Dimension-wise statistics for double data: each method casts to DenseMatrix and forwards
        /// the DimOp to the same-named overload that takes the concrete type.
        /// </summary>
        public    virtual    INumArray<double>    Mean(    INumArray<double>    inputArray,    DimOp    dim    )    {
            return    Mean(    (    (object)    inputArray as DenseMatrix)    ,    dim    );
        }
        
        public    virtual    INumArray<double>    Median(    INumArray<double>    inputArray,    DimOp    dim    )    {
            return    Median(    (    (object)    inputArray as DenseMatrix)    ,    dim    );
        }
        
        public    virtual    INumArray<double>    Var(    INumArray<double>    inputArray,    DimOp    dim    )    {
            return    Var(    (    (object)    inputArray as DenseMatrix)    ,    dim    );
        }
        
        public    virtual    INumArray<double>    VarN(    INumArray<double>    inputArray,    DimOp    dim    )    {
            return    VarN(    (    (object)    inputArray as DenseMatrix)    ,    dim    );
        }
        
        public    virtual    INumArray<double>    Std(    INumArray<double>    inputArray,    DimOp    dim    )    {
            return    Std(    (    (object)    inputArray as DenseMatrix)    ,    dim    );
        }
    }
    
    /// <summary>
    /// Implementation Ops for internal classes
    /// </summary>
    internal    partial    class    FloatMatrixOps    :    IMelvaraInternalMatrixOps<float, float, float>    {
        
        /// <summary>
        /// Float counterpart of the dimension-wise forwards, casting to DenseSingleArray.
        /// </summary>
        public    virtual    INumArray<float>    Mean(    INumArray<float>    inputArray,    DimOp    dim    )    {
            return    Mean(    (    (object)    inputArray as DenseSingleArray)    ,    dim    );
        }
        
        public    virtual    INumArray<float>    Median(    INumArray<float>    inputArray,    DimOp    dim    )    {
            return    Median(    (    (object)    inputArray as DenseSingleArray)    ,    dim    );
        }
        
        public    virtual    INumArray<float>    Var(    INumArray<float>    inputArray,    DimOp    dim    )    {
            return    Var(    (    (object)    inputArray as DenseSingleArray)    ,    dim    );
        }
        
        public    virtual    INumArray<float>    VarN(    INumArray<float>    inputArray,    DimOp    dim    )    {
            return    VarN(    (    (object)    inputArray as DenseSingleArray)    ,    dim    );
        }
        
        public    virtual    INumArray<float>    Std(    INumArray<float>    inputArray,    DimOp    dim    )    {
            return    Std(    (    (object)    inputArray as DenseSingleArray)    ,    dim    );
        }
    }
    
    /// <summary>
    /// Implementation Ops for internal classes
    /// </summary>
    internal    partial    class    IntMatrixOps    :    IMelvaraInternalMatrixOps<int, double, double>    {
        
        /// <summary>
        /// Int counterpart, casting to IndicatorMatrix; the results are double arrays.
        /// </summary>
        public    virtual    INumArray<double>    Mean(    INumArray<int>    inputArray,    DimOp    dim    )    {
            return    Mean(    (    (object)    inputArray as IndicatorMatrix)    ,    dim    );
        }
        
        public    virtual    INumArray<double>    Median(    INumArray<int>    inputArray,    DimOp    dim    )    {
            return    Median(    (    (object)    inputArray as IndicatorMatrix)    ,    dim    );
        }
        
        public    virtual    INumArray<double>    Var(    INumArray<int>    inputArray,    DimOp    dim    )    {
            return    Var(    (    (object)    inputArray as IndicatorMatrix)    ,    dim    );
        }
        
        public    virtual    INumArray<double>    VarN(    INumArray<int>    inputArray,    DimOp    dim    )    {
            return    VarN(    (    (object)    inputArray as IndicatorMatrix)    ,    dim    );
        }
        
        public    virtual    INumArray<double>    Std(    INumArray<int>    inputArray,    DimOp    dim    )    {
            return    Std(    (    (object)    inputArray as IndicatorMatrix)    ,    dim    );
        }
    }
    
    /// <summary>
    /// Implementation Ops for internal classes
    /// </summary>
    internal    partial    class    DoubleArrayOps    :    IMelvaraInternalArrayOps<double, double, double>    {    }
    
    /// <summary>
    /// Implementation Ops for internal classes
    /// </summary>
    internal    partial    class    FloatArrayOps    :    IMelvaraInternalArrayOps<float, float, float>    {    }
    
    /// <summary>
    /// Implementation Ops for internal classes
    /// </summary>
    internal    partial    class    IntArrayOps    :    IMelvaraInternalArrayOps<int, double, double>    {    }
    
    internal    partial    class    DoubleElementwiseOps    :    IMelvaraInternalElementwise<double, double>    {
        
        /// <summary>
        /// Two-argument Math wrappers with the same shape as the functions passed to ApplyFunc.
        /// </summary>
        private    static    double    Pow(    double    v,    double    pow    )    {
            return    System.    Math    .    Pow(    v,    pow    );
        }
        
        private    static    double    Log(    double    v,    double    @base    )    {
            return    System.    Math    .    Log(    v,    @base    );
        }
        
        private    static    double    Atan2(    double    v1,    double    v2    )    {
            return    System.    Math    .    Atan2(    v1,    v2    );
        }
        
        /// <summary>
        /// Applies a binary function pairwise to two arrays and writes into outputArray; all three
        /// must be DenseMatrix, which the asserts check in debug builds.
        /// </summary>
        public    virtual    void    ApplyFunc(    INumArray<double>    inputArray1,    INumArray<double>    inputArray2,    INumArray<double>    outputArray,    Func2<double, double, double>    f    )    {
            DenseMatrix    arrayImpl    =    (    inputArray1 as DenseMatrix)    ;
            System.Diagnostics.Debug.    Assert(    arrayImpl    !=    null    );
            DenseMatrix    arrayImpl2    =    (    inputArray2 as DenseMatrix)    ;
            System.Diagnostics.Debug.    Assert(    arrayImpl2    !=    null    );
            DenseMatrix    arrayImpl3    =    (    outputArray as DenseMatrix)    ;
            System.Diagnostics.Debug.    Assert(    arrayImpl3    !=    null    );
            DoubleElementwiseOps.    ApplyArrayArray(    arrayImpl,    arrayImpl2    ,    arrayImpl3    ,    f    );
        }
        
        /// <summary>
        /// Applies a binary function to each element and the fixed scalar arg, writing into
        /// outputArray.
        /// </summary>
        public    virtual    void    ApplyFunc(    INumArray<double>    inputArray,    double    arg,    INumArray<double>    outputArray,    Func2<double, double, double>    f    )    {
            DenseMatrix    arrayImpl    =    (    inputArray as DenseMatrix)    ;
            System.Diagnostics.Debug.    Assert(    arrayImpl    !=    null    );
            DenseMatrix    outputImpl    =    (    outputArray as DenseMatrix)    ;
            System.Diagnostics.Debug.    Assert(    outputImpl    !=    null    );
            DoubleElementwiseOps    .    ApplyArrayScalar(    arrayImpl,    arg,    outputImpl,    f    );
        }
        
        /// <summary>
        /// Applies a unary function to each element of the input, writing into outputArray.
        /// </summary>
        public    virtual    void    ApplyFunc(    INumArray<double>    inputArray,    INumArray<double>    outputArray,    Func1<double, double>    f    )    {
            DenseMatrix    arrayImpl    =    (    inputArray as DenseMatrix)    ;
            System.Diagnostics.Debug.    Assert(    arrayImpl    !=    null    );
            DenseMatrix    outputImpl    =    (    outputArray as DenseMatrix)    ;
            System.Diagnostics.Debug.    Assert(    outputImpl    !=    null    );
            DoubleElementwiseOps    .    ApplyArray(    arrayImpl,    outputImpl,    f    );
        }
    }
    
    internal    partial    class    FloatElementwiseOps    :    IMelvaraInternalElementwise<float, float>    {
        
        /// <summary>
        /// The float wrappers compute in double through System.Math and narrow the result to float.
        /// </summary>
        private    static    float    Pow(    float    v,    float    pow    )    {
            return    (    (float)    (    (    (double)    System.    Math    .    Pow(    (    (double)    v    )    ,    (    (double)    pow    )    )    )    )    );
        }
        
        private    static    float    Log(    float    v,    float    @base    )    {
            return    (    (float)    (    (    (double)    System.    Math    .    Log(    (    (double)    v    )    ,    (    (double)    @base    )    )    )    )    );
        }
        
        private    static    float    Atan2(    float    v1,    float    v2    )    {
            return    (    (float)    (    (    (double)    System.    Math    .    Atan2(    (    (double)    v1    )    ,    (    (double)    v2    )    )    )    )    );
        }
        
        /// <summary>
        /// Float version of the pairwise application; all three arrays must be DenseSingleArray.
        /// </summary>
        public    virtual    void    ApplyFunc(    INumArray<float>    inputArray1,    INumArray<float>    inputArray2,    INumArray<float>    outputArray,    Func2<float, float, float>    f    )    {
            DenseSingleArray    arrayImpl    =    (    inputArray1 as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    arrayImpl    !=    null    );
            DenseSingleArray    arrayImpl2    =    (    inputArray2 as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    arrayImpl2    !=    null    );
            DenseSingleArray    arrayImpl3    =    (    outputArray as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    arrayImpl3    !=    null    );
            FloatElementwiseOps.    ApplyArrayArray(    arrayImpl,    arrayImpl2    ,    arrayImpl3    ,    f    );
        }
        
        /// <summary>
        /// Float element-and-scalar application, writing into outputArray.
        /// </summary>
        public    virtual    void    ApplyFunc(    INumArray<float>    inputArray,    float    arg,    INumArray<float>    outputArray,    Func2<float, float, float>    f    )    {
            DenseSingleArray    arrayImpl    =    (    inputArray as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    arrayImpl    !=    null    );
            DenseSingleArray    outputImpl    =    (    outputArray as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    outputImpl    !=    null    );
            FloatElementwiseOps    .    ApplyArrayScalar(    arrayImpl,    arg,    outputImpl,    f    );
        }
        
        /// <summary>
        /// Float unary application, writing into outputArray.
        /// </summary>
        public    virtual    void    ApplyFunc(    INumArray<float>    inputArray,    INumArray<float>    outputArray,    Func1<float, float>    f    )    {
            DenseSingleArray    arrayImpl    =    (    inputArray as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    arrayImpl    !=    null    );
            DenseSingleArray    outputImpl    =    (    outputArray as DenseSingleArray)    ;
            System.Diagnostics.Debug.    Assert(    outputImpl    !=    null    );
            FloatElementwiseOps    .    ApplyArray(    arrayImpl,    outputImpl,    f    );
        }
    }
}
