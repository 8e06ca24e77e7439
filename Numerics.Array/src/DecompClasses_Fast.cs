using System;

namespace Numerics.Array
{
	// The fast halves of the classes in DecompClasses_Slow.cs: LAPACK (potrf/potrs, getrf/getrs/
	// getri, row-major) on packed copies, in place of the managed factorizations. The LU classes
	// also get here their Decompose, which sets the sizes, tolerance and rank the rest reads.

	internal partial class FloatCholeskyDecomposition
	{
		/// <summary>
		/// Factors a copy of A as A = U'U (LAPACK spotrf on the upper triangle), with zeros below the
		/// diagonal as the managed path leaves them.
		/// </summary>
		private unsafe void DecomposeMKL(INumArray<float> A)
		{
			var value = DenseSingleArray.DeepCopyOf(A);
			m_U = value;
			if (SolraRa.Array.Module1.LAPACKE_spotrf(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'U', numrows, value.memPtr, numrows) != 0)
			{
				throw new ArrayNotPositiveDefiniteException(ArrayExceptStrings.isPosDef);
			}

			for (var i = 1; i < numrows; i++)
			{
				for (var j = 0; j < i; j++)
				{
					value[i, j] = 0f;
				}
			}
		}

		private unsafe INumArray<float> SolveMKL(INumArray<float> B)
		{
			var result = DenseSingleArray.DeepCopyOf(B);
			SolraRa.Array.Module1.LAPACKE_spotrs(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'U', numrows, result.size1, m_U.memPtr, numrows, result.memPtr, result.size1);
			return result;
		}
	}

	internal partial class DoubleCholeskyDecomposition
	{
		/// <summary>
		/// Factors a copy of A as A = U'U (LAPACK dpotrf on the upper triangle), with zeros below the
		/// diagonal as the managed path leaves them.
		/// </summary>
		private unsafe void DecomposeMKL(INumArray<double> A)
		{
			var value = DenseMatrix.DeepCopyOf(A);
			m_U = value;
			if (SolraRa.Array.Module1.LAPACKE_dpotrf(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'U', numrows, value.memPtr, numrows) != 0)
			{
				throw new ArrayNotPositiveDefiniteException(ArrayExceptStrings.isPosDef);
			}

			for (var i = 1; i < numrows; i++)
			{
				for (var j = 0; j < i; j++)
				{
					value[i, j] = 0.0;
				}
			}
		}

		private unsafe INumArray<double> SolveMKL(INumArray<double> B)
		{
			var result = DenseMatrix.DeepCopyOf(B);
			SolraRa.Array.Module1.LAPACKE_dpotrs(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'U', numrows, result.size1, m_U.memPtr, numrows, result.memPtr, result.size1);
			return result;
		}
	}

	internal partial class FloatLUDecomposition
	{
		/// <summary>
		/// LAPACK's 1-based pivots from DecomposeMKL, as getrs and getri take them; pivv keeps them
		/// as long for PermMatrix.
		/// </summary>
		private int[] lapackPivots;

		/// <summary>
		/// Factors a copy of the square matrix A with partial pivoting. The tolerance is maxDim
		/// times the one-norm times float epsilon, as in the QR classes; the default rank counts
		/// the diagonal entries of U that reach it.
		/// </summary>
		public virtual void Decompose(INumArray<float> A)
		{
			if (A == null)
			{
				throw new ArgumentNullException("A");
			}

			if (A.size0 == 0 || A.size1 == 0)
			{
				throw new ArgumentException(ArrayExceptStrings.zeroSize);
			}

			m_A = A;
			numrows = A.size0;
			numcols = A.size1;
			minDim = Math.Min(numrows, numcols);
			maxDim = Math.Max(numrows, numcols);
			norm = FloatStatisticsOps.OneNorm(A as DenseSingleArray);
			def_tolerance = (float)((double)maxDim * norm * 1.1920928955078125e-07);
			if (ArrayInternalSettings.GetFastMathEnabled())
			{
				DecomposeMKL(A);
			}
			else
			{
				DecomposeSlow(A);
			}

			def_rank = 0;
			for (var i = 0; i < minDim; i++)
			{
				if (Math.Abs(m_LU[i, i]) >= def_tolerance)
				{
					def_rank++;
				}
			}
		}

