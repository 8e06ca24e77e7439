/*
 * Declares the delegate signature shared by the interchangeable matrix-multiply routines, taking a
 * left dense operand and any right operand.
 */
namespace Numerics.Array
{
    internal partial class DenseSingleArray : FloatArray
    {
        private delegate DenseSingleArray MultMatDelegate( DenseSingleArray a, INumArray<float> b );
    }
}
