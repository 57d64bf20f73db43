/*
 * Holds table data as a list of column descriptions plus an observable collection of rows, each
 * row an object array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Zaltetec.Monitoring.View.Controls
{
   public class DataMatrix : IEnumerable
   {
      List<MatrixColumn> columns;
      public List<MatrixColumn> Columns
      {
         get { return columns; }
         set { columns = value; }
      }

      ObservableCollection<object[]> rows;
      public ObservableCollection<object[]> Rows
      {
         get { return rows; }
         set { rows = value; }
      }

      /// <summary>
      /// Hands out an enumerator over an array copy of Rows taken at the start, so a running loop
      /// never sees rows added later; Rows must be set before enumerating.
      /// </summary>
      IEnumerator IEnumerable.GetEnumerator()
      {
         return new GenericEnumerator(Rows.ToArray());
      }
   }
}
