using System;
using System.Numerics;
using Numerics.Array;

/// <summary>
/// What the eigen and SVD classes share around their LAPACK calls: the check of LAPACK's info
/// and the sign convention of real eigenvectors.
/// </summary>
internal static partial class Module1
{
    /// <summary>
    /// A negative info is a bad argument; a positive one a computation that did not converge.
    /// </summary>
    internal static void CheckInfo(int info)
    {
        if (info < 0)
        {
            throw new ArrayComputationFailedException(ArrayExceptStrings.invalidType);
        }
        if (info > 0)
        {
            throw new ArrayComputationFailedException(ArrayExceptStrings.noConvergence);
        }
    }

    /// <summary>
    /// The sign convention of the eigenvectors, one per column of the row-major rows x cols block z:
    /// the first component of a column that is not negligible (above 1e-4 of its largest) is made
    /// positive. AsymEigen gives its complex vectors the same phase, so a real vector comes out
    /// the same whichever solver made it.
    /// </summary>
    internal static unsafe void FixSigns<T>(T* z, int rows, int cols) where T : unmanaged, INumber<T>
    {
        for (int j = 0; j < cols; j++)
        {
            T max = T.Zero;
            for (int i = 0; i < rows; i++)
            {
                max = T.Max(max, T.Abs(z[i * cols + j]));
            }
            T threshold = max * T.CreateChecked(1e-4);
            for (int i = 0; i < rows; i++)
            {
                if (T.Abs(z[i * cols + j]) > threshold)
                {
                    if (z[i * cols + j] < T.Zero)
                    {
                        for (int r = 0; r < rows; r++)
                        {
                            z[r * cols + j] = -z[r * cols + j];
                        }
                    }
                    break;
                }
            }
        }
    }
}
