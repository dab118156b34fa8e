using System.Collections.Generic;
using System.Windows.Forms;

namespace SeldaNia.Classes
{
    /// <summary>
    /// A DataGridView that remembers the rows the user deletes. Each row is queued in DeletedRows
    /// while UserDeletingRow is handled, which is before the grid removes it and raises
    /// RowsRemoved, so a RowsRemoved handler can drain the queue and see which rows went (the
    /// RowsRemoved arguments only carry indexes). Rows removed by code are not queued.
    /// </summary>
    public class DataGridViewHistory : DataGridView
    {
        private readonly Queue<DataGridViewRow> myDeletedRows;

        public DataGridViewHistory()
            : base()
        {
            myDeletedRows = new Queue<DataGridViewRow>();
        }

        /// <summary>
        /// Rows deleted by the user, oldest first; the owner dequeues them.
        /// </summary>
        public Queue<DataGridViewRow> DeletedRows
        {
            get { return myDeletedRows; }
        }

        /// <summary>
        /// The UserDeletingRow handlers run first; a row is queued only if none of them cancelled
        /// the delete.
        /// </summary>
        protected override void OnUserDeletingRow(DataGridViewRowCancelEventArgs e)
        {
            base.OnUserDeletingRow(e);

            if (!e.Cancel && e.Row != null)
            {
                myDeletedRows.Enqueue(e.Row);
            }
        }
    }
}
