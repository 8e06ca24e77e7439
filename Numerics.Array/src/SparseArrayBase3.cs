/*
 * Stores a two-dimensional array of objects in compressed-row form. colIndx gives the column of
 * each stored cell, the inherited val list holds its value at the same position, and rowBegin[r]
 * up to rowBegin[r+1] marks the stretch of storage that belongs to row r. Constructors and
 * ImportFromList/ImportFromFile fill that storage in one of two ways: by appending already ordered
 * tuples through the nested SortedInsertor, or by sorting, merging duplicates and then deriving
 * rowBegin from the sorted row indices. Get, the slice methods, the exports and the transposes
 * binary-search or walk each row's stretch, while Set inserts single cells and shifts every later
 * row offset. Bulk writes are queued with AccumulateValue and merged by CommitValues in one
 * ordered rebuild, and every SortedInsertor must be disposed after its last insert so the rows
 * after the last one touched get their offsets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Numerics.Array {
  /// <summary>
  /// All methods here keep three facts together. rowBegin has sizedim0+1 entries that start at 0
  /// and never decrease, and its last entry equals CountCells. Inside each row the columns in
  /// colIndx ascend, which the binary searches in Get, Set, FindIndex and the slice methods depend
  /// on. A position with no stored cell reads as null.
  /// </summary>
  [Serializable]
  public abstract class SparseArrayBase3 : SparseObjectArray, IArray<object>, ISparseArray<object>, IArrayEnumerable<object>, IArrayAccessor<object>, IMelvaraInternalsComparer<object> {
    /// <summary>
    /// Capacity granularity. Expressions of the form (n + CapMultiple - 1) &amp; ~(CapMultiple - 1)
    /// round n up to the next multiple of this power of two, so 5 becomes 131072, 131073 becomes
    /// 262144, and 0 stays 0.
    /// </summary>
    private const int CapMultiple = 131072;

    /// <summary>
    /// Column index of each stored cell, parallel to val: position p holds the column of val[p].
    /// Some list builders keep linear keys or row numbers here for a while before rewriting them as
    /// columns.
    /// </summary>
    internal IndexBuffer colIndx;
    /// <summary>
    /// Row offsets with sizedim0+1 entries: row r occupies storage positions rowBegin[r] up to but
    /// not including rowBegin[r+1]. For example, [0,2,2,5] means row 0 holds positions 0 and 1, row
    /// 1 is empty, and row 2 holds positions 2 to 4.
    /// </summary>
    internal int[] rowBegin;

    /// <summary>
    /// Builds from three parallel lists of row indices, column indices and values, with the
    /// dimensions set up by the base constructor. listIsSorted chooses between the append path,
    /// which checks row-major order as it goes, and the path that sorts and compacts; both builders
    /// are called here with sumDuplicates false.
    /// </summary>
    public SparseArrayBase3(IList index0List, IList index1List, IList valList, 
      [ MarshalAs(UnmanagedType.U1)] bool listIsSorted) 
      : base(index0List, index1List, valList, SparseStorageFormat.CompressedRow) { 
        // Stays false until every step has finished. If anything throws first, the finally block
        // releases what the base constructor acquired, and the exception still propagates because
        // nothing catches it.
        bool fTempLoadSuccess = false;      
        try {
          // Storage capacity is the tuple count rounded up to a multiple of CapMultiple, so 300000
          // tuples reserve 393216 slots.
          colIndx = new IndexBuffer((ulong)(index0List.Count+CapMultiple-1) & ~(ulong)(CapMultiple-1));
          // Has one more entry than there are rows, because the end of row r is read from
          // rowBegin[r+1]. The new array starts all zero, and the unsorted builder relies on that
          // for rowBegin[0].
          rowBegin = new int[sizedim0+1];                
          if(listIsSorted) {
            // Sorted input is appended in order and rejected with ArgumentException as soon as the
            // row goes down, or the column goes down within one row.
            InitFromSortedList(index0List,index1List,valList,false);
          }
          else {
            // Unsorted input is collected, sorted and compacted before rowBegin is derived from
            // the sorted order.
            InitFromUnsortedList(index0List,index1List,valList,false);
          }
          fTempLoadSuccess = true;
        }
        finally {
          if(!fTempLoadSuccess) {
            base.Dispose(true);
          }
        }
    }

   /// <summary>
   /// Same construction with the shape given explicitly. The base receives the tuple count, rounded
   /// up to a multiple of CapMultiple, as its capacity.
   /// </summary>
   public SparseArrayBase3(int nRows, int nCols, IList index0List, IList index1List, IList valList, 
     [ MarshalAs(UnmanagedType.U1)] bool listIsSorted) 
      : base(nRows,nCols,(index0List.Count+CapMultiple-1) & 
             ~ (CapMultiple-1),
             SparseStorageFormat.CompressedRow) {
          // Same release-on-failure guard as the first constructor.
          bool fTempLoadSuccess = false;      
          try {
            colIndx = new IndexBuffer((ulong)(index0List.Count+CapMultiple-1) & ~(ulong)(CapMultiple-1));
            rowBegin = new int[sizedim0+1];                
            if(listIsSorted) {
              InitFromSortedList(index0List,index1List,valList,false);
            }
            else {
              InitFromUnsortedList(index0List,index1List,valList,false);
            }
            fTempLoadSuccess = true;
          }
          finally {
            if(!fTempLoadSuccess) {
              base.Dispose(true);
            }
          }
      }    
    
    /// <summary>
    /// Builds from one index list and one value list. Both builders put every tuple into row 0 and
    /// use each index as a column number.
    /// </summary>
    public SparseArrayBase3(IList index0List, IList valList, [ MarshalAs(UnmanagedType.U1)] bool listIsSorted) 
      : base(index0List,valList,SparseStorageFormat.CompressedRow) {        
        bool fTempLoadSuccess = false;      
        try {
          colIndx = new IndexBuffer((ulong)(index0List.Count+CapMultiple-1) & ~(ulong)(CapMultiple-1));
          rowBegin = new int[sizedim0+1];                
          if(listIsSorted) {
            InitFromSortedList(index0List,valList,false);
          }
          else {
            InitFromUnsortedList(index0List,valList,false);
          }
          fTempLoadSuccess = true;
        }
        finally {
          if(!fTempLoadSuccess) {
            base.Dispose(true);
          }
        }
    }

    /// <summary>
    /// Same single-list construction with an explicit length; the base is asked for a 1 by size
    /// shape.
    /// </summary>
    public SparseArrayBase3(int size, IList index0List, IList valList, [ MarshalAs(UnmanagedType.U1)] bool listIsSorted) 
      : base(1,size,(index0List.Count+CapMultiple-1) & 
             ~ (CapMultiple-1), SparseStorageFormat.CompressedRow) {      
        bool fTempLoadSuccess = false;      
        try {
          colIndx = new IndexBuffer((ulong)(index0List.Count+CapMultiple-1) & ~(ulong)(CapMultiple-1));
          rowBegin = new int[sizedim0+1];                
          if(listIsSorted) {
            InitFromSortedList(index0List,valList,false);
          }
          else {
            InitFromUnsortedList(index0List,valList,false);
          }
          fTempLoadSuccess = true;
        }
        finally {
          if(!fTempLoadSuccess) {
            base.Dispose(true);
          }
        }
    }

    /// <summary>
    /// Copies the non-null cells of a dense array; rowBegin is sized from the row count the base
    /// constructor took from da.
    /// </summary>
    public SparseArrayBase3(IArray<object> da) : base(da,SparseStorageFormat.CompressedRow) {      
      bool fTempLoadSuccess = false;      
      try {
        int nSize;
        // Capacity allows for every dense cell being non-null: rows times columns for a matrix,
        // Length for a one-dimensional array, then rounded up to a multiple of CapMultiple.
        if(da.NumDim > 1) {
          nSize = da.size0*da.size1;
        }
        else {
          nSize = da.Length;
        }
        colIndx = new IndexBuffer((ulong)(nSize+CapMultiple-1) & ~(ulong)(CapMultiple-1));
        rowBegin = new int[sizedim0+1];                
        InitFromDenseMatrix(da);
        fTempLoadSuccess = true;
      }
      finally {
        if(!fTempLoadSuccess) {
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// Creates an empty nRows by nCols matrix with room for capacity cells, without rounding. The
    /// all-zero rowBegin is already a valid empty layout, because every row then starts and ends at
    /// 0.
    /// </summary>
    public SparseArrayBase3(int nRows, int nCols, int capacity) 
      : base(nRows,nCols,capacity,SparseStorageFormat.CompressedRow) {
        bool fTempLoadSuccess = false;      
        try {
          colIndx = new IndexBuffer((ulong)capacity);
          rowBegin = new int[sizedim0+1];                
          fTempLoadSuccess = true;
        }
        finally {
          if(!fTempLoadSuccess) {
            base.Dispose(true);
          }
        }
    }

    /// <summary>
    /// Empty 1 by size row vector with room for capacity cells and the same all-zero offsets.
    /// </summary>
    public SparseArrayBase3(int size, int capacity) 
      : base(1,size,capacity,SparseStorageFormat.CompressedRow) {    
        bool fTempLoadSuccess = false;      
        try {
          colIndx = new IndexBuffer((ulong)capacity);
          rowBegin = new int[sizedim0+1];                
          fTempLoadSuccess = true;
        }
        finally {
          if(!fTempLoadSuccess) {
            base.Dispose(true);
          }
        }
    }

    /// <summary>
    /// Releases colIndx through IDisposable and drops rowBegin; val is left to the base class. Its
    /// only caller is Dispose(bool) with fDisposing true.
    /// </summary>
    private void DisposeIndices() {
      IDisposable indices = colIndx;
      if(indices != null) {
        indices.Dispose();
      }
      rowBegin = null;
    }

    /// <summary>
    /// Factory for the dense array that Densify fills and ToDenseArray returns. A derived class can
    /// override it to supply its own dense type.
    /// </summary>
    protected virtual IArray<object> NewDenseArray(int size0,int size1) {            
      return new DenseMatrix2(size0,size1);
    }

    /* Map from dense matrix into row-compressed sparse matrix where the first dimension is a slow-changing dimension */
    private void InitFromDenseMatrix(IArray<object> da) {                         
      // da must have the same shape as this array according to SameSize, otherwise
      // ArgumentException is thrown. Null dense cells count as empty and are not stored.
      if(!SameSize(da)) {
        throw new ArgumentException(ArrayExceptStrings.invalidSize);
      }      

      int row,col;
      object o;
      SortedInsertor insertor = null;
      
      try {
        // Cells are visited row by row with ascending columns. SortedInsertor.Insert only opens
        // new rows and never reorders, so it needs exactly this order.
        insertor = new SortedInsertor(this);               
        if(da.NumDim > 1) {          
          for(row = 0; row < da.size0; row++) {
            for(col = 0; col < da.size1; col++) {
              o = da[row,col];
              if(o != null) {
                insertor.Insert(row,col,o);
              }
            }
          }
        }
        else {
          // A one-dimensional source fills column 0, one row per element. A length-4 array with
          // nulls at 1 and 3 therefore stores cells (0,0) and (2,0).
          for(row = 0; row < da.size0; row++) {           
            o = da[row];
            if(o != null) {
              insertor.Insert(row,0,o);
            }
          }
        }
      }
      finally {
        // Disposing the insertor writes the offsets of all rows after the last one that received a
        // cell. Without it those entries would stay 0.
        insertor.Dispose();
      }
    }

    /* Insert a list of (row#, col#, val) tuples into row-compressed matrix 
       where the first list gives the row indices, the second list gives the
       column indices, and the third list gives the values.
       Input list is already sorted.
    */    
    private void InitFromSortedList(IList index0List, IList index1List, 
      IList valList, [ MarshalAs(UnmanagedType.U1)] bool sumDuplicates) {        
      // Appends row-major sorted tuples through SortedInsertor.TestAndInsert, which throws
      // ArgumentException when the row goes down or, inside one row, the column goes down. The
      // three lists must have the same length, else ArgumentException. Each index element is
      // unboxed to int, so elements boxed as another type fail the cast.
      int row,col,i;
     
      SortedInsertor insertor = null;

      int len0 = index0List.Count;      
      int len1 = index1List.Count;
      int len2 = valList.Count;

      if((len0 == len1) && (len0 == len2)) {    
        try {
          insertor = new SortedInsertor(this);               
          
          // Starting at -1 ensures the first tuple is never taken for a repeat of the previous
          // one.
          col = row = -1;

          object obj;
                    
          if(sumDuplicates) {
            object newVal;         
            for(i = 0; i < len0; i++) {            
              obj = valList[i];
              if(row == (int)index0List[i] && col == (int)index1List[i]) {
                newVal = val[val.Count-1];
                val[val.Count-1] = newVal;
              }
              else {                   
                row = (int)index0List[i];
                col = (int)index1List[i];         
                insertor.TestAndInsert(row,col,obj);                                                                    
              }                
            }
          }
          else {
            for(i = 0; i < len0; i++) {            
              obj = valList[i];
              // Adjacent tuples with the same row and column collapse into one cell holding the
              // later value. For a 2-row matrix, (0,1,a),(0,1,b),(1,0,c) stores b at (0,1) and c
              // at (1,0), and after disposal rowBegin is [0,1,2].
              if(row == (int)index0List[i] && col == (int)index1List[i]) {                                 
                val[val.Count-1] = obj;
              }
              else {                   
                row = (int)index0List[i];
                col = (int)index1List[i];         
                insertor.TestAndInsert(row,col,obj);                                                                    
              }                
            }
          }
        }
        finally {
          // Runs even when TestAndInsert throws, so the offsets after the last accepted row are
          // filled in before the exception leaves.
          insertor.Dispose();
        }        
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
      }      
    }

    /// <summary>
    /// Single-list form. Every tuple lands in row 0 with its index as the column, and the indices
    /// must not decrease. With sumDuplicates false, a repeated index overwrites the value stored
    /// last.
    /// </summary>
    private void InitFromSortedList(IList index0List, IList valList, 
      [ MarshalAs(UnmanagedType.U1)] bool sumDuplicates) {
      SortedInsertor insertor = null;
      int col,i;
      object obj;

      int len0 = index0List.Count;      
      int len1 = valList.Count;
      if(len0 != len1) {      
        throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
      }

      try {
        insertor = new SortedInsertor(this);                       
        // Starting at -1 ensures the first index is never taken for a repeat.
        col = -1;
        if(sumDuplicates) {
          object newVal;
          for(i = 0; i < len0; i++) {            
            obj = valList[i];
            if(col == (int)index0List[i]) {                            
              newVal = val[val.Count-1];
              val[val.Count-1] = newVal;
            }
            else {                   
              col = (int)index0List[i];                            
              insertor.TestAndInsert(col,obj);                                                                                            
            }                
          }
        }
        else {
          for(i = 0; i < len0; i++) {            
            obj = valList[i];
            if(col == (int)index0List[i]) {                            
              val[val.Count-1] = obj;
            }
            else {                   
              col = (int)index0List[i];                            
              insertor.TestAndInsert(col,obj);                                                                                            
            }                
          }
        }
      }
      finally {
        insertor.Dispose();
      }        
    }

    private void InitFromUnsortedList(IList index0List, IList index1List, 
      IList valList, [ MarshalAs(UnmanagedType.U1)] bool sumDuplicates) {
      // Sort-based build for tuples in any order. When rows times columns fits in an int, each
      // tuple is encoded as one linear key. Otherwise rows and columns stay in separate buffers
      // and are sorted in two stages. All three lists must have the same length, or
      // ArgumentException is thrown.
      int nNumElems = index0List.Count;
      int nNumElems0 = index1List.Count;
      int nNumElems1 = valList.Count;      
      int i,row,col,j,k,m,n,o,p,q;           
      int i1,j1,k1,p1,q1,s1,max,mindim0;
      int oIndx;
      long cellIndex;        
      int offset;      
      int[] indx;

      if((nNumElems == nNumElems0) && (nNumElems == nNumElems1))
      {                                  
        // Multiplying and then dividing gives back sizedim0 only if the product did not wrap
        // around in 32-bit arithmetic. 1000 by 1000 passes, while 100000 by 100000 wraps and takes
        // the separate-buffer branch below.
        if((sizedim0 * sizedim1) / sizedim1 == sizedim0) {
          if(sumDuplicates) {                        
            i1 = 0;                
            if(nNumElems > 0) {
              do {
                row = (int)index0List[i1];
                col = (int)index1List[i1];                
                colIndx.Add((int)((long)sizedim1 * (long)row + (long)col));
                val.Add(valList[i1]);                                            
                i1++;
              } while(i1 < nNumElems);
            }          
            Module1.SortByIndex(colIndx,val,0,CountCells-1);
            SparseObjectArray.CombineDuplicates(colIndx,val);                                
          }    
          else {            
            // bb records each tuple's input position. It moves with its key through SortByIndex
            // and is handed to CompactDuplicates together with the keys and values.
            IndexBuffer bb = new IndexBuffer((ulong)nNumElems);
            i = 0;
            if(nNumElems > 0) {
              do {
                row = (int)index0List[i];
                col = (int)index1List[i];
                bb.Add(i);
                // Row-major linear key sizedim1*row+col, computed in long before the cast; with 3
                // columns, cell (2,1) becomes key 7.
                colIndx.Add((int)((long)sizedim1 * (long)row + (long)col));
                val.Add(valList[i]);                                            
                i++;
              } while(i < nNumElems);
            }
            // Sorting by linear key yields row-major order, which is the order rowBegin is derived
            // from below.
            Module1.SortByIndex(colIndx,bb,val, 0, CountCells - 1);
            SparseObjectArray.CompactDuplicates(colIndx,val,bb);
          }

          /* Construct the row-compressed table by scanning column indices */        
          j = CountCells;       
          // One pass turns each sorted key back into a row and a column. The quotient by sizedim1
          // is the row, and the remainder replaces the key in colIndx. Whenever the row jumps past
          // max, every row from max+1 up to the new row starts at the current position p, which
          // also covers empty rows in between.
          max = 0;
          p = 0;
          if(j > 0) {
            do {
              cellIndex = colIndx[p];
              offset = (int)(cellIndex / sizedim1);
              n = (int)(cellIndex % sizedim1);                                                                
              // With 3 columns and sorted keys 1, 2 and 7, positions 0 and 1 are in row 0, and key
              // 7 at p=2 is in row 2. So rowBegin[1] and rowBegin[2] both become 2, and row 1 is
              // empty.
              if(offset > max) {                
                q = max+1;
                if(q <= offset) {
                  do {
                    rowBegin[q] = p;
                    q++;
                  } while(q <= offset);
                }                            
                max = offset;
              }              
              colIndx[p] = n;
              p++;
            } while(p < j);            
          }
          // Rows after the last occupied one, up to and including the closing entry
          // rowBegin[sizedim0], end at the cell count. rowBegin[0] is never written here and keeps
          // its 0.
          k = max+1;
          if(k <= sizedim0) {
            do {
              rowBegin[k] = j;
              k++;
            } while(k <= sizedim0);
          }
        }
        else {
          // Separate-buffer path: indicesDn holds row numbers beside colIndx, so no product of the
          // dimensions is ever formed.
          IndexBuffer indicesDn = new IndexBuffer((ulong)(nNumElems + CapMultiple - 1) & ~(ulong)(CapMultiple - 1));
          if(sumDuplicates) {                        
            i1 = 0;          
            if(nNumElems > 0) {
              do {
                indicesDn.Add((int)index0List[i1]);
                colIndx.Add((int)index1List[i1]);
                val.Add(valList[i1]);                                            
                i1++;
              } while(i1 < nNumElems);
            }          
            
            // Sorts by row first, then sorts each run of equal rows by column, which gives
            // row-major order without a combined key.
            Module1.SortByIndex(indicesDn,colIndx,val, 0, CountCells - 1);
            
            j1 = 0;
            s1 = 0;
            k1 = 0;
            if(nNumElems > 0) {
              do {                
                // Reaching a larger row at k1 closes the run that began at s1; a run of one
                // element needs no sort.
                if(indicesDn[k1] > j1) {
                  if(k1 > s1 + 1) {
                    Module1.SortByIndex(colIndx,val,s1,k1-1);
                  }                                                     
                  s1 = k1;
                  j1 = indicesDn[k1];
                }
                k1++;
              } while(k1 < nNumElems);
            }

            // The loop closes a run only when a new row appears, so the final run is sorted here.
            if(nNumElems > s1+1) {
              Module1.SortByIndex(colIndx,val,s1,nNumElems-1);
            }

            SparseObjectArray.CombineDuplicates(indicesDn,colIndx,val);
            
            // Offsets are derived the same way as in the linear-key branch, with rows read from
            // indicesDn.
            nNumElems = CountCells;            
            max = 0;
            i1 = 0;
            if(nNumElems > 0) {
              do {                
                if(indicesDn[i1] > max) {
                  j1 = max+1;
                  if(j1 <= indicesDn[i1]) {
                    do {
                      rowBegin[j1] = i1;
                      j1++;
                    } while(j1 <= indicesDn[i1]);
                  }                                     
                  max = indicesDn[i1];
                }
                i1++;
              } while(i1 < nNumElems);
            }

            k1 = max+1;
            if(k1 <= sizedim0) {
              do {
                rowBegin[k1] = nNumElems;
                k1++;
              } while(k1 <= sizedim0);
            }                        
          }
          else {
            // Here indicesDn holds input positions while colIndx briefly holds row numbers, so
            // SortIndexPairs orders the positions by row.
            j1 = 0;
            if(nNumElems > 0) {
              do {
                indicesDn.Add(j1);                                
                colIndx.Add((int)index0List[j1]);                                                          
                j1++;                
              } while(j1 < nNumElems);
            }
            Module1.SortIndexPairs(colIndx,indicesDn, 0, nNumElems - 1);
            // rowBegin is derived from the sorted rows before colIndx is overwritten with real
            // columns.
            m = 0;
            i1 = 0;
            if(nNumElems > 0) {
              do {                
                p1 = colIndx[i1];                                
                if(p1 > m) {
                  q1 = m+1;
                  if(q1 <= p1) {
                    do {
                      rowBegin[q1] = i1;
                      q1++;
                    } while(q1 <= p1);
                  }                                     
                  m = colIndx[i1];
                }
                i1++;
              } while(i1 < nNumElems);
            }
            j1 = m+1;
            if(j1 <= sizedim0) {
              do {
                rowBegin[j1] = nNumElems;
                j1++;
              } while(j1 <= sizedim0);
            }        

            // For each sorted slot, the column and value are fetched from the tuple's original
            // position q1. colIndx ends up holding columns, and val is appended in row order.
            o = 0;
            if(nNumElems > 0) {
              do {
                q1 = indicesDn[o];
                colIndx[o] = (int)index1List[q1];                                
                val.Add(valList[q1]);                            
                o++;
              } while(o < nNumElems);            
            }

            // Each row's segment, from rowBegin[i1] to rowBegin[i1+1]-1, is then sorted by column,
            // with positions and values carried along. Segments of one cell are skipped.
            i1 = 0;
            if(sizedim0 > 0) {
              do {
                indx = rowBegin;
                oIndx = i1+1;
                max = indx[oIndx];
                mindim0 = indx[i1];                              
                if((max - mindim0) > 1) {
                  Module1.SortByIndex(colIndx,indicesDn,val,mindim0, max - 1);
                }
                i1 = oIndx;
              } while(i1 < sizedim0);
            }            
            SparseObjectArray.CompactDuplicates(sizedim0,rowBegin,colIndx,val,indicesDn);                            
          }
        }        
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);
      }
    }

    private void InitFromUnsortedList(IList index0List, IList valList, 
      [ MarshalAs(UnmanagedType.U1)] bool sumDuplicates)
    {
      // Single-row build for unsorted indices: all cells go into row 0, so rowBegin[0] is 0 and
      // rowBegin[1] is the cell count. Which path runs depends on how the number of bitmap words
      // across the row compares with the number of tuples.
      int nNumElems = index0List.Count;
      int i,j,k,q,n;
      int maxlx,shiftws, n1, lx,z,ws,n1a;
      object elem;      

      int nNumElems1 = valList.Count;
      if(nNumElems != nNumElems1) {
        throw new ArgumentException(ArrayExceptStrings.inputObjMismatch);                
      }
      
      // n1a is Math.Log(32, 2) cast to int and serves as the shift from an index to its word in
      // accelarray. n1 is sizedim1 shifted right by that amount.
      n1a = (int)System.Math.Log(32d, 2d);      
      n1 = (sizedim1) >> n1a;   
      n = nNumElems;      
      // When there are more words than tuples, the indices are sorted instead of tracked in a
      // bitmap.
      if(n1 > n ) {                                  
        if(sumDuplicates) {                        
          i = 0;          
          if(n > 0) {
            do {              
              colIndx.Add((int)index0List[i]);
              val.Add(valList[i]);
              i++;
            } while(i < n);
          }
          
          Module1.SortByIndex(colIndx,val,0,(int)CountCells - 1);
          
          SparseObjectArray.CombineDuplicates(colIndx,val);

          rowBegin[0] = 0;
          rowBegin[1] = CountCells;
        }
        else {
          // ordering remembers input positions and travels through the sort with the indices
          // before it is passed to CompactDuplicates.
          IndexBuffer ordering = new IndexBuffer((ulong)nNumElems);
          i = 0;          
          if(n > 0) {
            do {
              ordering.Add(i);
              colIndx.Add((int)index0List[i]);              
              val.Add(valList[i]);
              i++;
            } while(i < n);            
          }          
          
          Module1.SortByIndex(colIndx,ordering,val, 0, CountCells - 1);

          SparseObjectArray.CompactDuplicates(colIndx,val,ordering);
          
          rowBegin[0] = 0;
          rowBegin[1] = CountCells;
        }
      }
      else {
        // Bitmap path: indicesDn collects the input positions of indices already seen, with
        // initial room for at most 1024 of them.
        IndexBuffer indicesDn = new IndexBuffer((ulong)System.Math.Min(1024,n));        

        int[] accelarray = new int[n1+1];

        rowBegin[0] = 0;                                
                
        i = 0;
        if(n > 0) {
          do {
            // lx selects the word of accelarray and maxlx the bit within it. A set bit means the
            // index was stored earlier, so the tuple is deferred; otherwise the tuple is stored
            // and its bit set.
            lx = (int)index0List[i] >> (n1a);                        
            maxlx = (int)index0List[i] - (lx << (n1a));                                          
            shiftws = 1 << maxlx;            
            ws = accelarray[lx];
            z = ws & shiftws;            
            if(z != 0) {              
              indicesDn.Add(i);
            }
            else {
              colIndx.Add((int)index0List[i]);                                                                                              
              val.Add(valList[i]);
              accelarray[lx] = ws | shiftws;
            }
            i++;
          } while(i < n);          
        }

        // Only first occurrences are stored, so the stored indices are distinct before sorting.
        rowBegin[1] = CountCells;        
        Module1.SortByIndex(colIndx, val,0 , CountCells-1);

        n = CountCells;
        
        if(sumDuplicates) {
          // In either branch, each deferred tuple's index is looked up in the sorted, distinct
          // indices and its value written over the stored one. Deferred tuples are handled in
          // input order, so the last occurrence of an index supplies the final value.
          k = 0;
          if(indicesDn.Count > 0) {
            do {
              q = indicesDn[k];
              j = colIndx.BinarySearch(0, n, (int)index0List[q], null);              
              elem = valList[q];              
              val[j] = elem;                          
              k++;
            } while(k < indicesDn.Count);
          }
        }
        else {
          k = 0;
          if(indicesDn.Count > 0) {
            do {
              q = indicesDn[k];
              j = colIndx.BinarySearch(0, n, (int)index0List[q], null);              
              elem = valList[q];              
              val[j] = elem;                          
              k++;
            } while(k < indicesDn.Count);
          }
        }
      }
    }

    /* Inserts a list of (row, col, val) tuples into row-compressed matrix 
      where the first list gives the row offsets, the second list gives the
      column offsets, and the third list gives the values 
      The input list is in the given order as specified by "inputOrder".
      If "inputOrder == SortOrder.SortedBy0", the input list should be sorted in row-major order.*/
    public virtual void ImportFromList(IList index0List, IList index1List, 
                                          IList valList, SortOrder inputOrder) {      
      // Replaces the contents with tuples from three lists while keeping the current shape.
      // rowBegin is zeroed because the builders write offsets only from index 1 upward and expect
      // rowBegin[0] to be 0.
      int nNumElems = valList.Count;
      IndexBuffer t = colIndx;            
      if(t.Capacity <= nNumElems) {
        t.Clear();     
        val.Clear();            
      }
      else {
        nNumElems = (nNumElems + CapMultiple - 1) & ~(CapMultiple - 1);
        colIndx = new IndexBuffer((ulong)nNumElems);
        val = new List<object>(nNumElems);
      }
      System.Array.Clear(rowBegin, 0, sizedim0 + 1);

      // SortedBy0 selects the order-checking append path; any other order value sends the tuples
      // through the sort-based builder.
      if(inputOrder == SortOrder.SortedBy0) {
        InitFromSortedList(index0List,index1List,valList,false);
      }
      else {
        InitFromUnsortedList(index0List,index1List,valList,false);
      }
    }

    // Map from list into row-compressed sparse vector where input is assumed to be a column vector.     
    // The input list is in the given order.
    // If sortedInput is true, the input list should be sorted.    
    public virtual void ImportFromList(IList index0List, IList valList, 
      [ MarshalAs(UnmanagedType.U1)] bool sortedInput) {
      // Same reset sequence as the three-list overload, followed by the single-row builders, which
      // place every tuple in row 0.
      int nNumElems = valList.Count;                  
      IndexBuffer t = colIndx;      
      if(t.Capacity <= nNumElems) {
        t.Clear();                
        val.Clear();                
      }
      else {
        nNumElems = (nNumElems + CapMultiple - 1) & ~(CapMultiple - 1);
        colIndx = new IndexBuffer((ulong)nNumElems);
        val = new List<object>(nNumElems);      
      }      
      System.Array.Clear(rowBegin, 0, sizedim0 + 1);

      if(sortedInput) {
        InitFromSortedList(index0List,valList,false);
      }
      else {
        InitFromUnsortedList(index0List,valList,false);
      }
    }
    
    /* Extracts a list of (row, col, val) tuples into row-compressed matrix 
      where the first list will contain the row offsets, the second list will contain the
      column offsets, and the third list will contain the values    
      The output is in the order as specified by "outputOrder".
      If "outputOrder == SortOrder.SortedBy0", the output list is in row-major order.
      By default *ExportToListXX will export your sparse array list in row major order.                  
    */
    [Obsolete("ExportToList is going away, use ExportToLists instead",true)]
    public virtual void ExportToList(out IList index0List, out IList index1List, 
                                              out IList valList, SortOrder outputOrder) {          
      // Marked obsolete as an error, so calls to it do not compile. It fills ArrayLists the same
      // way ExportToLists fills typed lists, with null as the placeholder.
      int i,j,k,m,nRows,n,p,q;      
      

      // Column-major output by counting sort: count the cells per column, turn the counts into
      // starting slots, then place the cells while walking rows in order, so rows ascend within
      // each column.
      if(outputOrder == SortOrder.SortedBy1) {
        nRows = CountCells;

        index0List = new ArrayList(nRows);
        index1List = new ArrayList(nRows);
        valList = new ArrayList(nRows);                                
        int[] offset = new int[sizedim1];      
        m = 0;
        if(nRows > 0) {
          do {            
            index0List.Add(null);
            index1List.Add(null);
            valList.Add(null);
            offset[colIndx[m]]++;              
            m++;
          } while(m < nRows);
        }
        
        // Exclusive prefix sum done in place: k carries the previous column's old count while
        // offset[p] is overwritten with the column's start slot.
        k = offset[0];
        offset[0] = 0;        
        p = 1;
        if(sizedim1 > 1) {
          do {            
            n = offset[p-1] + k;
            k = offset[p];
            offset[p] = n;
            p++;
          } while(p < sizedim1);
        }
        
        j = 0;
        if(sizedim0 > 0) {          
          do {
            i = rowBegin[j];          
            if(i < rowBegin[j+1]) {
              do {                
                // offset[c] is the next free slot for column c and advances after each placement.
                index0List[offset[colIndx[i]]] = j;
                index1List[offset[colIndx[i]]] = colIndx[i];
                valList[offset[colIndx[i]]] = val[i];
                offset[colIndx[i]] += 1;
                i++;
              } while(i < rowBegin[j+1]);
            }
            j++;
          } while(j < sizedim0);
        }        
      }      
      else {        
        // Row-major output: values and columns are copied in storage order, and the row list
        // repeats each row number once per stored cell of that row.
        nRows = CountCells;
        
        valList = new ArrayList(val);
        index1List = new ArrayList(colIndx);
        index0List = new ArrayList(nRows); 

        j=0;                
        if(sizedim0 > 0) {            
          while(index0List.Count < nRows) {          
            q = rowBegin[j];          
            n = j+1;
            if(q < rowBegin[n]) {                          
              do {                                                
                index0List.Add(j);
                q++;
              } while(q < rowBegin[n]);                                                    
            }            
            j = n;
            if(j >= sizedim0) {
              break;  
            }            
          }
        }            
      }      
    }    
    
    /* Extracts a list of (linear index,val) tuples into row-compressed matrix,
       where the first list will contain the linear offsets and the second list
       will contain the values.  
       See ExportToList comments if you want to sort the data ordering.*/
    [Obsolete("ExportToList is going away, use ExportToLists instead",true)]
    public virtual void ExportToList(out IList index0List, out IList valList) {      
      if(sizedim1 == 1) {
        index0List = new ArrayList(rowBegin);
      }
      else {
        index0List = new ArrayList(colIndx);      
      }
      valList = new ArrayList(val);
    }

    // Make list of generic types instead of Arraylist
    public virtual void ExportToLists(out List<int> index0List, out List<int> index1List, 
                                              out List<object> valList, SortOrder outputOrder) {          
      // Typed version of the export. The placeholders -1 and null fill the lists first so that the
      // column-major case can assign slots out of order.
      int i,j,k,m,nRows,n,p,q;      
            
      if(outputOrder == SortOrder.SortedBy1) {
         nRows = CountCells;

        index0List = new List<int>(nRows);
        index1List = new List<int>(nRows);
        valList = new List<object>(nRows);                                
        int[] offset = new int[sizedim1];      
        m = 0;
        if(nRows > 0) {
          do {            
            index0List.Add(-1);
            index1List.Add(-1);
            valList.Add(null);
            offset[colIndx[m]]++;              
            m++;
          } while(m < nRows);
        }
        
        // With columns holding 2, 0 and 1 cells, offset goes from the counts [2,0,1] to the start
        // slots [0,2,2].
        k = offset[0];
        offset[0] = 0;        
        p = 1;
        if(sizedim1 > 1) {
          do {            
            n = offset[p-1] + k;
            k = offset[p];
            offset[p] = n;
            p++;
          } while(p < sizedim1);
        }
        
        j = 0;
        if(sizedim0 > 0) {          
          do {
            i = rowBegin[j];          
            if(i < rowBegin[j+1]) {
              do {                
                // Rows are walked in ascending order, so each column's cells land in ascending row
                // order inside that column's block.
                index0List[offset[colIndx[i]]] = j;
                index1List[offset[colIndx[i]]] = colIndx[i];
                valList[offset[colIndx[i]]] = val[i];
                offset[colIndx[i]] += 1;
                i++;
              } while(i < rowBegin[j+1]);
            }
            j++;
          } while(j < sizedim0);
        }        
      }      
      else {        
        // Row-major case: columns and values are copied as stored, and row numbers are expanded
        // from rowBegin, so offsets [0,2,2,3] give the row list [0,0,2].
        nRows = CountCells;

        index1List = new List<int>(colIndx);
        index0List = new List<int>(nRows); 
        valList = new List<object>(val);
        
        j=0;                
        if(sizedim0 > 0) {            
          while(index0List.Count < nRows) {          
            q = rowBegin[j];          
            n = j+1;
            if(q < rowBegin[n]) {                          
              do {                                                
                index0List.Add(j);
                q++;
              } while(q < rowBegin[n]);                                                    
            }            
            j = n;
            if(j >= sizedim0) {
              break;  
            }            
          }
        }            
      }      
    }

    // Generic version of the (linear index, val) export
    public virtual void ExportToLists(out List<int> index0List, out List<object> valList) {
      // Single-column arrays export the rows of their cells, other shapes export colIndx.
      if(sizedim1 == 1) {
        index0List = ArrayHelpers.OffsetsToIndices(rowBegin, sizedim0);
      }
      else {
        index0List = new List<int>(colIndx);
      }
      valList = new List<object>(val);
    }
    
    /* Loads the sparse matrix from a Matrix Market file or a file of (row, col[, val]) lines.*/    
    public virtual void ImportFromFile(string fileName, SparseFileFormat sff, [ MarshalAs(UnmanagedType.U1)] bool zeroIndexing) {
      // Reads a whole matrix from a text file and replaces the contents and the shape. Matrix
      // Market files need a coordinate header that is neither complex nor Hermitian
      // (MatrixMarketNoHeader skips the header), followed by a size line and nSize entry lines.
      // Coordinate files are plain row, col[, value] lines, and the shape comes from the largest
      // indices. Tokens split on spaces and commas, values are parsed as double and stored boxed,
      // and zeroIndexing says whether indices start at 0 or 1.
      int i, j, n, q, l;
      object bo;
      IndexBuffer newIndx = null;
      string line;      
      int nRows, nCols;
      StreamReader sr;      
      char[] delimiters;      
      string[] tempstr;
      int nSize;
      bool patternMatrix,symmMatrix,skewMatrix;      
      int prevOffset, curOffset;
      
      try {
        // The using block closes the reader and its file stream on every exit, including the
        // exceptions raised for bad data.
        using(sr = new StreamReader(new FileStream(fileName,FileMode.Open,FileAccess.Read))) {
          patternMatrix = symmMatrix = skewMatrix = false;      
          // Boxed int 1 is the value given to every entry of a pattern file, whose lines carry no
          // value.
          bo = 1;
          delimiters = new char[] {' ',','};
          tempstr = null;
          nRows = 0;
          nCols = 0;
          nSize = 0;
          switch(sff) {
            case SparseFileFormat.MatrixMarket:
            case SparseFileFormat.MatrixMarketNoHeader: {            
              if(sff == SparseFileFormat.MatrixMarket) {
                line = sr.ReadLine();            
                if(line == null) {
                  throw new FormatException("Error reading matrix data file");
                }
              
                // The header splits into at most six tokens: banner, object, format, field and
                // symmetry.
                tempstr = line.Split(delimiters,6,StringSplitOptions.RemoveEmptyEntries);
              
                if(tempstr[0] != "%%MatrixMarket" || tempstr[1].ToLower() != "matrix" || 
                  tempstr[2].ToLower() != "coordinate" || tempstr[3].ToLower() == "complex" ||
                  tempstr[4].ToLower() == "hermitian") {               
                  throw new FormatException("Error reading matrix data file");
                }

                // pattern means the lines carry no values. Symmetric and skew-symmetric files list
                // one triangle, and each off-diagonal entry read gets a mirrored copy, negated for
                // skew-symmetric.
                patternMatrix = patternMatrix || tempstr[3].ToLower() == "pattern";                    
                symmMatrix = symmMatrix || tempstr[4].ToLower() == "symmetric";
                skewMatrix = skewMatrix || tempstr[4].ToLower() == "skew-symmetric";
              }              

              // Lines starting with % are comments and are skipped until the size line. Running
              // out of lines before it is a FormatException.
              do {                
                line = sr.ReadLine();                          
                if(line == null) {
                  throw new FormatException("Error reading matrix data file");                  
                }
              } while(line[0] == '%');

              tempstr = line.Split(delimiters,4,StringSplitOptions.RemoveEmptyEntries);
              
              // The size line gives rows, columns and the number of entry lines; any of them zero
              // or negative gives InvalidDataException.
              nRows = int.Parse(tempstr[0]);
              nCols = int.Parse(tempstr[1]);
              nSize = int.Parse(tempstr[2]);
              
              if(nRows <= 0 || nCols <= 0 || nSize <= 0) {
                throw new InvalidDataException();
              }
              
              // Symmetric forms can store up to twice nSize cells because of the mirrored copies,
              // so their capacity is doubled. Storage is replaced only when val is missing or its
              // capacity is too small.
              if(!(symmMatrix || skewMatrix)) {
                if(val == null || nSize > val.Capacity) {
                  val = new List<object>(nSize);
                  colIndx = new IndexBuffer((ulong)nSize);
                }
              }
              else {
                if(val == null || nSize*2 > val.Capacity) {
                  int nZ = 2*nSize;
                  val = new List<object>(nZ);
                  colIndx = new IndexBuffer((ulong)nZ);                  
                }
              }

              val.Clear();
              colIndx.Clear();

              // The shape switches to the file's before any entries are read, and rowBegin is
              // reallocated only when the row count changes.
              if(nRows != sizedim0) {
                rowBegin = new int[nRows+1];
              }
              sizedim0 = nRows;
              sizedim1 = nCols;
                                      
              if(!symmMatrix && !skewMatrix) {
                // newIndx holds the row of each cell, parallel to colIndx and val, until the
                // offsets are built after the switch.
                newIndx = new IndexBuffer((ulong)nSize);
              }
              else {
                newIndx = new IndexBuffer((ulong)(nSize*2));
              }
                              
              // The first entry line decides whether the file is a pattern: two tokens mean no
              // values, and later lines are then split without parsing one.
              line = sr.ReadLine();              
              if(line != null) {
                tempstr = line.Split(delimiters,4,StringSplitOptions.RemoveEmptyEntries);

                if(tempstr.Length == 2) {
                  patternMatrix = true;                  
                }
                else {                  
                  bo = double.Parse(tempstr[2]);                  
                }
                i = int.Parse(tempstr[0]);
                j = int.Parse(tempstr[1]);
                if(zeroIndexing) {
                  // Zero-based indices must satisfy 0 <= i < nRows and 0 <= j < nCols, otherwise
                  // ArgumentOutOfRangeException is thrown.
                  if(i >= 0 && j >= 0 && i < nRows && j < nCols) {                    
                    // Mirroring skips the diagonal. A symmetric line "2 3 1.5" yields (2,3) and
                    // (3,2), both holding 1.5, while "2 2 1.5" yields one cell.
                    if(symmMatrix) {                          
                      newIndx.Add(i);
                      colIndx.Add(j);                                 
                      val.Add(bo);
                      if(i != j) {
                        newIndx.Add(j);
                        colIndx.Add(i);
                        val.Add(bo);
                      }
                    }
                    else if(skewMatrix) {                      
                      newIndx.Add(i);
                      colIndx.Add(j);
                      val.Add(bo);
                      if(i != j) {                      
                        newIndx.Add(j);
                        colIndx.Add(i);                      
                        val.Add(-(double)bo);                      
                      }
                    }
                    else {                    
                      newIndx.Add(i);
                      colIndx.Add(j);                      
                      val.Add(bo);
                    }
                  }
                  else {
                    throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                  }
                }
                else {
                  // One-based indices must lie in 1..nRows and 1..nCols and are shifted down by
                  // one, so "1 1 4" stores cell (0,0).
                  if(i > 0 && j > 0 && i <= nRows &&
                     j <= nCols) {
                    if(symmMatrix) {                                              
                      newIndx.Add(i-1);
                      colIndx.Add(j-1);                                 
                      val.Add(bo);
                      if(i != j)
                      {
                        newIndx.Add(j-1);
                        colIndx.Add(i-1);
                        val.Add(bo);                      
                      }
                    }
                    else if(skewMatrix) {                                            
                      newIndx.Add(i-1);
                      colIndx.Add(j-1);
                      val.Add(bo);
                      if(i != j) {
                        newIndx.Add(j-1);
                        colIndx.Add(i-1);                      
                        val.Add(-(double)bo);                      
                      }
                    }
                    else {                    
                      newIndx.Add(i-1);
                      colIndx.Add(j-1);
                      val.Add(bo);                    
                    }
                  }
                  else {
                    throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                  }
                }                
              }
          
              // Reads the remaining nSize-1 entry lines; a file that ends early gives
              // InvalidDataException.
              for(n = 1; n < nSize; n++) {              
                line = sr.ReadLine();                              
                if(line == null) {
                  throw new InvalidDataException();
                }

                if(patternMatrix) {
                  tempstr = line.Split(delimiters,3,StringSplitOptions.RemoveEmptyEntries);
                }
                else {                  
                  tempstr = line.Split(delimiters,4,StringSplitOptions.RemoveEmptyEntries);
                  bo = double.Parse(tempstr[2]);
                }
                i = int.Parse(tempstr[0]);
                j = int.Parse(tempstr[1]);
                if(zeroIndexing) {
                  if(i >= 0 && j >= 0 && i < nRows && j < nCols) {                    
                    if(symmMatrix) {                                          
                      newIndx.Add(i);
                      colIndx.Add(j);                                 
                      val.Add(bo);
                      if(i != j)
                      {
                        newIndx.Add(j);
                        colIndx.Add(i);
                        val.Add(bo);                      
                      }
                    }
                    else if(skewMatrix) {                                          
                      newIndx.Add(i);
                      colIndx.Add(j);
                      val.Add(bo);
                      if(i != j) {
                        newIndx.Add(j);
                        colIndx.Add(i);                      
                        val.Add(-(double)bo);                      
                      }
                    }
                    else {                    
                      newIndx.Add(i);
                      colIndx.Add(j);                      
                      val.Add(bo);                    
                    }
                  }
                  else {
                    throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                  }
                }
                else {
                  if(i > 0 && j > 0 && i <= nRows &&
                     j <= nCols) {
                    if(symmMatrix) {                                          
                      newIndx.Add(i-1);
                      colIndx.Add(j-1);                                 
                      val.Add(bo);
                      if(i != j)
                      {
                        newIndx.Add(j-1);
                        colIndx.Add(i-1);
                        val.Add(bo);                      
                      }
                    }
                    else if(skewMatrix) {                                            
                      newIndx.Add(i-1);
                      colIndx.Add(j-1);
                      val.Add(bo);
                      if(i != j) {
                        newIndx.Add(j-1);
                        colIndx.Add(i-1);                      
                        val.Add(-(double)bo);                      
                      }
                    }
                    else {                    
                      newIndx.Add(i-1);
                      colIndx.Add(j-1);
                      val.Add(bo);                    
                    }
                  }                
                  else {
                    throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                  }
                }
              }                                          
              if(nRows != sizedim0) {
                sizedim0 = nRows;
                rowBegin = new int[nRows+1];
              }
              sizedim1 = nCols;
            }
            break;
            case SparseFileFormat.Coordinate: {
              // Coordinate format: a first pass counts the lines to size the buffers, then the
              // reader rewinds to the start.
              nSize = 0;
              while(sr.ReadLine() != null) {
                nSize++;
              }
              // StreamReader reads ahead, so seeking the base stream alone would leave stale
              // buffered text to be returned next. Discarding the buffer first makes the next
              // ReadLine start at the file's first line.
              sr.DiscardBufferedData();
              sr.BaseStream.Seek(0L, SeekOrigin.Begin);

              if(val == null || nSize > val.Capacity) {
                colIndx = new IndexBuffer((ulong)nSize);
                val = new List<object>(nSize);
              }
              val.Clear();
              colIndx.Clear();
              newIndx = new IndexBuffer((ulong)nSize);

              // No upper bound is checked, because the shape grows to fit the data. Zero-based,
              // the shape is the largest index plus one; one-based, it is the largest index
              // itself. A zero-based first line "4 2" gives 5 by 3 unless a later line is larger.
              nRows = 0;
              line = sr.ReadLine();
              if(line != null) {
                tempstr = line.Split(delimiters,4,StringSplitOptions.RemoveEmptyEntries);                               
                if(tempstr.Length == 2) {
                  patternMatrix = true;                  
                }
                else {                  
                  bo = double.Parse(tempstr[2]);
                }
                i = int.Parse(tempstr[0]);
                j = int.Parse(tempstr[1]);
                if(zeroIndexing) {
                  if(i >= 0 && j >= 0) {                      
                    newIndx.Add(i);
                    colIndx.Add(j);                                 
                    nRows = i+1;
                    nCols = j+1;                                    
                  }
                  else {
                    throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                  }
                }
                else {
                  if(i > 0 && j > 0) {
                    newIndx.Add(i-1);
                    colIndx.Add(j-1);                                 
                    nRows = i;
                    nCols = j;                                    
                  }
                  else {
                    throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                  }
                }
                val.Add(bo);                            
              }

              while((line = sr.ReadLine()) != null) {
                if(patternMatrix) {
                  tempstr = line.Split(delimiters,3,StringSplitOptions.RemoveEmptyEntries);
                }
                else {
                  tempstr = line.Split(delimiters,4,StringSplitOptions.RemoveEmptyEntries);
                  bo = double.Parse(tempstr[2]);
                }
                i = int.Parse(tempstr[0]);
                j = int.Parse(tempstr[1]);
                if(zeroIndexing) {
                  if(i >= 0 && j >= 0) {                      
                    newIndx.Add(i);
                    colIndx.Add(j);                                 
                    nRows = System.Math.Max(nRows,i+1);
                    nCols = System.Math.Max(nCols,j+1);                                    
                  }
                  else {
                    throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                  }
                }
                else {
                  if(i > 0 && j > 0) {
                    newIndx.Add(i-1);
                    colIndx.Add(j-1);                                 
                    nRows = System.Math.Max(nRows,i);
                    nCols = System.Math.Max(nCols,j);                                    
                  }
                  else {
                    throw new ArgumentOutOfRangeException(ArrayExceptStrings.invalidIndex);
                  }
                }
                val.Add(bo);                            
              }

              // The inferred shape replaces the old one, and rowBegin is reallocated only if the
              // row count changed.
              if(nRows != sizedim0) {
                sizedim0 = nRows;
                rowBegin = new int[nRows+1];
              }
              sizedim1 = nCols;                                     
            }
            break;           
            case SparseFileFormat.Harwell_Boeing:
              throw new NotImplementedException(ArrayExceptStrings.notImplementedType);                            
            // Any other format value returns without changing storage; Harwell_Boeing throws
            // NotImplementedException.
            default:            
              return;
          }
          i = 0;
          prevOffset = 0;
          curOffset = val.Count;
          // Orders all cells by row, carrying columns and values along, then sorts each run of one
          // row by column. This is the same two-stage order the separate-buffer list builder uses.
          Module1.SortByIndex(newIndx,colIndx,val,0,curOffset-1);
          for(q = 0; q < curOffset; q++) {          
            if(newIndx[q] > i) {
              if(q > prevOffset+1) {
                Module1.SortByIndex(colIndx,val,prevOffset,q-1);
              }
              prevOffset = q;
              i = newIndx[q];
            }
          }
          
          // The last run has no following row to close it, so it is sorted here.
          if(curOffset > prevOffset+1) {
            Module1.SortByIndex(colIndx,val,prevOffset,curOffset-1);
          }
          // CombineDuplicates runs on the aligned row, column and value lists, and the offsets
          // below are built from the count it leaves in CountCells.
          SparseObjectArray.CombineDuplicates(newIndx,colIndx,val);                    
          
          curOffset = CountCells;
          i = 0;
          // Each row jump fills rowBegin for every skipped row, as in the list builders;
          // rowBegin[0] is taken to be 0 already.
          for(q = 0; q < curOffset; q++) {            
            if(newIndx[q] > i) {
              prevOffset = i+1;
              while(prevOffset <= newIndx[q]) {
                rowBegin[prevOffset] = q;
                prevOffset++;
              }              
              i = newIndx[q];
            }            
          }

          l = i+1;
          if(l <= sizedim0) {
            do {
              rowBegin[l] = curOffset;
              l++;
            } while(l <= sizedim0);
          }          
        }                                
      }
      catch(Exception e) {
        throw(e);
      }      
    }

    /// <summary>
    /// Appends one row's text: the first numToPrint columns, then a " ...N cols... " marker when
    /// there are more than twice numToPrint columns, then the last numToPrint columns. With 10
    /// columns and numToPrint 3 it prints columns 0-2, "...4 cols...", then 7-9. With 5 columns it
    /// prints 0-2 and then 3-4, so no column appears twice.
    /// </summary>
    private void BuildRowString(StringBuilder sb, int row) {
      int numToPrint = ArrayInternalSettings.GetMaxOutputLength(); 

      // If we're not truncating, then use the full size of the array
      if(!ArrayInternalSettings.GetTruncateMatrixOutput())
        numToPrint = sizedim1;      

      // first print delimiter between rows
      if(row != 0)
        sb.Append(" ");
     
      for(int j = 0; j < Math.Min(numToPrint,sizedim1); j++)
      {       
        // Get returns null for unstored cells, which are printed as the word null.
        object temp = Get(row,j);
        string str;
        if(temp == null)
          str = "null";
        else
          str  = temp.ToString();

        sb.Append(str + " ");
      }

      int numCellsToPrint = numToPrint * 2;

      if(sizedim1 > numCellsToPrint)
        sb.Append(String.Format(" ...{0} cols... ",sizedim1 - numCellsToPrint));

      // Starting at the larger of numToPrint and sizedim1-numToPrint keeps the tail from
      // overlapping the head. Without truncation numToPrint equals sizedim1, so this second loop
      // prints nothing.
      int end   = Math.Max(numToPrint, sizedim1 - numToPrint);

      for(int j =end; j < sizedim1; j++) {

       object  element = Get(row, j);
        string str;
        if(element == null)
          str = "null";
        else
          str  = element.ToString();

        sb.Append(str + " ");
      }

      // Every row except the last replaces its trailing space with ";" and a newline.
      if(row != (sizedim0 - 1))
      {
        // remove the trailing space and put a separator
        sb.Remove(sb.Length - 1, 1);
        sb.Append(";\n");
      } 
      else
      {
        sb.Remove(sb.Length - 1, 1);
      } 
  }

  /// <summary>
  /// Converts an array to a string representation
  /// </summary>
  /// <returns>The string (usually printable) representation of this array</returns>
  public override string ToString() {

    // Row truncation works like the column truncation in BuildRowString. With 10 rows and a limit
    // of 3, rows 0-2 are printed, then " ...4 rows...", then rows 7-9.
    int numRowsToPrint = ArrayInternalSettings.GetMaxOutputLength(); 

    // if we're not truncating, then use the full size of the array
    if(!ArrayInternalSettings.GetTruncateMatrixOutput())
      numRowsToPrint = sizedim0;
    

    StringBuilder sb = new StringBuilder();
    sb.Append("[");

    for(int i = 0; i < Math.Min(numRowsToPrint,sizedim0); i++)
    {
      BuildRowString(sb,i);               
    }

    // this is the number of rows we print (2 * number of rows at beginning and end)
    int numRowsToDisplay = numRowsToPrint * 2;

    // If we can't show all the rows in the matrix, this indicates it.
    if(sizedim0 > numRowsToDisplay)
      sb.Append(String.Format(" ...{0} rows...\n",sizedim0 - numRowsToDisplay));
    
    // the rows printed at the end
    int start = Math.Max(numRowsToPrint, sizedim0 - numRowsToPrint);

    for(int i = start; i < sizedim0; i++)
    {
      BuildRowString(sb,i);            
    }
    
    sb.Append("];");
    return(sb.ToString());
  }
    
    /* Returns the offset of element (i,j) within the compressed storage, or a negative value if it is not stored. */ 
    internal int FindIndex(int i, int j) {        
      int startNum;
      int[] indx = rowBegin;
      startNum = indx[i];
      // The search covers only row i's segment, so its cost depends on that row's length rather
      // than on the whole matrix. Set uses the complement of a negative result as the insertion
      // slot.
      int bIndx = colIndx.BinarySearch(startNum , indx[i+1] - startNum, j, null);            

      return bIndx;
    }

    /* Retrieve the element located at idx */
    internal object Get(int idx) {
      // A single-row array treats idx as a column; any other shape reads idx as a row in column 0.
      if(sizedim0 == 1) {
        return Get(0,idx);
      }
      else {
        return Get(idx,0);
      }
    }

    /// <summary>
    /// Binary search over row i's segment only. The indexers call CheckRowIndex and CheckColIndex
    /// before reaching here; Get does no range checks of its own.
    /// </summary>
    internal object Get(int i, int j) {
      int bIndx;
      int startNum;
      int[] indx = rowBegin;
      startNum = indx[i];

      bIndx = colIndx.BinarySearch(startNum , indx[i+1] - startNum, j, null);       
      
      if(bIndx >= 0) {
        return val[bIndx];
      }
      else {
        return null;
      }      
    }

    /* Set the element located at idx */
    internal void Set(int idx, object val) {
      if(sizedim0 == 1) {
        Set(0,idx,val);
      }
      else {
        Set(idx,0,val);
      }
    }

    /// <summary>
    /// Overwrites a stored cell in place, even with null, and that cell stays stored. A missing
    /// cell is inserted at the complement of the search result, which keeps the row's columns
    /// ascending, and every later offset grows by one: with rowBegin [0,2,3], adding a cell to row
    /// 0 gives [0,3,4]. Writing null to a missing cell stores nothing.
    /// </summary>
    internal void Set(int i, int j, object value) {
      int[] indx = rowBegin;
      int nIndx;
      int startNum = indx[i];
      int bIndx = colIndx.BinarySearch(startNum , indx[i+1] - startNum, j, null);       
      
      if(bIndx >= 0) {
        val[bIndx] = value;
      }
      else {
        if(value != null) {
          /* this is nonzero, insert into the array in order*/
          nIndx = ~bIndx;
          val.Insert(nIndx,value);
          colIndx.Insert(nIndx,j);          

          for(int k = i+1; k <= sizedim0; k++) {
            indx = rowBegin;
            indx[k] = indx[k] + 1;
          }
        }        
      }            
    }

    /* Encodes row and column index into single linear index for hashing */
    private int GetLocationHash(int i, int j) {
      // Row-major linear key. With sizedim1 = 4, (2,3) gives 11, and DecodeLocationHash reverses
      // it with 11/4 = 2 and 11%4 = 3.
      return sizedim1*i+j;
    }

    /* Decodes the linear index back into row and column index */
    unsafe private void DecodeLocationHash(int hash, int* i, int* j) {
      *i = hash/sizedim1;
      *j = hash % sizedim1;
    }
      
    /// <summary>
    /// Gets a sparse version of a row in this array
    /// </summary>
    /// <param name="rowidx"></param>
    /// <returns></returns>
    unsafe public virtual ISparseArray<object> GetRowSparse(int rowidx) {
      
      // Check for bad indices
      CheckRowIndex(rowidx);

      // The row's segment, rowBegin[rowidx] up to rowBegin[rowidx+1], is wrapped in an IndexBuffer
      // built over colIndx's memory at that start and length, and its values are copied with
      // GetRange. true marks the columns as sorted, which they always are within a row.
      int startIter;
      int numIndx;
      int[] indices;      
      IndexBuffer colIndicesSub;
      indices = rowBegin;
      startIter = indices[rowidx];      
      
      numIndx = indices[rowidx+1] - startIter;      
      IndexBuffer col = colIndx;
      colIndicesSub = new IndexBuffer(startIter,col.pMem,numIndx);
 
      return new SparseMatrix2(sizedim1,(IList)colIndicesSub,(IList)val.GetRange(startIter,numIndx),true);      
    }

    /// <summary>
    /// Builds a sizedim0 by 1 result: colidx is binary-searched in each row, and hits are inserted
    /// in row order.
    /// </summary>
    public virtual ISparseArray<object> GetColSparse(int colidx) {          
      SortedInsertor insertor = null;
      CheckColIndex(colidx);                                              
      int indx;      
      int i,numIndx,nextRowIndx;                  
      int[] indices;      
                      
      SparseMatrix2 result = new SparseMatrix2(sizedim0,1);
      try {
        insertor = new SortedInsertor(result);        
        for(i = 0; i < sizedim0; i++) {
          indices = rowBegin;
          nextRowIndx = indices[i];
          numIndx = indices[i+1] - nextRowIndx;
          if(numIndx > 0) {            
            indx = colIndx.BinarySearch(nextRowIndx,numIndx,colidx,null);
            if(indx >= 0) {
              insertor.Insert(i,0,val[indx]);
            }
          }
          else if(rowBegin[i] == CountCells) {
            break;
          }
        }
      }
      finally {
        insertor.Dispose();
      }      
      return result;
    }

    /// <summary>
    /// Copies whole row segments in the order given, so rows may repeat or come in any order. The
    /// list must be non-empty and no longer than sizedim0, else ArgumentException. Each requested
    /// index is checked when it is reached.
    /// </summary>
    unsafe public virtual ISparseArray<object> GetRowsSparse(IList<int> rowsToGet) {       
      if((rowsToGet.Count <= sizedim0) && (rowsToGet.Count != 0)) {
        int indx;
        int indxToGet;      
        int indxStart;
        int indxNum;
        int[] indices;
        IndexBuffer indicesBuffer;
        SparseMatrix2 resultArray;       
                
        resultArray = new SparseMatrix2(rowsToGet.Count,sizedim1);
        resultArray.rowBegin[0] = 0;

        indx = 0;     
        if(rowsToGet.Count > 0) {        
          do {
            indxToGet = rowsToGet[indx];
            CheckRowIndex(indxToGet);        
            indices = rowBegin;
            indxStart = indices[indxToGet];
            indxNum = indices[indxToGet+1] - indxStart;   
        
            IndexBuffer col = colIndx;
            indicesBuffer = new IndexBuffer(indxStart,col.pMem,indxNum);
        
            resultArray.colIndx.AddRange(indicesBuffer.pMem, indicesBuffer.Count);
            resultArray.val.AddRange(val.GetRange(indxStart,indxNum));
            indx++;
            // After each copied row, the next result offset is the result's cell count, so result
            // row k spans exactly the cells appended for rowsToGet[k].
            resultArray.rowBegin[indx] = resultArray.CountCells;
          } while(indx < rowsToGet.Count);
        }        

        return resultArray;
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.invalidSize);        
      }
    }

    /// <summary>
    /// Result column j holds requested column colsToGet[j]. Because j rises within each row, result
    /// rows stay sorted whatever order colsToGet has. Each pair of row and requested column costs
    /// one binary search.
    /// </summary>
    public virtual ISparseArray<object> GetColsSparse(IList<int> colsToGet) {        
      int j;      
      int indxToGet;      
      int indxStart;
      int indxNum;
      if((colsToGet.Count <= sizedim1) && (colsToGet.Count != 0)) {
        SparseMatrix2 resultArray = new SparseMatrix2(sizedim0,colsToGet.Count);        
        SortedInsertor insertor = null;
        try {          
          insertor = new SortedInsertor(resultArray);
          int i;
          int nextRowIndx;          
          
          int[] indices;          
          
          for(i = 0; i < sizedim0; i++) {                      
            for(j = 0; j < colsToGet.Count; j++) {            
              indxToGet = colsToGet[j];                        
              CheckColIndex(indxToGet);                                              
              indices = rowBegin;
              nextRowIndx = indices[i];
              indxNum = indices[i+1] - nextRowIndx;
              if(indxNum > 0) {                
                indxStart = colIndx.BinarySearch(nextRowIndx,indxNum,indxToGet,null);
                if(indxStart >= 0) {
                  insertor.Insert(i,j,val[indxStart]);
                }
              }
              else if(rowBegin[i] == CountCells) {
                break;
              }
            }                        
          }          
        }
        finally {
          insertor.Dispose();
        }
        return resultArray;
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.invalidSize);        
      }
    }
    
  #region ISparseArrayBase_Members

    /// <summary>
    /// GetCellValue
    /// </summary>
    /// <param name="cellIndex"></param>
    /// <returns></returns>
    public virtual object GetCellValue(int cellIndex) {          
      // cellIndex is a storage slot, not a matrix position. Slots outside 0..Count-1 return null
      // rather than throwing.
      int size = val.Count;
      if(cellIndex >= 0 && cellIndex < size) {
        return val[cellIndex];
      }
      else {
        return null;
      }
    }

    /// <summary>
    /// Returns the storage slot of cell (i, j), or a negative number when the cell is not stored;
    /// both indices are range-checked before the search.
    /// </summary>
    public virtual int GetCellIndex(int i, int j) {
      int indx;      
      int startNum;      
      int[] indx0 = rowBegin;      

      // Check for invalid index
      CheckRowIndex(i);
      CheckColIndex(j);
      startNum = indx0[i];
      indx = colIndx.BinarySearch(startNum , indx0[i+1] - startNum, j, null);                 
      return indx;
    }

    /// <summary>
    /// RowLength
    /// </summary>
    /// <param name="row"></param>
    /// <returns></returns>
    public virtual int RowLength(int row) {      
      // Number of stored cells in the row, which can include cells that hold null.
      CheckRowIndex(row);      
      int i;
      int[] indices = rowBegin;
      i = indices[row+1] - indices[row];      
      return i;
    }

    /// <summary>
    /// ColumnLength
    /// </summary>
    /// <param name="col"></param>
    /// <returns></returns>
    public virtual int ColumnLength(int col) {            
      // There is no per-column index, so this scans every stored cell.
      int i;
      int beats = 0;
      CheckColIndex(col);      
      for(i = 0; i < colIndx.Count; i++) {
        if(colIndx[i] == col) {          
          beats++;
        }
      }
      return beats;
    }

    /// <summary>
    /// SwapRows - This is not very efficient, as it requires the amount of memory equal to
    /// the difference between rows that need to be swapped, include extra memory if 
    /// overwriting a row with a different number of entries.
    /// </summary>
    /// <param name="row1"></param>
    /// <param name="row2"></param>
    public virtual void SwapRows(int row1, int row2) {
      // Exchanges two rows in place. After the indices are ordered so that row1 < row2, the first
      // min(length) cells of the two segments are swapped pairwise. The extra tail of the longer
      // row is then cut out and reinserted at the end of the other row's swapped part, and the
      // offsets of rows row1+1 through row2 move by the length difference.
      int diff, i2;                      
      object[] retGenObjArr;
      int[] retIntArr;      
      int indx;      
      int rowStart1,rowStart2;            
      int rowLen1,rowLen2,minRowLen;      
      int[] indx0;

      CheckRowIndex(row1);
      CheckRowIndex(row2);

      if(row1 != row2) {
        if(row1 > row2) {
          indx = row1;
          row1 = row2;
          row2 = indx;
        }

        indx0 = rowBegin;        
        rowStart1 = indx0[row1];
        rowStart2 = indx0[row2];

        rowLen1 = indx0[row1+1] - rowStart1;        
        rowLen2 = indx0[row2+1] - rowStart2;
        minRowLen = Math.Min(rowLen1,rowLen2);        
        
        if(minRowLen > 0) {
          for(i2 = minRowLen; i2 > 0; i2--) { 
            object tempObj = val[rowStart1];            
            val[rowStart1] = val[rowStart2];
            val[rowStart2] = tempObj;
            
            int tempInt = colIndx[rowStart1];
            colIndx[rowStart1] = colIndx[rowStart2];            
            colIndx[rowStart2] = tempInt;                                                               
            rowStart1++;
            rowStart2++;
          }
        }        

        diff = Math.Abs(rowLen2 - rowLen1);                
        if(diff > 0) {
          retGenObjArr = new object[diff];
          retIntArr = new int[diff];

          // Example: rows 0 and 1 with rowBegin [0,3,4]. One pair is swapped, then positions 1-2,
          // row 0's remaining cells, move to the end and rowBegin[1] becomes 1. Row 0 ends up with
          // one cell and row 1 with three, each still in column order.
          if(rowLen1 > rowLen2) {
            val.CopyTo(rowStart1,retGenObjArr,0,diff);
            colIndx.CopyTo(rowStart1,retIntArr,0,diff);            
            val.RemoveRange(rowStart1,diff);
            colIndx.RemoveRange(rowStart1,diff);

            // The remaining entries moved towards the front, so row2 now ends at rowStart2-diff
            // and the offsets shift backwards
            val.InsertRange(rowStart2-diff,(IEnumerable<object>)retGenObjArr);            
            colIndx.InsertRange(rowStart2-diff,retIntArr);                                            
            diff = -diff;
          }
          else if(rowLen2 > rowLen1) {                                    
            val.CopyTo(rowStart2,retGenObjArr,0,diff);
            colIndx.CopyTo(rowStart2,retIntArr,0,diff);            
            val.RemoveRange(rowStart2,diff);
            colIndx.RemoveRange(rowStart2,diff);
            val.InsertRange(rowStart1,(IEnumerable<object>)retGenObjArr);            
            colIndx.InsertRange(rowStart1,retIntArr);            
          }
                   
          /* Adjust the offsets after this row. */
          for(int i1 = row1+1; i1 <= row2; i1++) {
            indx0 = rowBegin;
            indx0[i1] = indx0[i1]+diff;
          }
        }
      }
    }
    /// <summary>
    /// Very simple method to remove zeros (null entries) from the storage.
    /// </summary>
    public virtual void RemoveZeros() {   
      // Removes stored cells equal to null in one pass. diff counts the cells removed so far, each
      // kept cell moves back by diff, and each row start is lowered by the diff accumulated before
      // that row.
      int diff = 0;           
      int i,j,row1,k2,newCount;           
      object zeroValue;
      int[] indx0;
            
      int numberTotal = CountCells;                  

      zeroValue = null;

      for(j = 0; j < sizedim0; j++) {        
        indx0 = rowBegin;
        k2 = indx0[j];        
        row1 = k2;
        // Only rowBegin[j] is rewritten here. The loop below still reads the original
        // rowBegin[j+1] as this row's end, because that entry is adjusted only when row j+1
        // starts.
        indx0[j] = k2 - diff;
        /* convert the indexing arrays at the same time we collapse the arrays */
      
        for(i = row1; i < rowBegin[j+1]; i++) {
          if(!object.Equals(val[i],zeroValue)) {        
            if(diff > 0) {
              k2 = i-diff;
              val[k2] = val[i];
              colIndx[k2] = colIndx[i];

            }
          }
          else {
            diff++;
          }            
        }      
      }

      // The closing offset is adjusted last and the surplus tail trimmed. Example: rows [a,null]
      // and [b] with offsets [0,2,3] end as [a,b] with offsets [0,1,2].
      k2 = sizedim0;
      indx0 = rowBegin;
      indx0[k2] = indx0[k2]-diff;
      
      newCount = numberTotal - diff;
      val.RemoveRange(newCount,diff);      
      colIndx.RemoveRange(newCount,diff);
    }    
