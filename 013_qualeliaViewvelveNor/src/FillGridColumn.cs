/*
 * Marks a grid column that takes up the leftover width. Setting the flag to true widens this
 * column by one and best-fits the other plain columns. It also clears the flag on any other such
 * column, and setting the flag to false best-fits this column. While the column is loading or has
 * no View, only the value is stored and the layout is deferred.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;

namespace qualelia.View.velveNor
{
    internal class FillGridColumn : GridColumn
    {
        private bool fillEmptySpace;
        private bool layoutPending;

        public FillGridColumn()
        { }

        protected virtual void SetFillEmptySpace(bool value)
        {
            fillEmptySpace = value;
            if (IsLoading || View == null)
            {
                // A later set of the same value passes the guard in FillEmptySpace and applies the
                // deferred layout.
                layoutPending = true;
                return;
            }
            layoutPending = false;
            if (fillEmptySpace)
            {
                Width = Width + 1;
                for (int i = 0; i < View.Columns.Count; i++)
                {
                    if (View.Columns[i] == this) continue;
                    FillGridColumn col = View.Columns[i] as FillGridColumn;
                    if (col == null)
                    {
                        View.Columns[i].BestFit();
                        continue;
                    }
                    if (!col.FillEmptySpace) continue;
                    // This recurses into that column's SetFillEmptySpace with false, which
                    // best-fits it.
                    col.FillEmptySpace = false;
                }
            }
            else
                BestFit();
        }

        public bool FillEmptySpace
        {
            get { return fillEmptySpace; }
            set
            {
                if (fillEmptySpace == value && !layoutPending) return;
                SetFillEmptySpace(value);
            }
        }
    }
}
