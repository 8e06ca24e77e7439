/*
 * Argument holders that bundle raw memory pointers with a scalar for unsafe per-element work: mean
 * arguments per element type, with int data writing double results, and a source and destination
 * pointer pair with two boxed values.
 */
using System;
using System.Runtime.CompilerServices;

namespace Numerics.Array
{
    internal class DoubleMeanArgs
    {
        public unsafe    double*    memPtr;
        public unsafe    double*    result;
        public    double    mean;
    }

    internal class FloatMeanArgs
    {
        public unsafe    float*    memPtr;
        public unsafe    float*    result;
        public    float    mean;
    }

    internal class IntMeanArgs
    {
        public unsafe    int*    memPtr;
        public unsafe    double*    result;
        public    double    mean;
    }

    internal class PointerPairArgs
    {
        public unsafe    void*    srcMemPtr;
        public unsafe    void*    destMemPtr;
        public    object    value;
        public    object    value2;
    }
}
