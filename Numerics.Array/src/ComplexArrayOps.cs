/*
 * Internal IMelvaraInternalArrayOps implementation over Complex and double, with only an empty
 * constructor.
 */
using System;
using System.Numerics;
using MatrixInterf;

namespace Numerics.Array
{
    internal class ComplexArrayOps : IMelvaraInternalArrayOps<Complex, Complex, double>
    {
        public ComplexArrayOps()
        {
        }
    }
}