#endregion                           

#region Semi_Dense_Ops_Sparse_Common
    /// <summary>
    /// AccumulateValue
    /// </summary>
    /// <param name="i"></param>
    /// <param name="j"></param>
    /// <param name="val"></param>
    public virtual void AccumulateValue(int i, int j, object val) {
      // Queues a write in the inherited accumVals dictionary under the row-major key sizedim1*i+j;
      // with 4 columns, (1,2) is key 6. A later write to the same cell replaces the earlier one,
      // and nothing is visible through Get until CommitValues runs. The parameter val hides the
      // field of the same name.
      if(accumVals == null) {
        accumVals = new SortedDictionary<int,object>();          
      }
      CheckRowIndex(i);
      CheckColIndex(j);
      int index = sizedim1*i+j;      
      if(accumVals.ContainsKey(index)) {
        accumVals[index] = val;
      }
      else {
        accumVals.Add(index,val);          
      }      
    }

    public virtual void AccumulateValue(int idx, object val) {
      // Maps a single index exactly as Get(int) does.
      if(sizedim0 == 1) {
        AccumulateValue(0,idx,val);
      }
      else {
        AccumulateValue(idx,0,val);
      }
    }

    /// <summary>
    /// Merges queued writes into storage. Each stored cell is added to accumVals unless its key is
    /// already queued, so queued values win. Storage is then cleared and rebuilt from the
    /// dictionary, whose sorted keys come out in row-major order, the order SortedInsertor needs.
    /// Queued nulls are inserted as stored cells.
    /// </summary>
    public virtual void CommitValues() {
      int valsInAccumDictionary;
      SortedInsertor insertor = null;
      
      if(accumVals != null) {
        int i,j,cellCount;
        int row,col;                
        int ptIntArr;

        cellCount = CountCells;
        // j-1 is the row of cell i; j advances until rowBegin[j] passes i, which skips empty rows.
        // With offsets [0,0,2], cell 0 moves j from 1 to 2, so it belongs to row 1.
        j = 1;
        for(i = 0; i < cellCount; i++) {
          /* advance to the row that holds cell i */
          if(i >= rowBegin[j]) {  
            while(j <= sizedim0) {
              j++;
              if(i < rowBegin[j]) {
                break;
              }
            }
          }
          ptIntArr = colIndx[i];
          valsInAccumDictionary = sizedim1*(j-1)+ptIntArr;                      
          if(!accumVals.ContainsKey(valsInAccumDictionary)) {
            accumVals.Add(valsInAccumDictionary,val[i]);            
          }
        }

        colIndx.Clear();
        val.Clear();
        System.Array.Clear(rowBegin,0,sizedim0+1);
        // Both capacities are set to the merged count rounded up to a multiple of CapMultiple.
        colIndx.Capacity = (accumVals.Count + CapMultiple - 1) & 
                      ~ (CapMultiple - 1);
        val.Capacity = (accumVals.Count + CapMultiple - 1) & 
                      ~ (CapMultiple - 1);                     
        
        try {
          insertor = new SortedInsertor(this);                               
          foreach(int s in accumVals.Keys) {
            row = s / sizedim1;          
            col = s % sizedim1;
            insertor.Insert(row,col,accumVals[s]);                    
          }
        
          // Cleared only after all inserts succeed; if one throws, the queue is kept and the
          // finally block still completes the offsets.
          accumVals = null;
        }
        finally {          
          insertor.Dispose();
        }
      }      
    }

    /// <summary>
    /// Get set of entries given list of array entries
    /// </summary>
    /// <param name="entries">list of array entries to retrieve</param>
    /// <returns>a sparse vector containing the entries</returns>
    public virtual IArray<object> GetEntries(IEnumerable<IArrayEntry> entries) {
      // Each entry is checked against the shape, and its value, or null when unstored, is appended
      // in enumeration order. The list is then passed to the SparseMatrix2 list constructor.
      List<object> t = new List<object>();
      IArrayEntry temp;
      int row,col;       
      
      foreach(IArrayEntry e in entries) {       
        temp = e;        
        row = temp.Row;
        col = temp.Col;
        CheckRowIndex(row);
        CheckColIndex(col);
        t.Add(Get(e.Row,e.Col));
      }

      return new SparseMatrix2(t);
    }

    /// <summary>
    /// Set a set of entries given a list of array entries
    /// </summary>
    /// <param name="value"></param>
    /// <param name="entries"></param>
    public virtual void SetEntries(object value, IEnumerable<IArrayEntry> entries) {
      // Writes the value to each position one at a time through Set, so every new cell shifts the
      // offsets of all later rows.
      IArrayEntry temp;
      int row,col;
      foreach(IArrayEntry e in entries) {        
        temp = e;        
        row = temp.Row;
        col = temp.Col;
        CheckRowIndex(row);
        CheckColIndex(col);
        Set(e.Row,e.Col,value);
      }
    }
