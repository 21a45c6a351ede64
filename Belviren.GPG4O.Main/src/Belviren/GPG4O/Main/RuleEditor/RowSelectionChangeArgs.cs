/*
 * Carries the row index a selection is moving to; handlers can set Cancel to stop the change.
 */
using System.ComponentModel;

namespace Belviren.GPG4O.Main.RuleEditor
{
	public class RowSelectionChangeArgs : CancelEventArgs
	{
        private readonly int text;

        public RowSelectionChangeArgs(int newSelectedRow)
		{
            this.text = newSelectedRow;
		}

        public int Text => this.text;
    }
}
