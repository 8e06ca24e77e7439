/*
 * Checks the sparse Cholesky and LU solvers from Python console scripts. The scripts build a
 * symmetric positive definite and a non-symmetric 5 x 5 SparseDoubleArray, solve against their
 * right-hand sides and print whether the largest absolute residual is below 1e-12. The same LU
 * script serves the default run and the run with MKL_NUM_THREADS, and a non-square array must be
 * refused by both solvers.
 */
using System.Collections.Generic;
using Xunit;

namespace SolraRa.Tests
{
    /// <summary>
    /// SparseCholesky and SparseLU from the console.
    /// </summary>
    public class SparseSolverTests
    {
        const string Header = "from SolraRa.Array import *\nfrom MatrixInterf import *\n";

        // a symmetric positive definite 5 x 5 (tridiagonal 4, -1 with corners 0.5) and b = 1..5
        const string Spd =
            "a = SparseDoubleArray(5, 5, SparseStorageFormat.CompressedRow)\n" +
            "for i in range(5): a[i,i] = 4.0\n\n" +
            "for i in range(4): a[i,i+1] = -1.0; a[i+1,i] = -1.0\n\n" +
            "a[0,4] = 0.5; a[4,0] = 0.5\n" +
            "b = DoubleArray(5)\n" +
            "for i in range(5): b[i] = i + 1.0\n\n";

        // a non-symmetric 5 x 5 and two right-hand sides
        const string Unsym =
            "u = SparseDoubleArray(5, 5, SparseStorageFormat.CompressedRow)\n" +
            "for i in range(5): u[i,i] = i + 1.0; u[i,(i+2)%5] = 2.0\n\n" +
            "u[0,1] = -3.0\n" +
            "B = DoubleArray(5, 2)\n" +
            "for i in range(5): B[i,0] = i + 1.0; B[i,1] = i * i - 2.0\n\n";

        /// <summary>
        /// Multiplies u by X entry by entry in Python and takes the largest absolute difference
        /// from B over all 5 x 2 entries.
        /// </summary>
        const string LUResidual =
            "X = SparseLU(u).Solve(B)\n" +
            "r = max([abs(sum([u[i,j] * X[j,k] for j in range(5)]) - B[i,k]) for i in range(5) for k in range(2)])\n" +
            "print('lu %d %d %s' % (X.size0, X.size1, r < 1e-12))\n";

        [Fact]
        public void CholeskySolvesSpd()
        {
            // Besides the residual, x[0] is printed to four places to pin the actual value.
            string output = PythonConsole.Run(Header + Spd +
                "x = SparseCholesky(a).Solve(b)\n" +
                "r = max([abs(sum([a[i,j] * x[j] for j in range(5)]) - b[i]) for i in range(5)])\n" +
                "print('chol %d %s %.4f' % (x.Length, r < 1e-12, x[0]))\n");
            Assert.Contains("chol 5 True 0.2738", output);
        }

        [Fact]
        public void LUSolvesTwoRightHandSides()
        {
            // B's second column, i*i - 2, runs -2, -1, 2, 7, 14, so the two right-hand sides
            // differ.
            string output = PythonConsole.Run(Header + Unsym + LUResidual);
            Assert.Contains("lu 5 2 True", output);
        }

        [Fact]
        public void NonSquareGivesArrayNotSquare()
        {
            // For a 5 x 4 array, both constructors must raise ValueError with the square-array
            // message before any Solve is called.
            string output = PythonConsole.Run(Header +
                "n = SparseDoubleArray(5, 4, SparseStorageFormat.CompressedRow)\n" +
                "try:\n    SparseCholesky(n)\nexcept ValueError as e:\n    print('chol: %s' % e)\n\n" +
                "try:\n    SparseLU(n)\nexcept ValueError as e:\n    print('lu: %s' % e)\n\n");
            Assert.Contains("chol: The array must be square.", output);
            Assert.Contains("lu: The array must be square.", output);
        }

        [Fact]
        public void SolvesWithTwoMklThreads()
        {
            // The dictionary passes MKL_NUM_THREADS=2 to the console run, and the same LU residual
            // check must still pass.
            string output = PythonConsole.Run(Header + Unsym + LUResidual,
                new Dictionary<string, string> { { "MKL_NUM_THREADS", "2" } });
            Assert.Contains("lu 5 2 True", output);
        }
    }
}