		/// <summary>
		/// LAPACK sgetrf on a copy of A; its pivots are kept 1-based, as PermMatrix reads them, and
		/// iDet gets the sign of the row permutation as in the managed path. An exactly singular
		/// U is no error here: the rank shows it.
		/// </summary>
		private unsafe void DecomposeMKL(INumArray<float> A)
		{
			if (A.size0 != A.size1)
			{
				throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
			}

			var num = A.size0;
			var value = DenseSingleArray.DeepCopyOf(A);
			m_LU = value;
			lapackPivots = new int[num];
			fixed (int* ipiv = lapackPivots)
			{
				SolraRa.Array.Module1.LAPACKE_sgetrf(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, num, num, value.memPtr, num, ipiv);
			}

			pivv = System.Array.ConvertAll(lapackPivots, p => (long)p);
			iDet = Module1.PivotSign(lapackPivots);
		}

		private unsafe INumArray<float> InvMKL()
		{
			var value = DenseSingleArray.DeepCopyOf(m_LU);
			var n = value.size0;
			fixed (int* ipiv = lapackPivots)
			{
				SolraRa.Array.Module1.LAPACKE_sgetri(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, n, value.memPtr, n, ipiv);
			}

			return value;
		}

		private unsafe INumArray<float> SolveMKL(INumArray<float> B)
		{
			var value = DenseSingleArray.DeepCopyOf(B);
			fixed (int* ipiv = lapackPivots)
			{
				SolraRa.Array.Module1.LAPACKE_sgetrs(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'N', numrows, value.size1, m_LU.memPtr, numrows, ipiv, value.memPtr, value.size1);
			}

			return value;
		}
	}

	internal partial class DoubleLUDecomposition
	{
		/// <summary>
		/// LAPACK's 1-based pivots from DecomposeMKL, as getrs and getri take them; pivv keeps them
		/// as long for PermMatrix.
		/// </summary>
		private int[] lapackPivots;

		/// <summary>
		/// Factors a copy of the square matrix A with partial pivoting. The tolerance is maxDim
		/// times the one-norm times double epsilon, as in the QR classes; the default rank counts
		/// the diagonal entries of U that reach it.
		/// </summary>
		public virtual void Decompose(INumArray<double> A)
		{
			if (A == null)
			{
				throw new ArgumentNullException("A");
			}

			if (A.size0 == 0 || A.size1 == 0)
			{
				throw new ArgumentException(ArrayExceptStrings.zeroSize);
			}

			m_A = A;
			numrows = A.size0;
			numcols = A.size1;
			minDim = Math.Min(numrows, numcols);
			maxDim = Math.Max(numrows, numcols);
			norm = DoubleArrayOperations.OneNorm(A as DenseMatrix);
			def_tolerance = maxDim * norm * 2.220446049250313e-16;
			if (ArrayInternalSettings.GetFastMathEnabled())
			{
				DecomposeMKL(A);
			}
			else
			{
				DecomposeSlow(A);
			}

			def_rank = 0;
			for (var i = 0; i < minDim; i++)
			{
				if (Math.Abs(m_LU[i, i]) >= def_tolerance)
				{
					def_rank++;
				}
			}
		}

		/// <summary>
		/// LAPACK dgetrf on a copy of A; its pivots are kept 1-based, as PermMatrix reads them, and
		/// iDet gets the sign of the row permutation as in the managed path. An exactly singular
		/// U is no error here: the rank shows it.
		/// </summary>
		private void DecomposeMKL(INumArray<double> A)
		{
			if (A.size0 != A.size1)
			{
				throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
			}

			var num = A.size0;
			var value = DenseMatrix.DeepCopyOf(A);
			m_LU = value;
			lapackPivots = Module1.LUFactor(value, out _);
			pivv = System.Array.ConvertAll(lapackPivots, p => (long)p);
			iDet = Module1.PivotSign(lapackPivots);
		}

		private unsafe INumArray<double> InvMKL()
		{
			var value = DenseMatrix.DeepCopyOf(m_LU);
			var n = value.size0;
			fixed (int* ipiv = lapackPivots)
			{
				SolraRa.Array.Module1.LAPACKE_dgetri(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, n, value.memPtr, n, ipiv);
			}

			return value;
		}

		private unsafe INumArray<double> SolveMKL(INumArray<double> B)
		{
			var value = DenseMatrix.DeepCopyOf(B);
			fixed (int* ipiv = lapackPivots)
			{
				SolraRa.Array.Module1.LAPACKE_dgetrs(SolraRa.Array.Module1.LAPACK_ROW_MAJOR, (byte)'N', numrows, value.size1, m_LU.memPtr, numrows, ipiv, value.memPtr, value.size1);
			}

			return value;
		}
	}
}
