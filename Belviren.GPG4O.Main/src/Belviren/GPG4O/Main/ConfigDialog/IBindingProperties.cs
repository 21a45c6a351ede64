/*
 * Values a settings page exposes for binding: an editable title and description, and an error
 * image that can only be read.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Belviren.GPG4O.Main.ConfigDialog
{
	public interface IBindingProperties
	{
		string Title
		{
			get;
			set;
		}

		string Description
		{
			get;
			set;
		}

		Image ErrorImg { get; }
	}
}
