using System;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.GUI;

namespace Belviren.KeyManagement
{
    /// <summary>
    /// Delegate to check if timeout arrived
    /// </summary>
    /// <returns> true = timeout arrived </returns>
    public delegate bool CheckTimeOutDelegate();

    /// <summary>
    /// Interface for the gui
    /// </summary>
    public interface IGuiKeyMgmt
    {
        /// <summary> Gets column configuration states for key management grid. </summary>
        ColumnSettingsConfigProperty KeyManagementColumnState { get; }
    }
}