#endregion

#region IArray_Members
    /// <summary>
    /// Rows - enumerate rows.
    /// </summary>
    public virtual IEnumerable<IArray<object>> Rows {
      get {
        // Each call returns a new enumerator, which builds a deep slice for every row it yields.
        return new RowEnumerator(this);
      }
    }

    /// <summary>
    /// Cols - enumerate columns.
    /// </summary>
    public virtual IEnumerable<IArray<object>> Cols {
      get {
        return new ColEnumerator(this);
      }
    }

    /// <summary>
    /// Elements - enumerate non-zero (meaningful if your sparse array can have zero elements) elements.
    /// </summary>
    public virtual IEnumerable<ArrayEntry<object>> Elements {
      get {
        // Visits stored cells only, in storage order, including any that hold null.
        return new SparseArrayElementEnumerator(this);
      }
    }
    
    public virtual IEnumerable<ArrayEntry<object>> ColumnElements(int colidx) {
      // The column is validated here, so a bad index fails at this call rather than at the first
      // MoveNext.
      CheckColIndex(colidx);
      return new SparseArrayColumnEnumerator(colidx, this);
    }

    public virtual IEnumerable<ArrayEntry<object>> RowElements(int rowidx) {
      CheckRowIndex(rowidx);            
      return new SparseArrayRowEnumerator(rowidx, this);
    }

    public virtual IEnumerable<IArray<object>> AlongDim(int dim) {
      throw new NotImplementedException();
    }

    public virtual IEnumerator<object> GetEnumerator() {
      return new SparseArrayEnumerator(this);
    }

    public virtual IEnumerator GetEnumeratorObj() {
      return new SparseArrayEnumerator(this);
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumeratorObj();
    }

    /// <summary>
    /// The object that can be locked to provide thread-safety.
    /// </summary>
    public virtual object SyncRoot {
      get {
        // The array itself is the lock object; no member shown here takes the lock.
        return this;
      }
    }

    /// <summary>
    /// Returns true if this object access is synchronized, false otherwise.
    /// </summary>
    public virtual bool IsSynchronized {
      get {
        return false;
      }
    }

    void ICollection.CopyTo(System.Array arr, int startIndex) {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);      
    }

