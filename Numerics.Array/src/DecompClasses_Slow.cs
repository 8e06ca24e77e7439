/*
 * Cholesky and LU factorisations for float and double matrices. On every call they choose between
 * a fast-math path (the MKL methods) and a managed path built on the dense array types' own
 * Cholesky, LU, ForwardSub and BackSub. The factor, pivot vector and row count left by
 * decomposition are read by Solve, Inv, Rank and the property getters, so decomposition has to run
 * first. ArrayInternalSettings.GetFastMathEnabled is read again on each call, and PermMatrix shows
 * that the two paths store pivots differently (1-based and 0-based). So factorising and solving
 * should happen under the same setting. Dispose releases the dense factor arrays.
 */
using MatrixInterf;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Numerics.Array
{
	[Serializable]
	internal partial class FloatCholeskyDecomposition : ICholesky<float>, IDisposable
	{
		/// <summary>
		/// Upper-triangular factor U with A = Uᵀ·U after a successful managed decomposition; null
		/// before that.
		/// </summary>
		private DenseSingleArray m_U;

		/// <summary>
		/// Row count of the last decomposed matrix. It is 0 until Decompose runs, so until then
		/// Solve rejects any B with rows.
		/// </summary>
		private int numrows;

		public virtual INumArray<float> UpperTriangular
		{
			get
			{
				// Checked only in debug builds; in release an undecomposed instance returns null.
				Debug.Assert(m_U != null);
				return m_U;
			}
		}

		INumArray<float> ICholesky<float>.U => UpperTriangular;

		public FloatCholeskyDecomposition()
		{
		}

		private void m_Dispose()
		{
			IDisposable disposable = m_U;
			disposable?.Dispose();
		}

		/// <summary>
		/// Rejects null, empty and non-square input before choosing a path. The zero-size test
		/// comes first, so a 0×3 array reports zeroSize, not arrayNotSquare.
		/// </summary>
		public virtual void Decompose(INumArray<float> A)
		{
			if (A == null)
			{
				throw new ArgumentNullException("A");
			}

			if (A.size0 != 0 && A.size1 != 0)
			{
				if (A.size0 != A.size1)
				{
					throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
				}

				// Recorded before factorising, so it is set even if the factorisation below
				// throws.
				numrows = A.size0;
				if (ArrayInternalSettings.GetFastMathEnabled())
				{
					DecomposeMKL(A);
				}
				else
				{
					// m_U is assigned before Cholesky runs, so if the factorisation fails the
					// instance keeps the partly processed array and Dispose still releases it.
					var value = DenseSingleArray.DeepCopyOf(A);
					m_U = value;
					value.Cholesky();
				}
			}
			else
			{
				throw new ArgumentException(ArrayExceptStrings.zeroSize);
			}
		}
		/// <summary>
		/// Same copy-then-factor steps as the else branch of Decompose, without its argument
		/// checks.
		/// </summary>
		private void DecomposeSlow(INumArray<float> A)
		{
			var value = DenseSingleArray.DeepCopyOf(A);
			m_U = value;
			value.Cholesky();
		}

		public virtual INumArray<float> Solve(INumArray<float> B)
		{
			if (B == null)
			{
				throw new ArgumentNullException("B");
			}

			if (B.size0 != numrows)
			{
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}

			if (ArrayInternalSettings.GetFastMathEnabled())
			{
				return SolveMKL(B);
			}

			return SolveSlow(B);
		}
		/// <summary>
		/// Solves A·X = B with two triangular solves on a copy of B.
		/// </summary>
		private INumArray<float> SolveSlow(INumArray<float> B)
		{
			if (m_U.size0 != B.size0)
			{
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}

			// First Uᵀ·Y = B by forward substitution on the transposed factor, then U·X = Y by
			// back substitution, each overwriting the copy in place. The cast requires Transpose
			// to return a DenseSingleArray.
			var result = DenseSingleArray.DeepCopyOf(B);
			((DenseSingleArray)m_U.Transpose()).ForwardSub(result);
			m_U.BackSub(result);
			return result;
		}

		/// <summary>
		/// Only a disposing call releases m_U; a false argument releases nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				IDisposable disposable = m_U;
				disposable?.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	[Serializable]
	internal partial class DoubleCholeskyDecomposition : ICholesky<double>, IDisposable
	{
		/// <summary>
		/// Same role as the float class's m_U, holding a double-valued DenseMatrix.
		/// </summary>
		private DenseMatrix m_U;

		private int numrows;

		public virtual INumArray<double> UpperTriangular
		{
			get
			{
				Debug.Assert(m_U != null);
				return m_U;
			}
		}

		INumArray<double> ICholesky<double>.U => UpperTriangular;

		public DoubleCholeskyDecomposition()
		{
		}

		private void m_Dispose()
		{
			IDisposable disposable = m_U;
			disposable?.Dispose();
		}

		/// <summary>
		/// Mirrors the float Decompose: same check order, same dispatch, and m_U is set before
		/// Cholesky runs.
		/// </summary>
		public virtual void Decompose(INumArray<double> A)
		{
			if (A == null)
			{
				throw new ArgumentNullException("A");
			}

			if (A.size0 != 0 && A.size1 != 0)
			{
				if (A.size0 != A.size1)
				{
					throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
				}

				numrows = A.size0;
				if (ArrayInternalSettings.GetFastMathEnabled())
				{
					DecomposeMKL(A);
				}
				else
				{
					var value = DenseMatrix.DeepCopyOf(A);
					m_U = value;
					value.Cholesky();
				}
			}
			else
			{
				throw new ArgumentException(ArrayExceptStrings.zeroSize);
			}
		}
		private void DecomposeSlow(INumArray<double> A)
		{
			var value = DenseMatrix.DeepCopyOf(A);
			m_U = value;
			value.Cholesky();
		}

		public virtual INumArray<double> Solve(INumArray<double> B)
		{
			if (B == null)
			{
				throw new ArgumentNullException("B");
			}

			if (B.size0 != numrows)
			{
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}

			if (ArrayInternalSettings.GetFastMathEnabled())
			{
				return SolveMKL(B);
			}

			return SolveSlow(B);
		}
		/// <summary>
		/// Same two triangular solves as the float SolveSlow, with the transpose cast to
		/// DenseMatrix.
		/// </summary>
		private INumArray<double> SolveSlow(INumArray<double> B)
		{
			if (m_U.size0 != B.size0)
			{
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}

			var result = DenseMatrix.DeepCopyOf(B);
			((DenseMatrix)m_U.Transpose()).ForwardSub(result);
			m_U.BackSub(result);
			return result;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				IDisposable disposable = m_U;
				disposable?.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	[Serializable]
	internal partial class FloatLUDecomposition : FloatTolerances, ILU<float>, IDisposable
	{
		private INumArray<float> m_A;

		private DenseSingleArray m_LU;

		private DenseSingleArray m_L;

		private DenseSingleArray m_U;

		/// <summary>
		/// Row pivot indices from factorisation, 1-based after the fast-math path and 0-based after
		/// the managed path, as PermMatrix reads them.
		/// </summary>
		private long[] pivv;

		/// <summary>
		/// Bounds the diagonal scan in Rank(float).
		/// </summary>
		private int minDim;

		private int maxDim;

		private int numrows;

		private int numcols;

		/// <summary>
		/// Receives the int result of the LU call in DecomposeSlow.
		/// </summary>
		private int iDet;

		/// <summary>
		/// Tolerance passed to the managed LU. Rank(float) called with this same value returns
		/// def_rank without rescanning.
		/// </summary>
		private float def_tolerance;

		/// <summary>
		/// Stored rank returned by Rank(); Inv and Solve use it to refuse singular matrices.
		/// </summary>
		private int def_rank;

		private float norm;

		private float infnorm;

		public virtual int Rank()
		{
			return def_rank;
		}

		public virtual INumArray<float> LU
		{
			get
			{
				Debug.Assert(m_LU != null);
				return m_LU;
			}
		}

		/// <summary>
		/// Builds the row permutation by applying the recorded pivot swaps to an n×n identity, from
		/// row 0 upward. Order matters, because each swap acts on the rows left by the earlier
		/// ones.
		/// </summary>
		public virtual INumArray<float> PermMatrix
		{
			get
			{
				var value = new DenseSingleArray(m_LU.size0, m_LU.size0);
				value.FillIdentity();
				long[] pivots;
				int row;
				int rowIndex;
				int pivot;
				int pivotIndex;
				DenseSingleArray pivotRow;
				DenseSingleArray currentRow;
				if (ArrayInternalSettings.GetFastMathEnabled())
				{
					rowIndex = 0;
					pivots = pivv;
					if (0 < pivots.Length)
					{
						do
						{
							// Fast-math pivots are 1-based as in LAPACK getrf, so 1 is subtracted.
							// For example, pivv = {3, 3, 3} swaps rows 0 and 2, then rows 1 and 2,
							// then row 2 with itself.
							pivotIndex = (int)pivots[rowIndex] - 1;
							DenseSingleArray m;
							DenseSingleArray value2 = value.GetRow(rowIndex);
							m = value.GetRow(pivotIndex);
							value.SetRow(rowIndex, m);
							value.SetRow(pivotIndex, value2);
							rowIndex++;
							pivots = pivv;
						}
						while (rowIndex < pivots.Length);
					}
				}
				else
				{
					row = 0;
					pivots = pivv;
					// The managed path reads 0-based pivots and applies only the first Length − 1
					// of them, so a 1×1 matrix yields the identity unchanged.
					if (0 < pivots.Length - 1)
					{
						do
						{
							pivot = (int)pivots[row];
							currentRow = value.GetRow(row);
							pivotRow = value.GetRow(pivot);
							value.SetRow(row, pivotRow);
							value.SetRow(pivot, currentRow);
							row++;
							pivots = pivv;
						}
						while (row < pivots.Length - 1);
					}
				}

				return value;
			}
		}

		/// <summary>
		/// A negative tolerance or the default tolerance returns the stored rank. Any other value
		/// counts the diagonal entries of the combined LU factor whose magnitude reaches it:
		/// diagonal {5, 0.001, 0} with tolerance 0.01 gives 1. A NaN tolerance passes the test but
		/// matches no entry, so it gives 0.
		/// </summary>
		public virtual int Rank(float tolerance)
		{
			// Both sides are widened to double, which leaves float equality unchanged.
			if (!(tolerance < 0f) && (double)tolerance != (double)def_tolerance)
			{
				var count = 0;
				var i = 0;
				if (0 < minDim)
				{
					do
					{
						if (Math.Abs(((FloatArray)m_LU)[i, i]) >= tolerance)
						{
							count++;
						}

						i++;
					}
					while (i < minDim);
				}

				return count;
			}

			return def_rank;
		}

		/// <summary>
		/// Refuses non-square or rank-deficient factors before dispatching; a 3×3 factor with
		/// def_rank 2 throws arraySingular.
		/// </summary>
		public virtual INumArray<float> Inv()
		{
			if (m_LU.size0 != m_LU.size1)
			{
				throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
			}

			if (def_rank < m_LU.size0)
			{
				throw new ArrayComputationFailedException(ArrayExceptStrings.arraySingular);
			}

			if (ArrayInternalSettings.GetFastMathEnabled())
			{
				return InvMKL();
			}

			return InvSlow();
		}

		/// <summary>
		/// Checks run in the order null, square, row count, rank, so a singular matrix with a
		/// mismatched B reports the size mismatch first.
		/// </summary>
		public virtual INumArray<float> Solve(INumArray<float> B)
		{
			if (B == null)
			{
				throw new ArgumentNullException("B");
			}

			if (m_LU.size0 != m_LU.size1)
			{
				throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
			}

			var rows = numrows;
			if (B.size0 != rows)
			{
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}

			if (def_rank < rows)
			{
				throw new ArrayComputationFailedException("The system cannot be solved: the matrix is singular or close to singular.");
			}

			if (ArrayInternalSettings.GetFastMathEnabled())
			{
				return SolveMKL(B);
			}

			return SolveSlow(B);
		}

		public FloatLUDecomposition()
		{
		}
		/// <summary>
		/// Releases the three dense factor arrays, skipping any that are null.
		/// </summary>
		private void m_Dispose()
		{
			IDisposable disposable = m_LU;
			disposable?.Dispose();
			IDisposable disposable2 = m_L;
			disposable2?.Dispose();
			IDisposable disposable3 = m_U;
			disposable3?.Dispose();
		}


		/// <summary>
		/// Factorises the copy in place, leaving combined L and U in m_LU. The row pivots go into
		/// pivv, which is sized to the row count before the call fills it.
		/// </summary>
		private void DecomposeSlow(INumArray<float> A)
		{
			if (A.size0 != A.size1)
			{
				throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
			}

			var rows = A.size0;
			var value = DenseSingleArray.DeepCopyOf(A);
			m_LU = value;
			var value2 = value;
			pivv = new long[rows];
			iDet = value2.LU(pivv, def_tolerance);
		}
		/// <summary>
		/// Inverts by solving against the identity through the public Solve, so the square, rank
		/// and fast-math checks run once more.
		/// </summary>
		private INumArray<float> InvSlow()
		{
			var value = new DenseSingleArray(m_LU.size0, m_LU.size1);
			value.FillIdentity();
			return Solve(value);
		}
		/// <summary>
		/// Works on a copy of B: ForwardSub applies the pivots and the lower part, then BackSub
		/// solves with the upper part.
		/// </summary>
		private INumArray<float> SolveSlow(INumArray<float> B)
		{
			var value = DenseSingleArray.DeepCopyOf(B);
			var lU = m_LU;
			lU.ForwardSub(value, pivv);
			lU.BackSub(value);
			return value;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				m_Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	[Serializable]
	internal partial class DoubleLUDecomposition : DoubleTolerances, ILU<double>, IDisposable
	{
		private INumArray<double> m_A;

		private DenseMatrix m_LU;

		private DenseMatrix m_L;

		private DenseMatrix m_U;

		private long[] pivv;
		private int minDim;

		private int maxDim;

		private int numrows;

		private int numcols;

		private int iDet;

		private double def_tolerance;

		private int def_rank;

		private double norm;

		private double infnorm;

		public virtual int Rank()
		{
			return def_rank;
		}

		public virtual INumArray<double> LU
		{
			get
			{
				Debug.Assert(m_LU != null);
				return m_LU;
			}
		}

		/// <summary>
		/// Same construction as the float PermMatrix, on DenseMatrix rows.
		/// </summary>
		public virtual INumArray<double> PermMatrix
		{
			get
			{
				var value = new DenseMatrix(m_LU.size0, m_LU.size0);
				value.FillIdentity();
				long[] pivots;
				int row;
				int rowIndex;
				int pivot;
				int pivotIndex;
				DenseMatrix pivotRow;
				DenseMatrix currentRow;
				if (ArrayInternalSettings.GetFastMathEnabled())
				{
					rowIndex = 0;
					pivots = pivv;
					if (0 < pivots.Length)
					{
						do
						{
							pivotIndex = (int)pivots[rowIndex] - 1;
							DenseMatrix m;
							DenseMatrix value2 = value.GetRow(rowIndex);
							m = value.GetRow(pivotIndex);
							value.SetRow(rowIndex, m);
							value.SetRow(pivotIndex, value2);
							rowIndex++;
							pivots = pivv;
						}
						while (rowIndex < pivots.Length);
					}
				}
				else
				{
					row = 0;
					pivots = pivv;
					if (0 < pivots.Length - 1)
					{
						do
						{
							pivot = (int)pivots[row];
							currentRow = value.GetRow(row);
							pivotRow = value.GetRow(pivot);
							value.SetRow(row, pivotRow);
							value.SetRow(pivot, currentRow);
							row++;
							pivots = pivv;
						}
						while (row < pivots.Length - 1);
					}
				}

				return value;
			}
		}

		/// <summary>
		/// Same rule as Rank(float), but the diagonal is read through NativeDoubleArray and
		/// compared directly in double.
		/// </summary>
		public virtual int Rank(double tolerance)
		{
			if (!(tolerance < 0.0) && tolerance != def_tolerance)
			{
				var count = 0;
				var i = 0;
				if (0 < minDim)
				{
					do
					{
						if (Math.Abs(((NativeDoubleArray)m_LU)[i, i]) >= tolerance)
						{
							count++;
						}

						i++;
					}
					while (i < minDim);
				}

				return count;
			}

			return def_rank;
		}

		public virtual INumArray<double> Inv()
		{
			if (m_LU.size0 != m_LU.size1)
			{
				throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
			}

			if (def_rank < m_LU.size0)
			{
				throw new ArrayComputationFailedException(ArrayExceptStrings.arraySingular);
			}

			if (ArrayInternalSettings.GetFastMathEnabled())
			{
				return InvMKL();
			}

			return InvSlow();
		}

		public virtual INumArray<double> Solve(INumArray<double> B)
		{
			if (B == null)
			{
				throw new ArgumentNullException("B");
			}

			if (m_LU.size0 != m_LU.size1)
			{
				throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
			}

			var rows = numrows;
			if (B.size0 != rows)
			{
				throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);
			}

			if (def_rank < rows)
			{
				throw new ArrayComputationFailedException("The system cannot be solved: the matrix is singular or close to singular.");
			}

			if (ArrayInternalSettings.GetFastMathEnabled())
			{
				return SolveMKL(B);
			}

			return SolveSlow(B);
		}

		public DoubleLUDecomposition()
		{
		}
		private void m_Dispose()
		{
			IDisposable disposable = m_LU;
			disposable?.Dispose();
			IDisposable disposable2 = m_L;
			disposable2?.Dispose();
			IDisposable disposable3 = m_U;
			disposable3?.Dispose();
		}


		/// <summary>
		/// Double counterpart of the float DecomposeSlow: same square check, copy, pivot sizing and
		/// in-place LU.
		/// </summary>
		private void DecomposeSlow(INumArray<double> A)
		{
			if (A.size0 != A.size1)
			{
				throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
			}

			var rows = A.size0;
			var value = DenseMatrix.DeepCopyOf(A);
			m_LU = value;
			var value2 = value;
			pivv = new long[rows];
			iDet = value2.LU(pivv, def_tolerance);
		}
		private INumArray<double> InvSlow()
		{
			var value = new DenseMatrix(m_LU.size0, m_LU.size1);
			value.FillIdentity();
			return Solve(value);
		}
		private INumArray<double> SolveSlow(INumArray<double> B)
		{
			var value = DenseMatrix.DeepCopyOf(B);
			var lU = m_LU;
			lU.ForwardSub(value, pivv);
			lU.BackSub(value);
			return value;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				m_Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
