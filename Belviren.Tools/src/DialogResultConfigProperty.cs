/*
 * Stores a DialogResult registry setting as its integer value in a DWord and casts it back on
 * read, defaulting to DialogResult.None. An integer that matches no DialogResult member is cast
 * without error and comes back as an unnamed enum value.
 */
using Microsoft.Win32;
using System.Windows.Forms;

namespace Belviren.Tools
{
	public class DialogResultConfigProperty : ConfigProperty<DialogResult, int>
	{
		public DialogResultConfigProperty(string keyPath, string keyPathPolicy, string propertyName, DialogResult defaultValue = DialogResult.None)
			: base(keyPath, keyPathPolicy, propertyName, defaultValue, RegistryValueKind.DWord) { }

		protected override DialogResult ConvertFromStorage(int value)
		{
			return (DialogResult)value;
		}

		protected override int ConvertToStorage(DialogResult value)
		{
			return (int)value;
		}
	}
}