#endregion

#region IList_Members
    /// <summary>
    /// IList::Add
    /// </summary>
    /// <param name="val"></param>
    public virtual int Add(object val) {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);      
    }

    /// <summary>
    /// IList::Clear
    /// </summary>
    public virtual void Clear() {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);      
    }

    bool IList.Contains(object val) {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);            
    }

    object IList.this[int index] {
      get {
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);              
      }
      set {
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);              
      }      
    }

    /// <summary>
    /// IList::IndexOf
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public virtual int IndexOf(object val) {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);            
    }

    /// <summary>
    /// IList::Insert
    /// </summary>
    /// <param name="index"></param>
    /// <param name="val"></param>
    public virtual void Insert(int index, object val) {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);            
    }

    /// <summary>
    /// IList::Remove
    /// </summary>
    /// <param name="val"></param>
    public virtual void Remove(object val) {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);            
    }

    /// <summary>
    /// IList::RemoveAt
    /// </summary>
    /// <param name="index"></param>
    public virtual void RemoveAt(int index) {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);            
    }

    /// <summary>
    /// Number of items in this collection
    /// </summary>
    /// <returns></returns>
    public virtual int Count {
      get {
        // Counts every position of the shape, stored or not; CountCells is the number of stored
        // cells.
        return size0*size1;            
      }
    }
    
    /// <summary>
    /// Returns true if array is read-only, false otherwise.
    /// </summary>
    /// <returns></returns>
    public virtual bool IsReadOnly {
      get {
        return false;            
      }
    }

    /// <summary>
    /// Returns true if array is fixed size, false otherwise.
    /// </summary>
    /// <returns></returns>
    public virtual bool IsFixedSize {
      get {
        return true;
      }
    }
