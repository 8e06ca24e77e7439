/*
 * Element-wise arithmetic, deep copy and broadcast copy for complex arrays of any rank, with a
 * fast path for rank two or less. The fast path uses the cached fields sizedim0/sizedim1,
 * stride0/stride1 and offset, while higher ranks go through the MultiDimIndex in md (sizes,
 * strides, numElements, contiguous). SizeInitND fills both sets of fields from one size list. The
 * arithmetic methods then read elements through raw pointers starting at this.offset, stepping
 * rows by stride0 and columns by stride1, and write into an output array whose columns are packed.
 * Callers pass pointers to each array's memory, and each pointer must belong to the array passed
 * with it. Defining DEBUG here keeps this file's Debug.Assert checks compiled in.
 */
#define DEBUG
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace ComplexArrays.Array
{
	
[Serializable()]
	internal partial class ComplexNDArray : ISerializable {
		/// <summary>
		/// Builds a new array on each call, so callers may change it freely; rank 2 reads the
		/// cached sizedim fields, and every other rank, including rank 1, copies md.sizes.
		/// </summary>
		public virtual int[] Size {
			get {
				if (this.numdim == 2) {
					int[] ret = new int[2];
					ret[0] = this.sizedim0;
					ret[1] = this.sizedim1;
					return ret;
				}
				else {
					// Any rank other than 2 relies on md having been set, for example by
					// SizeInitND.
					Debug.Assert(md != null);
					int[] ret = new int[this.numdim];
					for (int i = 0; i < this.numdim; i++) {
					    ret[i] = md.sizes[i];
					}
					return ret;
				}
			}
		}
		/// <summary>
		/// Records the rank and shape, builds md, and returns the total element count. A zero size
		/// returns 0 early, leaving len and the 2-D fields unchanged. A negative size met before
		/// any zero throws ArgumentException.
		/// </summary>
		protected int SizeInitND(IList<int> sizes) {
			Debug.Assert(sizes != null);
			this.numdim = sizes.Count;
			int[] sizes_array = new int [this.numdim];
			for (int i = 0; i < sizes_array.Length; i++)
				sizes_array[i] = sizes[i];
			int lenel = 1;
			// The scan returns at the first zero, so only the sizes before it are checked for
			// being negative.
			foreach (int size in sizes) {
			    if (size == 0) {
			        hasZeroSize = true;
			        this.md = new MultiDimIndex(sizes_array, 0);
			        return 0; // 0 total length ...
			    } else if (size < 0) {
				    throw new System.ArgumentException (ArrayExceptStrings.negIndex);
			    }
			}
			// Total length is the product of all sizes; {2,3,4} gives 24.
			for (int i = 0; i < numdim; ++i) {
				lenel *= sizes [i];
			}
			this.md = new MultiDimIndex(sizes_array, lenel);
			this.len = lenel;
			// Precondition: sizes has at least two entries, because both are read here and
			// md.strides[1] is read below.
			this.sizedim0 = sizes [0];
			this.sizedim1 = sizes [1];
			// A fresh layout starts at element 0 with unit steps, so the 2-D loops elsewhere visit
			// the whole buffer.
			this.minidx1 = this.minidx0 = 0;
			this.step1 = this.step0 = 1;
			this.offset = 0;
			// The 2-D loops in the other methods step by these mirrors of the first two md
			// strides.
			this.stride0 = this.md.strides[0];
			this.stride1 = this.md.strides[1];
			return lenel;
		}
		/// <summary>
		/// Flat position is offset plus the sum of index times stride; with strides {12,4,1} and
		/// offset 0, indices {1,2,3} give 12+8+3 = 23. Nothing here checks the indices against the
		/// sizes.
		/// </summary>
		protected int GetIndexMultiDim(IList<int> indices)
		{
			Debug.Assert(md != null);
			int index = this.offset;
			for (int i = 0; i < indices.Count; ++i)
			{
			    index += indices[i] * md.strides[i];
			}
			return index;
		}
		/// <summary>
		/// Copies this array's visible elements, from a view of rank two or less, into arrayCopy's
		/// memory, using one of three strategies depending on how this array's rows and columns are
		/// laid out.
		/// </summary>
		unsafe protected void CopyDeep(Complex* thisMemPtr, ComplexNDArray arrayCopy, Complex* arrayCopyMemPtr) {
			Debug.Assert (this.numdim <= 2);
			Complex* src = thisMemPtr + this.offset;
			if (this.stride1 == 1) {
				// Unit column stride with a row stride equal to the row length means the rows lie
				// back to back. The whole block then moves in one call: a 3x4 view is 12 elements
				// of 16 bytes, so 192 bytes.
				if (this.stride0 == this.sizedim1) {
					uint len = (uint)(this.sizedim0 * this.sizedim1 * sizeof(Complex));
					Module1.memcpy_s(arrayCopyMemPtr, len, src, len);
				} else {
					// Rows are packed but separated by gaps, so each row is copied on its own; the
					// destination row start comes from arrayCopy.stride0.
					for (int row = 0; row < this.sizedim0; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = arrayCopyMemPtr + arrayCopy.stride0 * row;
						for (int col = 0; col < this.sizedim1; col++) {
							*pOut++ = *pIn++;
						}
					}
				}
			} else {
				// Columns are spaced by stride1, so the source pointer jumps by that stride while
				// the destination is written packed within the row.
				for (int row = 0; row < this.sizedim0; row++) {
					Complex* pIn = src + this.stride0 * row;
					Complex* pOut = arrayCopyMemPtr + arrayCopy.stride0 * row;
					for (int col = 0; col < this.sizedim1; col++) {
						*pOut++ = *pIn;
						pIn += this.stride1;
					}
				}
			}
		}
		/// <summary>
		/// Writes this + otherArray element by element into outputArray. The loop shape comes from
		/// this array, so otherArray must have the same sizes. The output must start at offset 0
		/// with packed columns, as the asserts require.
		/// </summary>
		unsafe protected void AddArrays(Complex* thisMemPtr, ComplexNDArray otherArray, Complex* otherMemPtr, ComplexNDArray outputArray, Complex* outMemPtr) {
			Complex* src1 = thisMemPtr + this.offset;
			Complex* src2 = otherMemPtr + otherArray.offset;
			Debug.Assert(outputArray.offset == 0);
			Complex* dest = outMemPtr;
			if (this.numdim <= 2) {
				Debug.Assert(outputArray.stride1 == 1);
				int rows = this.sizedim0;
				int cols = this.sizedim1;
				// When both inputs have unit column stride, the inner loop can simply advance
				// every pointer by one.
				if (this.stride1 == 1 && otherArray.stride1 == 1) {
					for (int row = 0; row < rows; row++) {
						Complex* p1 = src1 + this.stride0 * row;
						Complex* p2 = src2 + otherArray.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						// Counting cols down to zero means an empty row (cols = 0) writes nothing.
						for (int col = cols; col > 0; col--) {
							*pOut++ = *p1++ + *p2++;
						}
					}
				}
				else {
					// At least one input has spaced columns, so each source pointer advances by
					// its own stride1 while the output stays packed.
					for (int row = 0; row < rows; row++) {
						Complex* p1 = src1 + this.stride0 * row;
						Complex* p2 = src2 + otherArray.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *p1 + *p2;
							p1 += this.stride1;
							p2 += otherArray.stride1;
						}
					}
				}
			} else {
				MultiDimIndex mdidx1 = this.md;
				// When both layouts are contiguous, the element order is flat. A single loop over
				// numElements, starting from the offset-adjusted pointers, covers every element.
				if (mdidx1.contiguous && otherArray.md.contiguous) {
					for (int n = 0; n < this.md.numElements; n++) {
						*dest++ = *src1++ + *src2++;
					}
				} else {
					// For a non-contiguous rank above two, the pointers are bundled into a state
					// object. The enumerator is built from this array's sizes and the two input
					// stride sets, and AddOps.DoOpArray is passed as the per-element callback. The
					// output's strides are not given to the enumerator.
					ArrayOpState mymem = new ArrayOpState ();
					mymem.src1MemPtr = src1;
					mymem.src2MemPtr = src2;
					mymem.destMemPtr = outMemPtr;
					mdidx1 = this.md;
					MultiDimEnumer mde = new MultiDimEnumer (mdidx1.sizes, mdidx1.strides, otherArray.md.strides);
					mde.Start2 (new IterFunc2 (AddOps.DoOpArray), mymem);
				}
			}
		}
		/// <summary>
		/// Same layout handling as AddArrays, computing this - otherArray; the operand order
		/// matters.
		/// </summary>
		unsafe protected void SubtractArrays(Complex* thisMemPtr, ComplexNDArray otherArray, Complex* otherMemPtr, ComplexNDArray outputArray, Complex* outMemPtr) {
			Complex* src1 = thisMemPtr + this.offset;
			Complex* src2 = otherMemPtr + otherArray.offset;
			Debug.Assert(outputArray.offset == 0);
			Complex* dest = outMemPtr;
			if (this.numdim <= 2) {
				Debug.Assert(outputArray.stride1 == 1);
				int rows = this.sizedim0;
				int cols = this.sizedim1;
				// Unit-stride fast path, as in AddArrays.
				if (this.stride1 == 1 && otherArray.stride1 == 1) {
					for (int row = 0; row < rows; row++) {
						Complex* p1 = src1 + this.stride0 * row;
						Complex* p2 = src2 + otherArray.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *p1++ - *p2++;
						}
					}
				}
				else {
					for (int row = 0; row < rows; row++) {
						Complex* p1 = src1 + this.stride0 * row;
						Complex* p2 = src2 + otherArray.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *p1 - *p2;
							p1 += this.stride1;
							p2 += otherArray.stride1;
						}
					}
				}
			} else {
				MultiDimIndex mdidx1 = this.md;
				// Flat loop for contiguous operands of rank above two.
				if (mdidx1.contiguous && otherArray.md.contiguous) {
					for (int n = 0; n < this.md.numElements; n++) {
						*dest++ = *src1++ - *src2++;
					}
				} else {
					// Strided rank-above-two case, dispatched to SubtractOps.DoOpArray.
					ArrayOpState mymem = new ArrayOpState ();
					mymem.src1MemPtr = src1;
					mymem.src2MemPtr = src2;
					mymem.destMemPtr = outMemPtr;
					mdidx1 = this.md;
					MultiDimEnumer mde = new MultiDimEnumer (mdidx1.sizes, mdidx1.strides, otherArray.md.strides);
					mde.Start2 (new IterFunc2 (SubtractOps.DoOpArray), mymem);
				}
			}
		}

		/// <summary>
		/// Same layout handling as AddArrays, with an element-wise product: each output element
		/// depends only on the two elements at the same position, not on whole rows or columns.
		/// </summary>
		unsafe protected void MultiplyArrays(Complex* thisMemPtr, ComplexNDArray otherArray, Complex* otherMemPtr, ComplexNDArray outputArray, Complex* outMemPtr) {
			Complex* src1 = thisMemPtr + this.offset;
			Complex* src2 = otherMemPtr + otherArray.offset;
			Debug.Assert(outputArray.offset == 0);
			Complex* dest = outMemPtr;
			if (this.numdim <= 2) {
				Debug.Assert(outputArray.stride1 == 1);
				int rows = this.sizedim0;
				int cols = this.sizedim1;
				// Unit-stride fast path, as in AddArrays.
				if (this.stride1 == 1 && otherArray.stride1 == 1) {
					for (int row = 0; row < rows; row++) {
						Complex* p1 = src1 + this.stride0 * row;
						Complex* p2 = src2 + otherArray.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *p1++ * *p2++;
						}
					}
				}
				else {
					for (int row = 0; row < rows; row++) {
						Complex* p1 = src1 + this.stride0 * row;
						Complex* p2 = src2 + otherArray.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *p1 * *p2;
							p1 += this.stride1;
							p2 += otherArray.stride1;
						}
					}
				}
			} else {
				MultiDimIndex mdidx1 = this.md;
				if (mdidx1.contiguous && otherArray.md.contiguous) {
					for (int n = 0; n < this.md.numElements; n++) {
						*dest++ = *src1++ * *src2++;
					}
				} else {
					// Strided rank-above-two case, dispatched to MultiplyOps.DoOpArray.
					ArrayOpState mymem = new ArrayOpState ();
					mymem.src1MemPtr = src1;
					mymem.src2MemPtr = src2;
					mymem.destMemPtr = outMemPtr;
					mdidx1 = this.md;
					MultiDimEnumer mde = new MultiDimEnumer (mdidx1.sizes, mdidx1.strides, otherArray.md.strides);
					mde.Start2 (new IterFunc2 (MultiplyOps.DoOpArray), mymem);
				}
			}
		}
		/// <summary>
		/// Same layout handling as AddArrays, computing this / otherArray element by element with
		/// System.Numerics.Complex division.
		/// </summary>
		unsafe protected void DivideArrays(Complex* thisMemPtr, ComplexNDArray otherArray, Complex* otherMemPtr, ComplexNDArray outputArray, Complex* outMemPtr) {
			Complex* src1 = thisMemPtr + this.offset;
			Complex* src2 = otherMemPtr + otherArray.offset;
			Debug.Assert(outputArray.offset == 0);
			Complex* dest = outMemPtr;
			if (this.numdim <= 2) {
				Debug.Assert(outputArray.stride1 == 1);
				int rows = this.sizedim0;
				int cols = this.sizedim1;
				// Unit-stride fast path, as in AddArrays.
				if (this.stride1 == 1 && otherArray.stride1 == 1) {
					for (int row = 0; row < rows; row++) {
						Complex* p1 = src1 + this.stride0 * row;
						Complex* p2 = src2 + otherArray.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *p1++ / *p2++;
						}
					}
				}
				else {
					for (int row = 0; row < rows; row++) {
						Complex* p1 = src1 + this.stride0 * row;
						Complex* p2 = src2 + otherArray.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *p1 / *p2;
							p1 += this.stride1;
							p2 += otherArray.stride1;
						}
					}
				}
			} else {
				MultiDimIndex mdidx1 = this.md;
				if (mdidx1.contiguous && otherArray.md.contiguous) {
					for (int n = 0; n < this.md.numElements; n++) {
						*dest++ = *src1++ / *src2++;
					}
				} else {
					// Strided rank-above-two case, dispatched to DivideOps.DoOpArray.
					ArrayOpState mymem = new ArrayOpState ();
					mymem.src1MemPtr = src1;
					mymem.src2MemPtr = src2;
					mymem.destMemPtr = outMemPtr;
					mdidx1 = this.md;
					MultiDimEnumer mde = new MultiDimEnumer (mdidx1.sizes, mdidx1.strides, otherArray.md.strides);
					mde.Start2 (new IterFunc2 (DivideOps.DoOpArray), mymem);
				}
			}
		}
		/// <summary>
		/// Adds one complex value to every element of this array and writes into outputArray. The
		/// layout handling matches AddArrays, with a single source, and the output must start at
		/// offset 0.
		/// </summary>
		unsafe protected void AddScalar(Complex* thisMemPtr, Complex value, ComplexNDArray outputArray, Complex* outMemPtr) {
			Complex* src = thisMemPtr + this.offset;
			Debug.Assert(outputArray.offset == 0);
			Complex* dest = outMemPtr;
			if (this.numdim <= 2) {
				int rows = this.sizedim0;
				int cols = this.sizedim1;
				Debug.Assert(outputArray.stride1 == 1);
				// With unit column stride the input pointer advances by one; otherwise it jumps by
				// stride1.
				if (this.stride1 == 1) {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *pIn++ + value;
						}
					}
				} else {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *pIn + value;
							pIn += this.stride1;
						}
					}
				}
			} else {
				MultiDimIndex mdidx = this.md;
				// A contiguous rank-above-two source is walked flatly; numElements sets the count.
				if (mdidx.contiguous) {
					for (int n = 0; n < this.md.numElements; n++) {
						*dest++ = *src++ + value;
					}
				} else {
					// The state carries the source pointer, the value and the destination. The
					// enumerator gets only this array's sizes and strides, with AddOps.DoOpValue
					// as the callback.
					ScalarOpState state = new ScalarOpState ();
					state.srcMemPtr = src;
					state.value = value;
					state.destMemPtr = outMemPtr;
					mdidx = this.md;
					MultiDimEnumer mde = new MultiDimEnumer (mdidx.sizes, mdidx.strides);
					mde.Start1 (new IterFunc1 (AddOps.DoOpValue), state);
				}
			}
		}
		/// <summary>
		/// As AddScalar, computing element - value.
		/// </summary>
		unsafe protected void SubtractScalar(Complex* thisMemPtr, Complex value, ComplexNDArray outputArray, Complex* outMemPtr) {
			Complex* src = thisMemPtr + this.offset;
			Debug.Assert(outputArray.offset == 0);
			Complex* dest = outMemPtr;
			if (this.numdim <= 2) {
				int rows = this.sizedim0;
				int cols = this.sizedim1;
				Debug.Assert(outputArray.stride1 == 1);
				if (this.stride1 == 1) {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *pIn++ - value;
						}
					}
				} else {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *pIn - value;
							pIn += this.stride1;
						}
					}
				}
			} else {
				MultiDimIndex mdidx = this.md;
				if (mdidx.contiguous) {
					for (int n = 0; n < this.md.numElements; n++) {
						*dest++ = *src++ - value;
					}
				} else {
					ScalarOpState state = new ScalarOpState ();
					state.srcMemPtr = src;
					state.value = value;
					state.destMemPtr = outMemPtr;
					mdidx = this.md;
					MultiDimEnumer mde = new MultiDimEnumer (mdidx.sizes, mdidx.strides);
					// The strided case uses SubtractOps.DoOpValue, the form with the array on the
					// left.
					mde.Start1 (new IterFunc1 (SubtractOps.DoOpValue), state);
				}
			}
		}
		/// <summary>
		/// As AddScalar, multiplying every element by value.
		/// </summary>
		unsafe protected void MultiplyScalar(Complex* thisMemPtr, Complex value, ComplexNDArray outputArray, Complex* outMemPtr) {
			Complex* src = thisMemPtr + this.offset;
			Debug.Assert(outputArray.offset == 0);
			Complex* dest = outMemPtr;
			if (this.numdim <= 2) {
				int rows = this.sizedim0;
				int cols = this.sizedim1;
				Debug.Assert(outputArray.stride1 == 1);
				if (this.stride1 == 1) {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *pIn++ * value;
						}
					}
				} else {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *pIn * value;
							pIn += this.stride1;
						}
					}
				}
			} else {
				MultiDimIndex mdidx = this.md;
				if (mdidx.contiguous) {
					for (int n = 0; n < this.md.numElements; n++) {
						*dest++ = *src++ * value;
					}
				} else {
					ScalarOpState state = new ScalarOpState ();
					state.srcMemPtr = src;
					state.value = value;
					state.destMemPtr = outMemPtr;
					mdidx = this.md;
					MultiDimEnumer mde = new MultiDimEnumer (mdidx.sizes, mdidx.strides);
					mde.Start1 (new IterFunc1 (MultiplyOps.DoOpValue), state);
				}
			}
		}
		/// <summary>
		/// As AddScalar, computing element / value.
		/// </summary>
		unsafe protected void DivideScalar(Complex* thisMemPtr, Complex value, ComplexNDArray outputArray, Complex* outMemPtr) {
			Complex* src = thisMemPtr + this.offset;
			Debug.Assert(outputArray.offset == 0);
			Complex* dest = outMemPtr;
			if (this.numdim <= 2) {
				int rows = this.sizedim0;
				int cols = this.sizedim1;
				Debug.Assert(outputArray.stride1 == 1);
				if (this.stride1 == 1) {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *pIn++ / value;
						}
					}
				} else {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = outMemPtr + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = *pIn / value;
							pIn += this.stride1;
						}
					}
				}
			} else {
				MultiDimIndex mdidx = this.md;
				if (mdidx.contiguous) {
					for (int n = 0; n < this.md.numElements; n++) {
						*dest++ = *src++ / value;
					}
				} else {
					ScalarOpState state = new ScalarOpState ();
					state.srcMemPtr = src;
					state.value = value;
					state.destMemPtr = outMemPtr;
					mdidx = this.md;
					MultiDimEnumer mde = new MultiDimEnumer (mdidx.sizes, mdidx.strides);
					// The strided case uses DivideOps.DoOpValue, the form with the array on the
					// left.
					mde.Start1 (new IterFunc1 (DivideOps.DoOpValue), state);
				}
			}
		}
		
		/// <summary>
		/// Computes value - element for every element, the reverse operand order of SubtractScalar.
		/// Unlike the methods above, the destination pointer adds outputArray.offset instead of
		/// asserting that it is 0.
		/// </summary>
		unsafe protected void ScalarSubtractArray(Complex* thisMemPtr, Complex value, ComplexNDArray outputArray, Complex* outMemPtr) {
			Complex* src = thisMemPtr + this.offset;
			Complex* dest = outMemPtr + outputArray.offset;
			if (this.numdim <= 2) {
				int rows = this.sizedim0;
				int cols = this.sizedim1;
				Debug.Assert(outputArray.stride1 == 1);
				if (this.stride1 == 1) {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = dest + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = value - *pIn++;
						}
					}
				} else {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = dest + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = value - *pIn;
							pIn += this.stride1;
						}
					}
				}
			} else {
				MultiDimIndex mdidx = this.md;
				if (mdidx.contiguous) {
					for (int n = 0; n < this.md.numElements; n++) {
						*dest++ = value - *src++;
					}
				} else {
					ScalarOpState state = new ScalarOpState ();
					state.srcMemPtr = src;
					state.value = value;
					state.destMemPtr = dest;
					mdidx = this.md;
					MultiDimEnumer mde = new MultiDimEnumer (mdidx.sizes, mdidx.strides);
					// DoOpValueRight is the callback used for the value-on-the-left order.
					mde.Start1 (new IterFunc1 (SubtractOps.DoOpValueRight), state);
				}
			}
		}
		/// <summary>
		/// Computes value / element for every element, the reverse of DivideScalar; the destination
		/// is again offset by outputArray.offset.
		/// </summary>
		unsafe protected void ScalarDivideArray(Complex* thisMemPtr, Complex value, ComplexNDArray outputArray, Complex* outMemPtr) {
			Complex* src = thisMemPtr + this.offset;
			Complex* dest = outMemPtr + outputArray.offset;
			if (this.numdim <= 2) {
				int rows = this.sizedim0;
				int cols = this.sizedim1;
				Debug.Assert(outputArray.stride1 == 1);
				if (this.stride1 == 1) {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = dest + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = value / *pIn++;
						}
					}
				} else {
					for (int row = 0; row < rows; row++) {
						Complex* pIn = src + this.stride0 * row;
						Complex* pOut = dest + outputArray.stride0 * row;
						for (int col = cols; col > 0; col--) {
							*pOut++ = value / *pIn;
							pIn += this.stride1;
						}
					}
				}
			} else {
				MultiDimIndex mdidx = this.md;
				if (mdidx.contiguous) {
					for (int n = 0; n < this.md.numElements; n++) {
						*dest++ = value / *src++;
					}
				} else {
					ScalarOpState state = new ScalarOpState ();
					state.srcMemPtr = src;
					state.value = value;
					state.destMemPtr = dest;
					mdidx = this.md;
					MultiDimEnumer mde = new MultiDimEnumer (mdidx.sizes, mdidx.strides);
					// DivideOps.DoOpValueRight gives value / element in the strided rank-above-two
					// case.
					mde.Start1 (new IterFunc1 (DivideOps.DoOpValueRight), state);
				}
			}
		}

		 /// <summary>
		 /// Fills this array from arrayToCopy. It visits every index tuple in the bounds from
		 /// GetBroadcastSizeForSlicing, maps each tuple to a source position, and stores that
		 /// element through the Set overload for this array's rank.
		 /// </summary>
		 unsafe protected void BroadcastCopyMultidim(Complex* thisMemPtr, ComplexNDArray arrayToCopy, Complex* copyMemPtr) {
			int num6, num7;
		    int index;
		    int[] idx_bound;
		    int[] this_strides;
		    IList<int> indices;
		    int[] copy_size = arrayToCopy.Size;

			// Despite its name, this_strides holds this array's sizes, taken from Size.
			this_strides = Size;
			idx_bound = GetBroadcastSizeForSlicing(arrayToCopy, copy_size, this_strides);

			int oldt_stride;
			int[] query_strides = null;
			// Sources of rank two or less keep their strides in stride0/stride1, so a two-entry
			// stride table is built for them; higher ranks use md.strides directly.
			if (arrayToCopy.numdim <= 2) {
			    oldt_stride = arrayToCopy.stride0;
			    int newarr_new_stride = arrayToCopy.stride1;
			    query_strides = new int [2];
			    query_strides [0] = oldt_stride;
			    query_strides [1] = newarr_new_stride;
			} else {
				query_strides = arrayToCopy.md.strides;
			}
		    int arr_rank = idx_bound.Length;
			// num8 is the last axis of the index bounds and num9 the last axis of the source.
			int num8 = arr_rank - 1;
			int num9 = copy_size.Length - 1;
			num7 = 1;
			num6 = 0;
			int num10 = arr_rank;
			// The guarded do-while is a product over all bounds; {3,4} gives 12 tuples. A zero
			// bound gives 0, and the copy loop below is skipped.
			if (num6 < num10) {
			    do {
					num7 *= idx_bound[num6];
			    	num6++;
			    } while (num6 < num10);
			}
		    MultiDimIndexEnumerator indices_enm = new MultiDimIndexEnumerator (idx_bound, num7);
		    if (0 < num7) {
			    // Each iteration advances the enumerator once, so exactly num7 tuples are
			    // consumed.
			    for (int i = num7; i > 0; --i) {
					indices_enm.MoveNext ();
					indices = indices_enm.Current;
					Debug.Assert(indices.Count == idx_bound.Length);
					int num12 = num9;
					index = arrayToCopy.offset;
					if (num8 >= 0) {
						// num13 is how many more axes the bounds have than the source. Adding it
						// to a source axis number gives the matching position in the tuple, which
						// lines the axes up from the right.
						int num13 = num8 - num9;
						do {
						    int j = indices[num13 + num12];
						    // Source axes of size 1 add no offset, so their single element is
						    // repeated along that axis. Example: bounds {3,4}, source sizes {1,4},
						    // strides {4,1}, tuple (2,3): axis 1 adds 3*1, axis 0 is skipped, so
						    // the source index is offset + 3.
						    if (num12 >= 0 && copy_size[num12] != 1) {
								index = query_strides[num12] * j + index;
						    }
						    // The walk ends after source axis 0, or earlier once the tuple
						    // position would drop below zero, when the source has more axes than
						    // the bounds.
						    if (num12 == 0) {
								break;
						    }
							num12--;
						} while (num13 + num12 >= 0);
					}
				    // The store form depends on this array's rank, not the source's: the whole
				    // tuple above rank 2, two indices at rank 2, one index otherwise.
				    int num11 = numdim;
				    if (num11 > 2) {
					    Set (indices, copyMemPtr[index], thisMemPtr);
				    } else if (num11 == 2) {
					    Set (indices[0], indices[1], copyMemPtr[index], thisMemPtr);
				    } else {
					    Set (indices[0], copyMemPtr[index], thisMemPtr);
				    }
			    }
			}
		}
	}
}
