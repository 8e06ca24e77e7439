/*
 * Wraps a DoubleArray and forwards each shape query to it on every read, so the sizes seen here
 * change when the array changes.
 */
using System;

namespace SolraRa.Array {
    class DoubleArrayView {
        DoubleArray arr;
        public DoubleArrayView(DoubleArray arr) {
            // There is no null check, so a null argument surfaces as a NullReferenceException on
            // the first property read.
            this.arr = arr;
        }
        public int size0 {
            get { return arr.size0; }
        }
        public int size1 {
            get { return arr.size1; }
        }
        public int[] Size {
            get { return arr.Size; }
        }
        public int Length {
            get { return arr.Length; }
        }
        public bool IsVector {
            get { return arr.IsVector(); }
        }

        public int NumDim {
            get { return arr.NumDim; }
        }
    }
}