#endregion

#region ICollection_T_Members
    void ICollection<object>.Add(object val) {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);            
    }

    void ICollection<object>.Clear() {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);            
    }
    
    public virtual bool Contains(object val) {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);                  
    }

    public virtual void CopyTo(object[] arr, int startIndex) {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);            
    }
#endregion

#region IList_T_Members

    int IList<object>.IndexOf(object val) {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);                        
    }

    void IList<object>.Insert(int index, object val) {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);                              
    }

    bool ICollection<object>.Remove(object val) {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);                                    
    }

    void IList<object>.RemoveAt(int index) {
      throw new NotImplementedException(ArrayExceptStrings.notImpl);                                          
    }

#endregion

#region IArrayAccessor_Members
    /// <summary>
    /// Indexer to manipulate entries given array entries
    /// </summary>
    /// <param name="entry"></param>
    /// <returns></returns>
    public virtual object this[IArrayEntry entry] {
      get {
        int row,col;
        row = entry.Row;
        col = entry.Col;
        CheckRowIndex(row);
        CheckColIndex(col);
        return Get(row,col);
      }
      set {
        int row,col;        
        row = entry.Row;
        col = entry.Col;
        CheckRowIndex(row);
        CheckColIndex(col);
        Set(row,col,value);
      }
    }

    /// <summary>
    /// An indexer used to manipulation elements based on a list of indices.
    /// Get will return a sparse vector entry corresponding to the index if the index list has length 1,
    /// and a sparse matrix entry at indices[0],indices[1] if the index list has 2 entries.
    /// </summary>
    /// <param name="indices"></param>
    /// <returns></returns>
    public virtual object this[IList<int> indices] {
      get {
        // Arrays with one row or one column take a single index; any other shape needs exactly
        // two.
        if((sizedim0 == 1) || (sizedim1 == 1)) {
          if(indices.Count != 1) {
            throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);          
          }
          return this[indices[0]];
        }
        else if(indices.Count == 2) {
          return this[indices[0],indices[1]];
        }
        else {
          throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);          
        }
      }
      set {
        if((sizedim0 == 1) || (sizedim1 == 1)) {
          if(indices.Count != 1) {
            throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);          
          }
          this[indices[0]] = value;
        }
        else if(indices.Count == 2) {
          this[indices[0],indices[1]] = value;
        }
        else {
          throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);          
        }
      }
    }

    /// <summary>
    /// Provide indexer that retrieves sparse array elements.  We assume
    /// that the matrix is arranged row-major.  For a sparse matrix and n = number of rows
    /// result[j+n*i] =  sparsemat[i,j];
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public virtual object this[int idx] {
      get {    
        object retObj;
        // Only shapes with one row or one column accept a single index. With one row idx is the
        // column; otherwise it is the row in column 0.
        if((sizedim0 != 1) && (sizedim1 != 1)) {
          throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);          
        }
        CheckIndex(idx);

        if(sizedim0 == 1) {
          retObj = Get(0,idx);          
        }
        else {
          retObj = Get(idx,0);
        }                                        
        return retObj;
      }
      set {
        if((sizedim0 != 1) && (sizedim1 != 1)) {
          throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);          
        }
        CheckIndex(idx);
        if(sizedim0 == 1) {          
          Set(0,idx,value);
        }
        else {
          Set(idx,0,value); 
        }        
      }    
    }
    
    /// <summary>
    /// Provides indexer that retrieves sparse array elements.  We assume
    /// that the matrix is arranged row-major.  For a sparse matrix and n = number of rows
    /// result[j+n*i] =  sparsemat[i,j];
    /// </summary>
    public virtual object this[int idx0, int idx1] {
      get {                  
        // Both indices are range-checked here because Get does no checks of its own.
        CheckRowIndex(idx0);        
        CheckColIndex(idx1);
        return Get(idx0,idx1);              
      }
      set {        
        CheckRowIndex(idx0);        
        CheckColIndex(idx1);
        Set(idx0,idx1,value);        
      }
    } 
