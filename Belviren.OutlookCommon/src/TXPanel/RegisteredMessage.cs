/*
 * Wraps a window message ID registered by name. The ID is fetched once in the constructor, and
 * registering the same name elsewhere yields the same ID. The implicit int conversion lets the
 * object be compared with incoming message numbers, and PostMessage sends it to a window, skipping
 * a zero handle.
 */
using System;
using Belviren.Tools;

namespace Belviren.OutlookCommon.TXPanel
{
    public class RegisteredMessage
    {
        private int m_iMessageId;
        private string m_strName = string.Empty;

        public RegisteredMessage(string MessageName)
        {
            m_strName = MessageName;
            m_iMessageId = (int)GupWinAPI.RegisterWindowMessage(m_strName);
        }

        public override string ToString()
        {
            return m_strName;
        }

        public string Name
        {
            get
            {
                return m_strName;
            }
        }

        public static implicit operator int(RegisteredMessage message)
        {
            return message.m_iMessageId;
        }

        public void PostMessage(IntPtr hWnd, IntPtr wParam, IntPtr lParam)
        {
            if (hWnd != IntPtr.Zero)
            {
                GupWinAPI.PostMessage(hWnd, (uint)m_iMessageId, wParam, lParam);
            }
        }
    }
}
