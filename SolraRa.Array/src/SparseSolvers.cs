using System;

namespace SolraRa.Array {
   /// <summary>
   /// Base Sparse Cholesky Factorization class
   /// </summary>
   /// <typeparam name="TYPE">type must be a value type</typeparam>
   [Serializable]
   public class SparseCholeskyBase<TYPE> where TYPE:struct
   {

       // The variable sCholesky is an instance of an implementation of the 
       // ISparseCholesky<> interface.
       internal ISparseCholesky<TYPE> sCholesky;

       internal void Init(ISparseNumArray<TYPE> A)
       {
           // Issue the initialize command to the package. This can be
           // quite expensive because of the conversions necessary to
           // treat different formats, precisions, indexing, and other
           // issues.
           // If the environment variable "MKL_NUM_THREADS" is set to a positive value, Start this many MKL threads
           String ev = System.Environment.GetEnvironmentVariable("MKL_NUM_THREADS");
           // If the variable is unset, 0 is passed on. A value that is not numeric makes
           // Int32.Parse throw a FormatException, and a value outside the int range throws an
           // OverflowException. Either one aborts initialization.
           int numThreads = (ev == null) ? 0 : Int32.Parse(ev);

           // The code is like this instead of just having it in the declaration
           // because the creation function needs a static class constructor to be
           // called and this cannot be guaranteed until after all field initializers
           // are called (or can it?). Also, we wanted to have this also accessible from
           // other types of constructors.
           sCholesky = LinearAlgebraFactory<ISparseCholesky<TYPE>>.Create();

           // The thread count has to be set before Initialize, because Initialize is the expensive
           // step this count is meant to apply to.
           sCholesky.NumberOfMKLThreads = numThreads;
           sCholesky.Initialize(A);
       }
    }

   /// <summary>
   /// Sparse Cholesky Factorization class
   /// </summary>
   [Serializable]
   public class SparseCholesky : SparseCholeskyBase<double> {
      
       /// <summary>
	   ///  Solves Cholesky Factorization based on the matrix A.
	   /// </summary>
       public SparseCholesky(SparseDoubleArray A)
       {
           // The checks are ordered so that a null A gives an ArgumentNullException before size0
           // is read. A non-square matrix is rejected before any factorization work is done.
           if (A == null)
           {
               throw new ArgumentNullException("A");
           }
           if (A.size0 != A.size1) {
               throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
           }
           // The constructor runs Init and then SymFactor. This means Solve can be called straight
           // after construction, with no separate call needed.
           Init(A.sparseNumArrayInterf);
           SymFactor();
       } // SparseCholesky constructor

       /// <summary>
       /// This needs to be called before "Solve" is called.
       /// </summary>
       public void SymFactor()
       {
           sCholesky.SymFactor();
       } // SymFactor

       /// <summary>
	   ///  This solved A*X=B by using Cholesky Factorization.
	   /// </summary>
       public DoubleArray Solve(DoubleArray B)
       {
           // B.Interf is read with no null check, so a null B throws a NullReferenceException
           // here.
           DoubleArray A = new DoubleArray(sCholesky.Solve(B.Interf));
           return A;
       } // Solve
   }

   /// <summary>
   /// Base Sparse LU Factorization class
   /// </summary>
   /// <typeparam name="TYPE">type must be a value type</typeparam>
   [Serializable]
   public class SparseLUBase<TYPE> where TYPE : struct
   {

       // The variable slu is an instance of an implementation of the 
       // ISparseLU<> interface.
       internal ISparseLU<TYPE> slu;

       internal void Init(ISparseNumArray<TYPE> A)
       {
           // Issue the initialize command to the package. This can be
           // quite expensive because of the conversions necessary to
           // treat different formats, precisions, indexing, and other
           // issues.
           // If the environment variable "MKL_NUM_THREADS" is set to a positive value, Start this many MKL threads
           String ev = System.Environment.GetEnvironmentVariable("MKL_NUM_THREADS");
           // If the variable is unset, 0 is used. Text that does not parse throws a
           // FormatException or an OverflowException from Int32.Parse, and slu stays null.
           int numThreads = (ev == null) ? 0 : Int32.Parse(ev);

           // The code is like this instead of just having it in the declaration
           // because the creation function needs a static class constructor to be
           // called and this cannot be guaranteed until after all field initializers
           // are called (or can it?). Also, we wanted to have this also accessible from
           // other types of constructors.
           slu = LinearAlgebraFactory<ISparseLU<TYPE>>.Create();

           // This is set before Initialize, in the same order as the Cholesky path.
           slu.NumberOfMKLThreads = numThreads;
           slu.Initialize(A);
       }
   }

   /// <summary>
   /// Sparse LU Factorization class
   /// </summary>
   [Serializable]
   public class SparseLU : SparseLUBase<double>
   {

       /// <summary>
       ///  Solves LU Factorization based on the matrix A.
       /// </summary>
       public SparseLU(SparseDoubleArray A)
       {
           // A null A is rejected before its sizes are read, and a non-square A is rejected before
           // the expensive Init runs.
           if (A == null)
           {
               throw new ArgumentNullException("A");
           }
           if (A.size0 != A.size1)
           {
               throw new ArgumentException(ArrayExceptStrings.arrayNotSquare);
           }
           // As in SparseCholesky, Init and then SymFactor run here, so Solve is ready as soon as
           // the constructor returns.
           Init(A.sparseNumArrayInterf);
           SymFactor();
       } // SparseLU constructor

       /// <summary>
       /// This needs to be called before "Solve" is called.
       /// </summary>
       public void SymFactor()
       {
           slu.SymFactor();
       } // SymFactor

       /// <summary>
       ///  This solved A*X=B by using LU Factorization.
       /// </summary>
       public DoubleArray Solve(DoubleArray B)
       {
           // B is not null-checked, so a null B throws a NullReferenceException at B.Interf.
           DoubleArray A = new DoubleArray(slu.Solve(B.Interf));
           return A;
       } // Solve
   }

} // namespace