#endregion

#region Deep_Slice_Methods
    /// <summary>
    /// GetSliceDeep
    /// </summary>
    /// <param name="slices"></param>
    /// <returns></returns>
    public virtual IArray<object> GetSliceDeep(IList<ISlice> slices) {            
      // Each slice object resolves its start, stop and step against the length of its dimension. A
      // vector takes one slice for its long side, and the other side is fixed to 0..0 with step 1.
      if((sizedim0 == 1) || (sizedim1 == 1)) {
        if(slices.Count != 1) {
          throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);          
        }
        ISlice firstDim = slices[0];    
        if(sizedim0 == 1) {
          return GetSliceDeep(0,0,1,firstDim.Start(size1),firstDim.Stop(size1), firstDim.Step());
        }
        else {
          return GetSliceDeep(firstDim.Start(size0),firstDim.Stop(size0),firstDim.Step(),0,0,1);
        }
      }
      else if(slices.Count == NumDim) {
        ISlice firstDim = slices[0];    
        ISlice secondDim = slices[1];    
        return GetSliceDeep(firstDim.Start(size0),firstDim.Stop(size0),firstDim.Step(), 
                            secondDim.Start(size1),secondDim.Stop(size1),secondDim.Step());    
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);                  
      }      
    }
    
    /// <summary>
    /// A version of GetSlice that retrieves a sparse array
    /// </summary>
    /// <param name="firstRow"></param>
    /// <param name="lastRow"></param>
    /// <param name="stepRow"></param>
    /// <param name="firstCol"></param>
    /// <param name="lastCol"></param>
    /// <param name="stepCol"></param>
    /// <returns>an array containing the requested slice</returns>
    public virtual IArray<object> GetSliceDeep(int firstRow, int lastRow, int stepRow, 
      int firstCol, int lastCol, int stepCol) {                
      // Negative bounds count from the end, so with 5 rows firstRow -2 means row 3.
      // Module1.CheckSliceArgs then checks the bounds. The result has (last-first)/step+1 rows and
      // columns, so 0..9 with step 3 gives 4 (0, 3, 6, 9). Stored nulls are not copied.
      int temp, col;                                                               
      int sizeRow;
      int sizeCol;
      int curRow,r1,r2;
      int[] indices;      
      SortedInsertor insertor = null;

      int nRows = this.sizedim0;
      int col1 = nRows;      
      int row = firstRow;

      if(firstRow < 0) {
        row = col1 + firstRow;
      }

      int col2 = nRows;
      int row2 = lastRow;
      if(lastRow < 0) {
        row2 = col2 + lastRow;
      }
      
      int col0 = sizedim1;
      int ro = col0;
      int c1 = firstCol;
      if(firstCol < 0) {
        c1 = ro + firstCol;
      }      

      int ro1 = col0;
      int c2 = lastCol;
      if(lastCol < 0) {
        c2 = ro1 + lastCol;
      }       

      Module1.CheckSliceArgs(row,row2,stepRow,nRows,c1,c2,stepCol,col0);            
      sizeRow = (row2 - row)/stepRow + 1;
      sizeCol = (c2 - c1)/stepCol + 1;    
      SparseMatrix2 retArray = new SparseMatrix2(sizeRow,sizeCol);
      try {   
        insertor = new SortedInsertor(retArray);
        // col2 is the source row for result row r1 and advances by stepRow.
        col2 = row;
        if(stepCol > 0) {
          for(r1 = 0; r1 < sizeRow; r1++ ) {
            indices = rowBegin;
            curRow = indices[col2];
            r2 = indices[col2+1];
        
            if(curRow < r2) {      
              
              temp = c1;
              
              for(col = 0; col < sizeCol; col++) {              
                // Merge-style walk: curRow only moves forward through the row's ascending columns
                // while temp steps through the wanted ones, so each source row is scanned at most
                // once.
                while(curRow < r2 && colIndx[curRow] < temp) {
                  curRow++;                    
                }
                // Once the segment is exhausted, no later wanted column can be stored, so the rest
                // of this result row stays empty.
                if(curRow >= r2) {
                  break;
                }
                if(colIndx[curRow] == temp) {                  
                  if(!IsNull(val[curRow])) {
                    insertor.Insert(r1,col,val[curRow]);
                  }
                }
                
                temp += stepCol;                
              }              
            }           

            col2 += stepRow;            
          }                             
        }
        else {
          // With a negative column step the wanted columns descend, so the walk starts at the
          // row's last cell and moves backward; c1 = 8 with step -2 looks for 8, 6, 4 and so on.
          for(r1 = 0; r1 < sizeRow; r1++ ) {
            indices = rowBegin;
            r2 = indices[col2]; 
            curRow = indices[col2+1]-1;
        
            if(r2 <= curRow) {      
              
              temp = c1;
              
              for(col = 0; col < sizeCol; col++) {                              
                while(curRow >= r2 && colIndx[curRow] > temp) {
                  curRow--;
                }
                if(curRow < r2) {
                  break;
                }
                if(colIndx[curRow] == temp) {                  
                  if(!IsNull(val[curRow])) {
                    insertor.Insert(r1,col,val[curRow]);
                  }
                }
                temp += stepCol;                
              }              
            }           
            col2 += stepRow;            
          }           
        }
      }
      finally {
        insertor.Dispose();
      }
      return retArray;
    }

    /// <summary>
    /// Deep version of GetSlice.
    /// </summary>
    /// <param name="firstRow"></param>
    /// <param name="lastRow"></param>
    /// <param name="firstCol"></param>
    /// <param name="lastCol"></param>
    /// <returns></returns>
    public virtual IArray<object> GetSliceDeep(int firstRow, int lastRow, int firstCol, int lastCol) {  
      return GetSliceDeep(firstRow,lastRow,1,firstCol,lastCol,1);
    }
    
    /// <summary>
    /// Deep version of GetSlice with default value of step equal to 1.
    /// The return array length is given by (lastIndex - firstIndex)/step + 1
    /// </summary>    
    public virtual IArray<object> GetSliceDeep(int firstIndex, int lastIndex) {
      return GetSliceDeep(firstIndex,lastIndex,1);
    }

    /// <summary>
    /// Deep version of GetSlice
    /// </summary>        
    public virtual IArray<object> GetSliceDeep(int firstIndex, int lastIndex, int step) {        
      // Vector-only slice. The wanted positions are listed, so 1 to 7 with step 3 gives 1, 4 and
      // 7. They are passed to GetRowsSparse for a column vector or to GetColsSparse for a row
      // vector.
      int i,j,k;
      int numRows;
      int indx;
      long newVecLen;
      List<int> newInd;
      bool col3;
            
      if((sizedim0 != 1) && (sizedim1 != 1)) {
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);                  
      }
      col3 = sizedim1 == 1;        
      if(!col3) {
        newVecLen = sizedim1;                    
      }
      else {
        newVecLen = sizedim0;
      }        
      i = firstIndex;
      if(firstIndex < 0) {
        i = (int)newVecLen + firstIndex;
      }
      j = lastIndex;
      if(lastIndex < 0) {
        j = (int)newVecLen + lastIndex;
      }
      Module1.CheckSliceArgs(i,j,step,newVecLen);
      numRows = ((j - i)/step) + 1;      
      newInd = new List<int>(numRows);
      indx = i;
      for(k = numRows; k > 0; k--) {
        newInd.Add(indx);        
        indx+=step;                                
      }                
      if(col3) {
        return GetRowsSparse(newInd);
      }
      else {
        return GetColsSparse(newInd);
      }
    }      
#endregion

#region Semi_Dense_Ops_Dense_Specific
    /// <summary>
    /// GetSlice version for dense arrays.
    /// </summary>
    /// <param name="slices"></param>
    /// <returns></returns>
    public virtual IArray<object> GetSlice(IList<ISlice> slices) {
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);      
    }
    
    /// <summary>
    /// GetSlice version for dense arrays.
    /// </summary>
    /// <param name="firstRow"></param>
    /// <param name="lastRow"></param>
    /// <param name="stepRow"></param>
    /// <param name="firstCol"></param>
    /// <param name="lastCol"></param>
    /// <param name="stepCol"></param>
    /// <returns></returns>
    public virtual IArray<object> GetSlice(int firstRow, int lastRow, int stepRow, 
                                 int firstCol, int lastCol, int stepCol) {      
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);            
    }
    
    /// <summary>
    /// GetSlice version for dense arrays.
    /// </summary>
    /// <param name="firstRow"></param>
    /// <param name="lastRow"></param>
    /// <param name="firstCol"></param>
    /// <param name="lastCol"></param>
    /// <returns></returns>
    public virtual IArray<object> GetSlice(int firstRow, int lastRow, int firstCol, int lastCol) {    
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);            
    }
    
    /// <summary>
    /// GetSlice version for dense arrays.
    /// </summary>
    /// <param name="firstIndex"></param>
    /// <param name="lastIndex"></param>
    /// <param name="step"></param>
    /// <returns></returns>
    public virtual IArray<object> GetSlice(int firstIndex, int lastIndex, int step) { 
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);            
    }
    
    /// <summary>
    /// GetSlice version for dense arrays.
    /// </summary>
    /// <param name="firstIndex"></param>
    /// <param name="lastIndex"></param>
    /// <returns></returns>
    public virtual IArray<object> GetSlice(int firstIndex, int lastIndex) {     
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);                  
    }

    /// <summary>
    /// SetSlice version for dense arrays.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="firstRow"></param>
    /// <param name="lastRow"></param>
    /// <param name="stepRow"></param>
    /// <param name="firstCol"></param>
    /// <param name="lastCol"></param>
    /// <param name="stepCol"></param>
    public virtual void SetSlice(object value, int firstRow, int lastRow, int stepRow, 
                                 int firstCol, int lastCol, int stepCol) {      
      // Every position of the slice is queued with AccumulateValue and committed once. Storage is
      // therefore rebuilt in one ordered pass instead of having its offsets shifted for each new
      // cell, as Set does. Negative bounds count from the end, as in GetSliceDeep.
      int i;      
      int sizeRow;
      int rowVal;
      int sizeCol;      
      int colVal;      
      int k, l;

      int m = firstRow;
      if(firstRow < 0) {
        m = sizedim0 + firstRow;
      }

      int q = lastRow;
      if(lastRow < 0) {
        q = sizedim0 + lastRow;
      }

      i = firstCol;
      if(firstCol < 0) {
        i = sizedim1 + firstCol;
      }
      int j1;

      j1 = lastCol;
      if(lastCol < 0) {
        j1 = sizedim1 + lastCol;
      }
      Module1.CheckSliceArgs(m,q,stepRow,sizedim0,i,j1,stepCol,sizedim1);            

      sizeRow = (q - m)/stepRow + 1;
      sizeCol = (j1 - i)/stepCol + 1;
      rowVal = m;
      
      for(k = sizeRow; k > 0; k--) 
      {
        colVal = i;
        for(l = sizeCol; l > 0; l--) 
        {             
          AccumulateValue(rowVal,colVal,value);
          colVal += stepCol;
        }
        rowVal += stepRow;
      }     

      CommitValues();
    }

    /// <summary>
    /// SetSlice version for dense arrays.
    /// </summary>
    /// <param name="arrayToCopy"></param>
    /// <param name="firstRow"></param>
    /// <param name="lastRow"></param>
    /// <param name="stepRow"></param>
    /// <param name="firstCol"></param>
    /// <param name="lastCol"></param>
    /// <param name="stepCol"></param>
    public virtual void SetSlice(IArray<object> arrayToCopy, int firstRow, int lastRow, int stepRow, int firstCol, int lastCol, int stepCol) {      
      // The source must have exactly the slice's row and column counts, else ArgumentException.
      // Source element (n,p) goes to (j1 + n*stepRow, i1r + p*stepCol), and everything is
      // committed in one rebuild.
      int l,i2,i3,m,n,p;
      object obj;
      int j = sizedim0;
      int j1 = firstRow;
      if(firstRow < 0) {
        j1 = j + firstRow;
      }
      int k = j;
      int k1 = lastRow;
      if(lastRow < 0) {
        k1 = k + lastRow;
      }      
      
      int i1o = sizedim1;
      int i1d = i1o;
      int i1r = firstCol;
      if(firstCol < 0) {
        i1r = i1d + firstCol;
      }
      
      int i1v = i1o;
      int i1c = lastCol;
      if(lastCol < 0) {
        i1c = i1v + lastCol;
      }       

      Module1.CheckSliceArgs(j1,k1,stepRow,j,i1r,i1c,stepCol,this.sizedim1);      

      i3 = (k1 - j1)/stepRow + 1;
      m = (i1c - i1r)/stepCol + 1;              

      if(arrayToCopy.size0 != i3) {
        throw new ArgumentException(ArrayExceptStrings.rowSizeMismatch);                          
      }

      if(arrayToCopy.size1 != m) {
        throw new ArgumentException(ArrayExceptStrings.colSizeMismatch);                                  
      }

      l = j1;
      n = 0;
      if(i3 > 0) {
        do {
          i2 = i1r;
          p = 0;
          if(m > 0) {
            do {              
              obj = arrayToCopy[n,p];
              AccumulateValue(l,i2,obj);                        
              i2 = i2+stepCol;
              p++;
            } while(p < m);
          }
          l = l+stepRow;
          n++;
        } while(n < i3);
      }
      CommitValues();
    }

    /// <summary>
    /// SetSlice version for dense arrays.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="slices"></param>
    public virtual void SetSlice(object value, IList<ISlice> slices) {
      // Resolves the slice objects as GetSliceDeep(slices) does and forwards to the seven-argument
      // form.
      if((sizedim0 == 1) || (sizedim1 == 1)) {
        if(slices.Count != 1) {
          throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);          
        }
        ISlice firstDim = slices[0];    
        if(sizedim0 == 1) {
          SetSlice(value,0,0,1,firstDim.Start(size1),firstDim.Stop(size1),firstDim.Step());
        }
        else {
          SetSlice(value,firstDim.Start(size0),firstDim.Stop(size0),firstDim.Step(),0,0,1);
        }
      }
      else if(slices.Count == NumDim) {
        ISlice firstDim = slices[0];    
        ISlice secondDim = slices[1];    
        SetSlice(value,firstDim.Start(size0),firstDim.Stop(size0),firstDim.Step(), 
                 secondDim.Start(size1),secondDim.Stop(size1),secondDim.Step());    
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);                  
      }      

    }
    
    /// <summary>
    /// SetSlice version for dense arrays.
    /// </summary>
    /// <param name="arr"></param>
    /// <param name="slices"></param>
    public virtual void SetSlice(IArray<object> arr, IList<ISlice> slices) {
      if((sizedim0 == 1) || (sizedim1 == 1)) {
        if(slices.Count != 1) {
          throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);          
        }
        ISlice firstDim = slices[0];    
        if(sizedim0 == 1) {
          SetSlice(arr,0,0,1,firstDim.Start(size1),firstDim.Stop(size1),firstDim.Step());
        }
        else {
          SetSlice(arr,firstDim.Start(size0),firstDim.Stop(size0),firstDim.Step(),0,0,1);
        }
      }
      else if(slices.Count == NumDim) {
        ISlice firstDim = slices[0];    
        ISlice secondDim = slices[1];    
        SetSlice(arr,firstDim.Start(size0),firstDim.Stop(size0),firstDim.Step(), 
                 secondDim.Start(size1),secondDim.Stop(size1),secondDim.Step());    
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.indexCountMismatch);                  
      }
    }
    
    /// <summary>
    /// SetSlice version for dense arrays.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="firstRow"></param>
    /// <param name="lastRow"></param>
    /// <param name="firstCol"></param>
    /// <param name="lastCol"></param>
    public virtual void SetSlice(object value, int firstRow, int lastRow, int firstCol, int lastCol) {      
      SetSlice(value,firstRow,lastRow,1,firstCol,lastCol,1);
    }
    
    /// <summary>
    /// SetSlice version for dense arrays.
    /// </summary>
    /// <param name="arr"></param>
    /// <param name="firstRow"></param>
    /// <param name="lastRow"></param>
    /// <param name="firstCol"></param>
    /// <param name="lastCol"></param>
    public virtual void SetSlice(IArray<object> arr, int firstRow, int lastRow, int firstCol, int lastCol) {      
      SetSlice(arr,firstRow,lastRow,1,firstCol,lastCol,1);
    }

    /// <summary>
    /// SetSlice version for dense arrays.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="firstIndex"></param>
    /// <param name="lastIndex"></param>
    /// <param name="step"></param>
    public virtual void SetSlice(object value, int firstIndex, int lastIndex, int step) {    
      // Vector form: a column vector slices rows in column 0, and a row vector slices columns in
      // row 0.
      if((sizedim0 != 1) && (sizedim1 != 1)) {
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);                  
      }
      if(sizedim1 == 1) {
        SetSlice(value,firstIndex,lastIndex,step,0,0,1);
      }
      else {
        SetSlice(value,0,0,1,firstIndex,lastIndex,step);
      }
    }
    
    /// <summary>
    /// SetSlice version for dense arrays.
    /// </summary>
    /// <param name="arr"></param>
    /// <param name="firstIndex"></param>
    /// <param name="lastIndex"></param>
    /// <param name="step"></param>
    public virtual void SetSlice(IArray<object> arr, int firstIndex, int lastIndex, int step) {    
      if((sizedim0 != 1) && (sizedim1 != 1)) {
        throw new NotImplementedException(ArrayExceptStrings.supportedOnly1D);                          
      }
      if(sizedim1 == 1) {
        SetSlice(arr,firstIndex,lastIndex,step,0,0,1);
      }
      else {
        SetSlice(arr,0,0,1,firstIndex,lastIndex,step);
      }
    }
    
    /// <summary>
    /// SetSlice version for dense arrays.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="firstIndex"></param>
    /// <param name="lastIndex"></param>        
    public virtual void SetSlice(object value, int firstIndex, int lastIndex) {    
      SetSlice(value,firstIndex,lastIndex,1);
    }
    
    /// <summary>
    /// SetSlice version for dense arrays.
    /// </summary>
    /// <param name="arr"></param>
    /// <param name="firstIndex"></param>
    /// <param name="lastIndex"></param>
    public virtual void SetSlice(IArray<object> arr, int firstIndex, int lastIndex) {    
      SetSlice(arr,firstIndex,lastIndex,1);
    }
