/*
 * Signals missing or malformed Outlook settings, registry data or process information.
 */
using System;

namespace Belviren.Tools
{
    public class OutlookSettingsException : Exception
    {
        public OutlookSettingsException(string message)
            : base(message)
        { }
    }
}
