/*
 * Exposes a SparseBoolArray's two sizes and its CountCells value, delegating each read to the
 * wrapped sparse array.
 */
using System;

namespace SolraRa.Array {
    class SparseBoolArrayView {
        SparseBoolArray sparr;
        public SparseBoolArrayView(SparseBoolArray arr) {
            // Stored unchecked, so a null array fails on the first read.
            this.sparr = arr;
        }
        public int size0 {
            get { return sparr.size0; }
        }
        public int size1 {
            get { return sparr.size1; }
        }
        public int CountCells {
            get { return sparr.CountCells; }
        }
    }
}