#endregion

#region Dense_Array_Specific_Methods
    /// <summary>
    /// Gets a dense version of a column in this array
    /// </summary>
    /// <param name="colidx">the index of the column</param>
    /// <returns></returns>
    public virtual IArray<object> GetCol(int colidx) {
      // The sparse column is extracted first and then expanded to dense.
      return GetColSparse(colidx).Densify();
    }

    /// <summary>
    /// Gets a dense version of a row in this array
    /// </summary>
    /// <param name="rowidx">the index of the row</param>
    /// <returns></returns>
    public virtual IArray<object> GetRow(int rowidx) {
      return GetRowSparse(rowidx).Densify();
    }

    /// <summary>
    /// GetCols
    /// </summary>
    /// <param name="colsToGet"></param>
    /// <returns></returns>
    public virtual IArray<object> GetCols(IList<int> colsToGet) {
      if((colsToGet.Count <= sizedim1) && (colsToGet.Count != 0)) {        
        {          
          return GetColsSparse(colsToGet).Densify();
        }
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.invalidSize);        
      }
    }

    /// <summary>
    /// GetRows
    /// </summary>
    /// <param name="rowsToGet"></param>
    /// <returns></returns>
    public virtual IArray<object> GetRows(IList<int> rowsToGet) {
      if((rowsToGet.Count <= sizedim0) && (rowsToGet.Count != 0)) {
        {          
          return GetRowsSparse(rowsToGet).Densify();
        }
      }
      else {
        throw new ArgumentException(ArrayExceptStrings.invalidSize);        
      }
    }
