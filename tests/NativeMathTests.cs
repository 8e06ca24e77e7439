using SolraRa.Array;
using Xunit;

namespace SolraRa.Tests
{
    /// <summary>
    /// The front end's raw BLAS and vector-math wrappers, called from C# as their users do.
    /// </summary>
    public unsafe class NativeMathTests
    {
        [Fact]
        public void GemmMultipliesRowMajorMatrices()
        {
            double[] a = { 1, 2, 3, 4, 5, 6 };
            double[] b = { 7, 8, 9, 10, 11, 12 };
            double[] c = new double[4];
            float[] af = { 1, 2, 3, 4, 5, 6 };
            float[] bf = { 7, 8, 9, 10, 11, 12 };
            float[] cf = new float[4];
            fixed (double* pa = a, pb = b, pc = c)
            {
                MKLFunc.MKLFunc_gemm_rm(2, 2, 3, 1.0, pa, 3, pb, 2, 0.0, pc, 2);
            }
            fixed (float* pa = af, pb = bf, pc = cf)
            {
                MKLFunc.MKLFunc_gemm_rm(2, 2, 3, 1.0f, pa, 3, pb, 2, 0.0f, pc, 2);
            }
            Assert.Equal(new double[] { 58, 64, 139, 154 }, c);
            Assert.Equal(new float[] { 58, 64, 139, 154 }, cf);
        }

        [Fact]
        public void GemvMultipliesTransposed()
        {
            double[] a = { 1, 2, 3, 4, 5, 6 };
            double[] x = { 1, 1 };
            double[] y = new double[3];
            fixed (double* pa = a, px = x, py = y)
            {
                MKLFunc.MKLFunc_gemv_rm_t(2, 3, 1.0, pa, 3, true, px, 1, 0.0, py, 1);
            }
            Assert.Equal(new double[] { 5, 7, 9 }, y);
        }

        [Fact]
        public void VectorMathComputesEachElement()
        {
            double[] a = { 4, 2.5, -2.5 };
            double[] b = { 0.5, 2, -1 };
            double[] r = new double[3];
            double[] frac = new double[3];
            fixed (double* pa = a, pb = b, pr = r, pf = frac)
            {
                VMLFunc.VMLFunc_sqrt(1, pa, pr);
                Assert.Equal(2.0, r[0]);
                VMLFunc.VMLFunc_pow(2, pa, pb, pr);
                Assert.Equal(new[] { 2.0, 6.25 }, new[] { r[0], r[1] });
                VMLFunc.VMLFunc_atan2(3, pa, pb, pr);
                Assert.Equal(System.Math.Atan2(-2.5, -1), r[2], 12);
                VMLFunc.VMLFunc_modf(3, pa, pr, pf);
                Assert.Equal(new double[] { 4, 2, -2 }, r);
                Assert.Equal(new double[] { 0, 0.5, -0.5 }, frac);
            }
        }
    }
}