#endregion
            
    /// <summary>
    /// Flatten the contents of this sparse matrix into arr, which has to be pre-allocated.
    /// </summary>
    /// <param name="arr"></param>
    internal void Flatten(SparseArrayBase3 arr) { 
      // Writes each cell to row-major position sizedim1*row+col of arr through the insertor's
      // column-only Insert, so all cells land in arr's row 0; with 3 columns, cell (1,2) goes to
      // 5. Rows are walked in order with ascending columns, so positions ascend, which that Insert
      // needs. Disposal then sets arr's later offsets to its cell count.
      int j,i;      
      int[] indx;      
      SortedInsertor insertor = null;
      CheckDim();
      int index;
      int iNum;            
      try {
        insertor = new SortedInsertor(arr);                
        j = 0;
        if(sizedim0 > 0) {
          indx = rowBegin;
          do {
            i = indx[j];          
            if(i < indx[j+1]) {
              do {
                iNum = colIndx[i];
                index = sizedim1*j+iNum;
                insertor.Insert(index,val[i]);
                i++;
                indx = rowBegin;
              } while(i < indx[j+1]);
            }
            j++;
          } while(j < sizedim0);
        }
      }
      finally {
        insertor.Dispose();
      }
    }

    public virtual IArray<object> ToDenseArray() {
      return Densify();
    }

    /// <summary>
    /// The dense array of the same shape (NewDenseArray), with the stored cells written in.
    /// </summary>
    public virtual IArray<object> Densify() {
      return ArrayHelpers.Densify(NewDenseArray(sizedim0, sizedim1), sizedim0, rowBegin, colIndx, val, true);
    }

    /// <summary>
    /// Make a light copy of array, which copies the fields.
    /// </summary>
    /// <returns></returns>
    public virtual IArray<object> CopyShallow() {
      // The copy shares val, colIndx and rowBegin with this array, so a write through either one
      // is seen by both until Deepen is called on one of them. Other inherited state, such as
      // queued accumulated values, is not carried over.
      SparseMatrix2 retObj;      
      retObj = new SparseMatrix2();      
      retObj.sizedim0 = sizedim0;
      retObj.sizedim1 = sizedim1;
      retObj.val = val;
      retObj.colIndx = colIndx;                
      retObj.rowBegin = rowBegin;                
      return retObj;
    }

    /// <summary>
    /// Copying with the constructor that makes a deep copy.
    /// </summary>
    /// <returns></returns>
    public virtual IArray<object> CopyDeep() {      
      return new SparseMatrix2(this);      
    }

    /// <summary>
    /// Make the underlying data for this object deep.  Imagine that after a light copy is made, 
    /// either the old copy or the new object is going to be changed extensively, and you don't 
    /// want the other to be affected.
    /// </summary>
    public virtual void Deepen() {
      // Gives this object its own copies of the values, columns and offsets, which ends any
      // sharing set up by CopyShallow. The other object keeps the previous ones.
      int nNumElems = val.Count;           
      int[] newIndPtr, obIndPtr;
      IndexBuffer newColIndx;
      List<object> newLocalVal = new List<object>(val);
      newColIndx = new IndexBuffer(colIndx);      
      obIndPtr = rowBegin;
      newIndPtr = new int[obIndPtr.Length];
      obIndPtr.CopyTo(newIndPtr,0);
      val = newLocalVal;
      colIndx = newColIndx;      
      rowBegin = newIndPtr;
    }

    /// <summary>
    /// Deeply transposes this sparse matrix.    
    /// </summary>
    /// <returns></returns>
    public virtual IArray<object> TransposeDeep() {
      // Counting transpose. placeCounter first counts the cells per column; the running sums
      // become the result's rowBegin, and placeCounter then holds the next free slot of each
      // result row. Source rows are walked in order, so each result row receives ascending
      // columns. With cells in columns 1, 0 and 1 out of 2, the counts [1,2] give result offsets
      // [0,1,3].
      SparseMatrix2 ret;      
      int nRows,j;                               
      int[] indx;
      int k1, m;
      int[] placeCounter = new int[sizedim1];
      int size = CountCells;      
      ret = new SparseMatrix2(sizedim1, sizedim0, size);                      
       
      for(j = 0; j < size; j++) {
        // Placeholders so that slots can be written out of order; each one is overwritten below.
        ret.colIndx.Add(0);        
        ret.val.Add(0);
        placeCounter[colIndx[j]]++;
      }

      m = 0;      
      k1 = 0;
      if(sizedim1 > 0) {
        do {
          ret.rowBegin[k1] = m;
          m += placeCounter[k1];
          placeCounter[k1] = ret.rowBegin[k1];
          k1++;
        } while(k1 < sizedim1);
      }
      ret.rowBegin[sizedim1] = m;      
      
      nRows = 0;
      if(sizedim0 > 0) {
        indx = rowBegin;
        do {          
          j = indx[nRows];
          if(j < indx[nRows+1]) {
            do {              
              int p,temp;                            
              p = placeCounter[colIndx[j]];
              temp = p;
              placeCounter[colIndx[j]] = p+1;
              ret.colIndx[temp] = nRows;
              ret.val[temp] = val[j];
              j++;
              indx = rowBegin;
            } while(j < indx[nRows+1]);          
          }
          nRows++;
        } while(nRows < sizedim0);
      }
      return ret;
    }

    /// <summary>
    /// Version of transpose that returns a transposed copy.
    /// </summary>
    public virtual IArray<object> T {
      // Always returns a new deep transpose; Transpose itself throws.
      get {
        return TransposeDeep();
      }
    }


    /// <summary>
    /// Version of transpose that returns a light reference to the transposed array.
    /// For sparse arrays, transpose is transpose deep
    /// </summary>
    /// <returns></returns>
    public virtual IArray<object> Transpose() {      
      throw new NotImplementedException(ArrayExceptStrings.supportedOnlyDense);                        
    }

    /// <summary>
    /// Accessor to the diagonal of this array.
    /// </summary>
    public virtual IArray<object> Diagonal {
      // Returns a min(rows, columns) by 1 array whose cell j is Get(j, j), so positions without a
      // stored diagonal cell come back as cells holding null. An array with a zero dimension
      // yields a 0 by 0 result.
      get {        
        int cellCount;
        int j, dim0, dim1;
        SortedInsertor insertor = null;

        if(sizedim0 != 0 && sizedim1 != 0) {
          CheckDim();
        
          dim0 = sizedim0;
          dim1 = sizedim1;
          cellCount = (dim0 < dim1) ? dim0 : dim1;      
         
          SparseMatrix2 retval = new SparseMatrix2(cellCount,1);
          try {
            insertor = new SortedInsertor(retval);
            for(j = 0; j < cellCount; j++) {             
              insertor.Insert(j,0,Get(j,j));                                
            }
          }
          finally {            
            insertor.Dispose();
          }

          return retval;
        }
        else {
          // Return empty vector if existing vector is empty
          return new SparseMatrix2(0,0);
        }
      }
      // value must be a vector of length min(rows, columns). Each element is written to (j, j) by
      // the same logic as Set, repeated inline. The local val hides the field, which is why the
      // field is reached through this.val.
      set {        
        int[] indx;
        int nIndx;
        int curCol, k;
        object val;
        CheckDim();

        int j, dim, dim1;
        int dim2 = sizedim0;
        int dim3 = sizedim1;
        dim = (dim2 < dim3) ? dim2 : dim3;
        
        if((value.size0 == 1 || value.size1 == 1) && value.Length == dim) {
          for(j = 0; j < dim; j++) {          
            val = value[j];
            
            indx = rowBegin;
            curCol = indx[j];
            nIndx = colIndx.BinarySearch(curCol , indx[j+1] - curCol, j, null);         
            
            if(nIndx >= 0) {
              this.val[nIndx] = val;
            }           
            else if(val != null) {                  
              k = ~nIndx;
              this.val.Insert(k,val);
              colIndx.Insert(k,j);              
              for(dim1 = j+1; dim1 <= sizedim0; dim1++) {
                indx = rowBegin;
                indx[dim1] = indx[dim1] + 1;
              }                          
            }          
          }
        }
        else {
          throw new ArgumentException(ArrayExceptStrings.diagonalMismatch);                  
        }
      }
    }

    /// <summary>
    /// Converts the sparse array into a 2D multidimensional .NET array.
    /// Note that this makes a deep copy, thus the .NET multidimensional
    /// array is independent of the original sparse array.  Changes to
    /// one will not be reflected in the other.
    /// In addition, it allocates memory.
    /// For best performance, use ToFlatSystemArray to return a flat 1D version of your array
    /// </summary>
    /// <returns>A .NET multidimensional array containing the array elements.</returns>
    public virtual object[,] ToSystemArray() {         
      // Positions with no stored cell stay null in the new array.
      CheckDim();      
      
      int j, i;
      int[] indx;
      object[,] ret;
      ret = new object[sizedim0,sizedim1];      
      
      if(sizedim0 > 0) {
        indx = rowBegin;
        for(j = 0; j < sizedim0; j++) {
          i = indx[j];
          if(i < indx[j+1]) {
            do {
              int nBtom = colIndx[i];              
              ret[j,nBtom] = val[i];                
              i++;
              indx = rowBegin;
            } while(i < indx[j+1]);
          }
        }        
      }            
      return(ret);
    }

    /// <summary>
    /// Converts the sparse array into a 1D .NET array in a row-major format.
    /// Note that this makes a deep copy, thus the .NET
    /// array is independent of the original sparse array.  Changes to
    /// one will not be reflected in the other.    
    /// It also allocates memory.
    /// </summary>
    /// <returns>A .NET array containing the array elements.</returns>
    public virtual object[] ToFlatSystemArray() {         
      // Cell (r, c) goes to slot r*sizedim1 + c; with 4 columns, (2,1) lands at 9.
      CheckDim();            
      
      int j, i;
      int nRowSizedimCol;            
      int[] indx;
      object[] ret;      
      int k = sizedim0;
      ret = new object[sizedim1*k];      
      
      if(k > 0) {
        indx = rowBegin;
        for(j = 0; j < k; j++) {
          nRowSizedimCol = sizedim1*j;
          i = indx[j];
          if(i < indx[j+1]) {
            do {
              int nIndx = colIndx[i] + nRowSizedimCol;
              ret[nIndx] = val[i];                
              i++;
              indx = rowBegin;
            } while(i < indx[j+1]);
          }
        }        
      }            
      return ret;
    }

    /// <summary>
    /// Returns a vector version of this array, unravelled row by row.
    /// </summary>
    /// <returns></returns>
    public virtual IArray<object> ToVector() {         
      // Creates a 1 by rows*columns vector and fills it through Flatten in row-major order.
      var ret = new SparseMatrix2(1,(sizedim1 * sizedim0));
      Flatten(ret);
      return ret;      
    }  

    /// <summary>
    /// With fDisposing true, the index storage is released before the base class, and the finally
    /// block makes base.Dispose run even if that release throws. The false path only forwards to
    /// the base.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]    
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
      // Dispose managed object only here: 
      if (fDisposing) {
        try {
          DisposeIndices();
        }          
        finally {
          base.Dispose(true);            
        }         
      }
      else {
        try {          
        } 
        finally {          
          base.Dispose(false);
        }   
      }
    }

    /// <summary>
    /// Inserts values into a sparse matrix in sorted order.  If one value lies before another in row ordering,
    /// it also lies before in terms of the underlying array indexer.  
    /// Example:
    /// SortedInsertor si = new SortedInsertor(sparseobj);
    /// si.Insert(0,0,2);
    /// si.Insert(0,3,4);
    /// si.Insert(1,2,5);
    /// </summary>        
    protected class SortedInsertor : IDisposable {
      /// <summary>
      /// The target array and the row currently being filled; curCol is the highest column seen so
      /// far and is used only by TestAndInsert.
      /// </summary>
      private SparseArrayBase3 curArray;
      private int curCol;
      private int curRow;

      /// <summary>
      /// Constructor of SortedInserter - it sets the array
      /// </summary>
      /// <param name="arr">The sparse array to sorted-insert elements into.</param>
      public SortedInsertor(SparseArrayBase3 arr) {
        // Starts at row 0 and sets rowBegin[0] to 0. Inserts append after whatever cells the
        // storage already holds.
        curArray = arr;
        curCol = 0;
        curRow = 0;  
        arr.rowBegin[0] = 0;               
      }

      /// <summary>
      /// Sets the offsets of all remaining rows to the end of the storage.
      /// </summary>
      private void Finalization() {
        // Rows after the last one opened get the final cell count as their start, so they read as
        // empty. With 4 rows and curRow 1, rowBegin[2] through rowBegin[4] all become CountCells.
        int i = curArray.CountCells;        
        for(int j = curRow+1; j <= curArray.size0; j++) {
          curArray.rowBegin[j] = i;
        }
      }

      /// <summary>
      /// Insert a value at a column in the current row.  Use with caution.
      /// </summary>
      /// <param name="j"></param>
      /// <param name="v"></param>
      public void Insert(int j, object v) {
         // Appends to the current row without touching rowBegin or checking order; Flatten uses it
         // to put every cell in one row.
         curArray.val.Add(v);         
         curArray.colIndx.Add(j);         
      }

      /// <summary>
      /// Insert a value at a certain row and column.
      /// </summary>
      /// <param name="i"></param>
      /// <param name="j"></param>
      /// <param name="v"></param>
      public void Insert(int i, int j, object v) {
        // Opening a later row sets the start of every row from curRow+1 to i to the current count,
        // so skipped rows become empty: at curRow 0 with 3 cells, Insert(3, ...) sets
        // rowBegin[1..3] to 3. A row lower than curRow is not rejected; the cell simply joins the
        // current row, so callers must supply ascending rows and, within a row, ascending columns.
        if(i > curRow) {            
          int k = curArray.CountCells;          
          for(int i1 = curRow+1; i1 <= i; i1++) {
            curArray.rowBegin[i1] = k;
          }
          curRow = i;
        }
        curArray.val.Add(v);
        curArray.colIndx.Add(j);         
      }

      /// <summary>
      /// Perform an insert with error checks to ensure that the order is sorted.
      /// If the order is not sorted, throws ArgumentException.
      /// </summary>
      /// <param name="j"></param>
      /// <param name="v"></param>
      public void TestAndInsert(int j, object v) {                        
        // A column equal to the previous one is accepted, so only a decrease throws; curCol starts
        // at 0.
        int curColOld = curCol;
        if(j > curColOld) {          
          curCol = j;
        }
        else if(j < curColOld) {
          throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
        }
        curArray.val.Add(v);
        curArray.colIndx.Add(j);         
      }

      /// <summary>
      /// Perform an insert with error checks to ensure that the order is sorted.
      /// If the order is not sorted, throws ArgumentException.
      /// </summary>
      /// <param name="i"></param>
      /// <param name="j"></param>
      /// <param name="v"></param>
      public void TestAndInsert(int i, int j, object v) {                
        // Same row bookkeeping as Insert, but a lower row throws ArgumentException, and a new row
        // resets curCol so its columns can start from 0 again.
        int curRowOld = curRow;        
        if(i > curRowOld) {
          int c = curArray.CountCells;
          for(int i1 = curRow+1; i1 <= i; i1++) {
            curArray.rowBegin[i1] = c;
          }
          curRow = i;
          curCol = 0;
        }
        else if(i < curRowOld) {                                 
          throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
        }

        int curColOld = curCol;
        if(j > curColOld) {          
          curCol = j;
        }
        else if(j < curColOld) {
          throw new ArgumentException(ArrayExceptStrings.unsortedIndexSparse);
        }
        
        curArray.val.Add(v);
        curArray.colIndx.Add(j);         
      }

      /// <summary>
      /// Dispose
      /// </summary>
      /// <param name="fDisposing"></param>
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
        if (fDisposing) {          
          // Disposing is what writes the trailing offsets; an insertor that is never disposed
          // leaves them unchanged.
          this.Finalization();
        }
      }

      /// <summary>
      /// Dispose when we're done
      /// </summary>
      public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
      }
    }

    /// <summary>
    /// Generic Column enumerator.  Only returns non-zero elements in the sparse array.
    /// </summary>
    protected class SparseArrayColumnEnumerator : IEnumerator<ArrayEntry<object>>,IEnumerable<ArrayEntry<object>>  {
      private SparseArrayBase3 sparseArray;
      private int row;
      private int col;
      private int indx;

      /// <summary>
      /// Constructor of an enumerator from the sparse array.
      /// </summary>
      /// <param name="sa"></param>
      public SparseArrayColumnEnumerator(int colIndex, SparseArrayBase3 sa) {
        sparseArray = sa;
        row = -1;
        col = colIndex;
      }

      object IEnumerator.Current {
        get {          
          return Current;
        }
      }

      /// <summary>
      /// Get the current element out
      /// </summary>
      public virtual ArrayEntry<object> Current {
        get {                    
          return new ArrayEntry<object>(row,col,sparseArray.val[indx]);
        }
      }

      /// <summary>
      /// Resets the underlying indices to -1
      /// </summary>
      public virtual void Reset() {
        row = -1;        
      }

      /// <summary>
      /// Enumerator with MoveNext.
      /// </summary>
      /// <returns></returns>
      public virtual bool MoveNext() {
        // Each call binary-searches the column in the following rows until a row stores it, so a
        // full pass costs one search per row. Reset puts row back to -1, and Current reads the
        // slot found by the last search.
        int nextRow,curRow;        
        int startNum;        
        int[] indx0;                        
        
        indx = -1;        
        curRow = row;        
        do
        {
          row = curRow + 1;          
          curRow = row;          
          if(curRow >= sparseArray.size0) {
            return false;
          }          
          startNum = (indx0 = sparseArray.rowBegin)[curRow];                       
          nextRow = sparseArray.colIndx.BinarySearch(startNum , indx0[curRow+1] - startNum,col,null);
          indx = nextRow;          
        } while(indx < 0);        
        return nextRow >= 0;
      }    

      /// <summary>
      /// Enumerators return themselves as an enumerable
      /// </summary>
      /// <returns></returns>
      public virtual IEnumerator GetEnumeratorObject() {
        return this;
      }

      /// <summary>
      /// Enumerator with getenumerator
      /// </summary>
      /// <returns></returns>
      IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumeratorObject();        
      }
      
      /// <summary>
      /// Get the enumerator
      /// </summary>
      /// <returns></returns>
      public virtual IEnumerator<ArrayEntry<object>> GetEnumerator() {        
        return this;
      }

      /// <summary>
      /// Dispose of the array
      /// </summary>
      /// <param name="fDisposing"></param>
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
      }

      /// <summary>
      /// Dispose after we're done
      /// </summary>
      public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
      }
    }

    /// <summary>
    /// Generic row  enumerator.  Only returns non-zero elements in the sparse array.
    /// </summary>
    protected class SparseArrayRowEnumerator : IEnumerator<ArrayEntry<object>>,IEnumerable<ArrayEntry<object>>  {
      private SparseArrayBase3 sparseArray;
      private int row;
      private int indx;
      
      private ArrayEntry<object> GetCurrent() {
        return new ArrayEntry<object>(row,sparseArray.colIndx[indx],sparseArray.val[indx]);
      }

      /// <summary>
      /// Constructor of the enumerator from a sparse array
      /// </summary>
      /// <param name="sa"></param>
      public SparseArrayRowEnumerator(int rowIndex, SparseArrayBase3 sa) {        
        sparseArray = sa;
        row = rowIndex;
        // indx starts one slot before the row's first cell, so the first MoveNext lands on it;
        // MoveNext pre-increments and stops at the row's end offset.
        indx = sa.rowBegin[rowIndex]-1;
      }

      object IEnumerator.Current {
        get {          
          return GetCurrent();
        }
      }

      /// <summary>
      /// Get the current pair
      /// </summary>
      public virtual ArrayEntry<object> Current {
        get {                    
          return GetCurrent();
        }
      }

      /// <summary>
      /// Reset to the first element
      /// </summary>
      public virtual void Reset() {
        indx = sparseArray.rowBegin[row]-1;
      }

      /// <summary>
      /// Enumerator with MoveNext.
      /// </summary>
      /// <returns></returns>
      public virtual bool MoveNext() {
        return ++indx < sparseArray.rowBegin[row+1];
      }    

      /// <summary>
      /// Enumerator
      /// </summary>
      /// <returns></returns>
      public virtual IEnumerator GetEnumeratorObj() {
        return this;
      }

      /// <summary>
      /// Enumerator
      /// </summary>
      /// <returns></returns>
      IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumeratorObj();        
      }
      
      /// <summary>
      /// GetEnumerator
      /// </summary>
      /// <returns></returns>
      public virtual IEnumerator<ArrayEntry<object>> GetEnumerator() {        
        return this;
      }

      /// <summary>
      /// Dispose
      /// </summary>
      /// <param name="fDisposing"></param>
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
      }

      /// <summary>
      /// Dispose when we're done
      /// </summary>
      public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
      }
    }

    /// <summary>
    /// SparseArrayEnumerator which enumerates over all values in the sparserows, including zero values
    /// </summary>
    protected class SparseArrayEnumerator : IEnumerator<object>{ 
      private int iCurRow;
      private int iCurCol;
      private SparseArrayBase3 curArray;

      /// <summary>
      /// Constructor of SparseArrayEnumerator
      /// </summary>
      /// <param name="arr"></param>
      public SparseArrayEnumerator(SparseArrayBase3 arr) {
        curArray = arr;
        iCurRow = -1;
        iCurCol = -1;        
      }

      /// <summary>
      /// Reset
      /// </summary>
      public virtual void Reset() {
        iCurRow = -1;
        iCurCol = -1;
      }

      /// <summary>
      /// Enumerator
      /// </summary>
      /// <returns></returns>
      public virtual bool MoveNext() {
        int j1,k;

        // (-1,-1) means not yet started. Positions then advance row-major through every position
        // of the shape, so a 2 by 3 array yields (0,0), (0,1), (0,2), (1,0) and so on, and Current
        // returns null for unstored cells.
        if(iCurRow == -1 && iCurCol == -1) {
          iCurRow = 0;
          iCurCol = 0;          
        }
        else {
          k = iCurCol;
          j1 = curArray.size1;
          if(k == (j1 - 1)) {
            iCurRow = iCurRow + 1;
            iCurCol = 0;            
          }
          else {
            iCurCol = (k + 1);             
          }
            
        }
        
        return iCurRow < curArray.size0;        
      }

      /// <summary>
      /// Current
      /// </summary>
      public virtual object Current {
        get {                    
          return curArray.Get(iCurRow,iCurCol);
        }
      }

      object IEnumerator.Current {
        get {                    
          return curArray.Get(iCurRow,iCurCol);
        }
      }

      /// <summary>
      /// Dispose
      /// </summary>
      /// <param name="fDisposing"></param>
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
      }

      /// <summary>
      /// Dispose when we're done enumerating
      /// </summary>
      public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
      }
    }

       /// <summary>
      /// RowEnumerator which enumerates over all rows of the array
      /// </summary>
      protected class RowEnumerator : IEnumerator<IArray<object>>, IEnumerable<IArray<object>> { 
        private int maxCol;
        private int iCurRow;
        private IArray<object> curArray;

        /// <summary>
        /// Constructor of RowEnumerator
        /// </summary>
        /// <param name="arr"></param>
        public RowEnumerator(IArray<object> arr) {                 
          curArray = arr;
          // maxCol is taken from size1 once, at construction.
          maxCol = arr.size1 - 1;
          iCurRow = -1;        
        }

        /// <summary>
        /// Reset
        /// </summary>
        public virtual void Reset() {          
          iCurRow = -1;          
        }

        /// <summary>
        /// Enumerator
        /// </summary>
        /// <returns></returns>
        public virtual bool MoveNext() {                
          iCurRow = iCurRow + 1;
          return iCurRow < curArray.size0;        
        }

        object IEnumerator.Current {
          get {                    
            int i = iCurRow;          
            // Builds a new deep slice of the whole row on each read, so reading Current twice
            // makes two copies.
            return curArray.GetSliceDeep(i,i,0,maxCol);          
          }
        }  

        /// <summary>
        /// Current
        /// </summary>
        public virtual IArray<object> Current {
          get {                    
            int i = iCurRow;
            return curArray.GetSliceDeep(i,i,0,maxCol);          
          }
        }

        /// <summary>
        /// Enumerator
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator GetEnumeratorObj() {
          return this;        
        }

        /// <summary>
        /// Get enumerator
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator() {
          return GetEnumeratorObj();        
        }
      
        /// <summary>
        /// GetEnumerator
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator<IArray<object>> GetEnumerator() {        
          return this;          
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="fDisposing"></param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
        }

        /// <summary>
        /// Dispose when we're done enumerating
        /// </summary>
        public void Dispose() {
          Dispose(true);
          GC.SuppressFinalize(this);
        }
      }

   /// <summary>
      /// ColEnumerator which enumerates over all columns of the array
      /// </summary>
      protected class ColEnumerator : IEnumerator<IArray<object>>, IEnumerable<IArray<object>> { 
        private int maxRow;
        private int iCurCol;
        private IArray<object> curArray;

        /// <summary>
        /// Constructor of ColEnumerator
        /// </summary>
        /// <param name="arr"></param>
        public ColEnumerator(IArray<object> arr) {        
          curArray = arr;
          maxRow = arr.size0 - 1;
          iCurCol = -1;
        }

        /// <summary>
        /// Reset
        /// </summary>
        public virtual void Reset() {
          iCurCol = -1;          
        }

        /// <summary>
        /// Enumerator
        /// </summary>
        /// <returns></returns>
        public virtual bool MoveNext() {                
          iCurCol = iCurCol + 1;
          return iCurCol < curArray.size1;      
        }
        
        object IEnumerator.Current {
          get {                               
            int j = iCurCol;
            // Builds a new deep slice of the whole column on each read, covering rows 0 through
            // maxRow.
            return curArray.GetSliceDeep(0,maxRow,j,j);
          }
        }

        /// <summary>
        /// Current
        /// </summary>
        public virtual IArray<object> Current {
          get {                   
            int j = iCurCol; 
            return curArray.GetSliceDeep(0,maxRow,j,j);                    
          }
        }

        /// <summary>
        /// Enumerator
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator GetEnumeratorObj() {
          return this;        
        }

        /// <summary>
        /// Enumerator
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator() {
          return GetEnumeratorObj();        
        }
      
        /// <summary>
        /// GetEnumerator
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator<IArray<object>> GetEnumerator() {        
          return this;                  
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="fDisposing">true if disposing</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
        }

        /// <summary>
        /// Dispose when we're done with the enumerators
        /// </summary>
        public void Dispose() {
          Dispose(true);
          GC.SuppressFinalize(this);
        }
      }
   

    /// <summary>
    /// A generic enumerator over only non-zero sparse indices.
    /// </summary>
    protected class SparseArrayElementEnumerator : IEnumerator<ArrayEntry<object>>,IEnumerable<ArrayEntry<object>>  {
      private SparseArrayBase3 sparseArray;
      private int row;
      private int indx;
      
      private ArrayEntry<object> GetCurrent() {
        return new ArrayEntry<object>(row,sparseArray.colIndx[indx],sparseArray.val[indx]);
      }

      /// <summary>
      /// Constructor of the enumerator from a sparse array
      /// </summary>
      /// <param name="sa"></param>
      public SparseArrayElementEnumerator(SparseArrayBase3 sa) {
        sparseArray = sa;        
        indx = -1;
        row = 0;
      }

      object IEnumerator.Current {
        get {          
          return GetCurrent();
        }
      }

      /// <summary>
      /// Get the current element as a pair
      /// </summary>
      public virtual ArrayEntry<object> Current {
        get {                    
          return GetCurrent();
        }
      }

      /// <summary>
      /// Reset back to the first element
      /// </summary>
      public virtual void Reset() {
        // Returns to slot -1 in row 0, the same state the constructor sets.
        indx = -1;
        row = 0;
        
      }

      /// <summary>
      /// Enumerator with MoveNext.
      /// </summary>
      /// <returns></returns>
      public virtual bool MoveNext() {
        int curRow,curInd;
        SparseArrayBase3 temp;
        // Steps through storage slots in order and moves row forward while the current row ends at
        // or before indx, which skips empty rows. With offsets [0,0,2], slot 0 is reported in row
        // 1.
        indx = indx+1;        
        curInd = indx;
        if(curInd >= sparseArray.CountCells) {          
          return false;
        }
        curRow = row;
        temp = sparseArray;
        
        if(temp.rowBegin[curRow+1] <= curInd) {
          int j; 
          j = curRow;
          do
          {
            j = j + 1;            
            row = j;            
          } while(sparseArray.rowBegin[row + 1] <= indx);
        }
         
        return row < temp.size0;                        
      }    

      /// <summary>
      /// Enumerator
      /// </summary>
      /// <returns></returns>
      public virtual IEnumerator GetEnumeratorObj() {
        return this;
      }

      /// <summary>
      /// GetEnumerator
      /// </summary>
      /// <returns></returns>
      IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumeratorObj();        
      }
      
      /// <summary>
      /// GetEnumerator
      /// </summary>
      /// <returns></returns>
      public virtual IEnumerator<ArrayEntry<object>> GetEnumerator() {        
        return this;
      }

      /// <summary>
      /// Dispose
      /// </summary>
      /// <param name="fDisposing"></param>
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing) {
      }

      /// <summary>
      /// Dispose when we're done
      /// </summary>
      public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
      }
    }
  }

}
