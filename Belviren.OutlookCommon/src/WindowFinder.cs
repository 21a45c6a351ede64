/*
 * Locates specific Outlook windows by walking the Win32 window tree from a starting handle;
 * callers in this code pass HWndMain. Find maps each EWindow value to a search: a direct
 * FindWindowEx lookup, a FindOutlookChild scan on class substring, text substring and control ID,
 * or a chain that first resolves another EWindow and then searches inside its result. Both methods
 * return IntPtr.Zero when nothing is found, and Find logs every lookup with the handle it
 * produced.
 */
using Belviren.OutlookCommon.Properties;
using Belviren.Tools;
using Belviren.Tools.Logging;
using System;

namespace Belviren.OutlookCommon
{
    public class WindowFinder
    {
        public enum EWindow
        {
            TopDock = 1,
            CustomTaskPane = 2,
            TopRibbon = 3,
            FolderPane = 4,
            SearchMails = 10,
            MailList = 11,
            MailReadingArea = 12,
            MailReadingAreaFirstChild = 13,
            MailReadingAreaSecondChild = 14,
            MailReadingDialog = 15,
            MailReadingSeparator = 16,
            MailReadingBody = 17,
            SocialConnector = 18,

            MailInspectorTopDock = 20,
            MailInspectorCompose = 21,
            MailInspectorComposeSecond = 22,

            InlineResponseToolbar = 30,
            InlineResponseSendButton = 31,

            CalendarPane = 40,
            SendFromLabel = 41,
            FromAccount = 42,
        };

        public WindowFinder()
        {
        }

        public static IntPtr Find(EWindow eWindow, IntPtr hWndStart)
        {
            // Stays zero for any EWindow value that has no case below.
            IntPtr hWndRetour = IntPtr.Zero;
            switch (eWindow)
            {
                case EWindow.TopDock:
                    // FindWindowEx looks only at direct children of hWndStart.
                    hWndRetour = GupWinAPI.FindWindowEx(hWndStart, IntPtr.Zero, null, "NetUIDocking");
                    break;

                case EWindow.CustomTaskPane:
                    // hWndStart is reused to hold the docking window, so the next search runs
                    // inside it.
                    hWndStart = GupWinAPI.FindWindowEx(hWndStart, IntPtr.Zero, null, "NetUIDocking");
                    hWndRetour = GupWinAPI.FindWindowEx(hWndStart, IntPtr.Zero, null, "NetUIHWND");
                    break;

                case EWindow.TopRibbon:
                    hWndStart = GupWinAPI.FindWindowEx(hWndStart, IntPtr.Zero, null, "NetUIDocking");
                    // Recursive search below the dock for a class containing NetUIRibbonDock, with
                    // any control ID.
                    hWndRetour = FindOutlookChild(hWndStart, "", "NetUIRibbonDock", "", true, 0);
                    break;

                case EWindow.FolderPane:
                    hWndRetour = GupWinAPI.FindWindowEx(hWndStart, IntPtr.Zero, null, "SUPERGRID");
                    break;

                case EWindow.SearchMails:
                    // RichEdit50W is passed as the text filter with control ID 1, and only direct
                    // children are searched.
                    hWndRetour = FindOutlookChild(hWndStart, "RichEdit50W", "", "", false, 1);
                    break;

                case EWindow.MailList:
                    // IsOL2010 chooses which class must accompany control ID 4704.
                    if (GupOutlookCommon.IsOL2010)
                        hWndRetour = FindOutlookChild(hWndStart, "", "NetUIHWND", "", false, 4704);
                    else
                        hWndRetour = FindOutlookChild(hWndStart, "", "NetUINamedElement", "", false, 4704);
                    break;

                case EWindow.MailReadingArea:
                    // Non-recursive, so the render window must be a direct child of hWndStart.
                    hWndRetour = FindOutlookChild(hWndStart, "", "AWFC_OlBodyRenderWindow", "", false, 0);
                    break;

                case EWindow.MailReadingAreaFirstChild:
                    hWndRetour = Find(EWindow.MailReadingArea, hWndStart);
                    hWndRetour = GupWinAPI.FindWindowEx(hWndRetour, IntPtr.Zero, "NetUIDockWindow", "");
                    break;

                // Chained lookup: it resolves MailReadingArea, then that window's first
                // NetUIDockWindow child, then the NetUIDockWindow child of that child.
                case EWindow.MailReadingAreaSecondChild:
                    hWndRetour = Find(EWindow.MailReadingAreaFirstChild, hWndStart);
                    hWndRetour = GupWinAPI.FindWindowEx(hWndRetour, IntPtr.Zero, "NetUIDockWindow", "");
                    break;

                case EWindow.MailReadingDialog:
                    hWndRetour = Find(EWindow.MailReadingArea, hWndStart);
                    // Recursive search for a NetUISign class window inside the reading area.
                    hWndRetour = FindOutlookChild(hWndRetour, "", "NetUISign", "", true, 0);
                    break;

                case EWindow.MailReadingSeparator:
                    IntPtr hWndAnchor = Find(EWindow.MailReadingDialog, hWndStart);
                    if (GupOutlookCommon.IsOL2010)
                        hWndRetour = FindOutlookChild(hWndAnchor, "", "", "", false, 4538);
                    else
                    {
                        // On other versions three control IDs are tried in turn under the reading
                        // dialog, and the first nonzero result wins.
                        hWndRetour = FindOutlookChild(hWndAnchor, "", "", "", false, 4332);           // Problème, le numéro d'identification correspond à OneNote pour certains !
                        if (hWndRetour == IntPtr.Zero)
                        {
                            hWndRetour = FindOutlookChild(hWndAnchor, "", "", "", false, 4278);
                            if (hWndRetour == IntPtr.Zero)
                            {
                                hWndRetour = FindOutlookChild(hWndAnchor, "", "", "", false, 4285);
                            }
                        }
                    }
                    break;

                case EWindow.MailReadingBody:
                    // Direct child of the reading dialog with control ID 4159, any class or text.
                    hWndRetour = FindOutlookChild(Find(EWindow.MailReadingDialog, hWndStart), "", "", "", false, 4159);

                    break;

                case EWindow.MailInspectorTopDock:
                    hWndRetour = GupWinAPI.FindWindowEx(hWndStart, IntPtr.Zero, null, "NetUIDocking");
                    break;

                case EWindow.MailInspectorCompose:
                    // First visible direct child with control ID 103, any class or text.
                    hWndRetour = FindOutlookChild(hWndStart, "", "", "", false, 103);
                    break;

                case EWindow.MailInspectorComposeSecond:
                    hWndRetour = GupWinAPI.FindWindowEx(Find(EWindow.MailInspectorCompose, hWndStart), IntPtr.Zero, "NetUIDockWindow", "");
                    break;

                case EWindow.InlineResponseToolbar:
                    // Recursive search on control ID 4336 alone.
                    hWndRetour = FindOutlookChild(hWndStart, "", "", "", true, 4336);
                    break;

                case EWindow.SocialConnector:
                    // It tries hWndStart's direct children first, then the reading area's direct
                    // children.
                    hWndRetour = FindOutlookChild(hWndStart, "", "NetUISocialConnector", "", false, 0);
                    if (hWndRetour == IntPtr.Zero)
                        hWndRetour = FindOutlookChild(Find(EWindow.MailReadingArea, hWndStart), "", "NetUISocialConnector", "", false, 0);
                    break;

                case EWindow.CalendarPane:
                    // Recursive search for a render window with control ID 1001; the loop below
                    // climbs from it to the ancestor that is a direct child of hWndStart.
                    hWndRetour = FindOutlookChild(hWndStart, "", "AWFC_OlBodyRenderWindow", "", true, 1001);
                    IntPtr hWndTemp;
                    while (hWndRetour != IntPtr.Zero)
                    {
                        // If hWndStart is never met, the loop runs until GetParent returns zero,
                        // and zero is returned.
                        hWndTemp = GupWinAPI.GetParent(hWndRetour);

                        // S'arrête à la première boucle en principe sauf si mise en page particulière
                        if (hWndTemp == hWndStart)
                        {
                            break;
                        }

                        hWndRetour = hWndTemp;
                    }
                    break;

                case EWindow.InlineResponseSendButton:
                    hWndRetour = Find(EWindow.MailReadingArea, hWndStart);
                    // Recursive search for a NetUIButton with control ID 4256 inside the reading
                    // area.
                    hWndRetour = FindOutlookChild(hWndRetour, "", "NetUIButton", "", true, 4256);
                    break;

                case EWindow.SendFromLabel:
                    hWndRetour = FindOutlookChild(hWndStart, "", "NetUILabel", "", true, 4263);
                    break;
            }

            // Every lookup, found or not, is logged with the handle in hex, for example "Find
            // MailList = 0" when nothing matched.
            Environment.LogTxPanel.LogString(Resources.EExtraPaneType1, Resources.ExtraPaneCreate, String.Format("Find {0} = {1}", eWindow.ToString(), hWndRetour.ToString("X")), -1, GupLogger.EGupLogType.Error);
            return hWndRetour;
        }

        /// <summary>
        /// Returns a visible descendant of HWNDParent that passes every nonempty filter: WindowName
        /// and WindowClass are substring tests on text and class, and ControlID 0 means any ID.
        /// With bRecursive the search is depth-first and tests each child before its subtree. Zero
        /// means no candidate was found.
        /// </summary>
        public static IntPtr FindOutlookChild(IntPtr HWNDParent, string WindowName, string WindowClass, string ExcludeChildWindowClass, bool bRecursive, int ControlID)
        {
            IntPtr HWNDRetour = IntPtr.Zero;
            IntPtr hWndRetourFail = IntPtr.Zero;
            // Walks HWNDParent's child windows one after another until GetWindow returns zero.
            for (IntPtr HWNDFindChild = GupWinAPI.GetWindow(HWNDParent, 5); HWNDFindChild != IntPtr.Zero; HWNDFindChild = GupWinAPI.GetWindow(HWNDFindChild, 2))
            {
                string strExcludeChildWindowClass = string.Empty;
                string strWindowText = string.Empty;
                string strWindowClass = string.Empty;
                // Text and class are read only when a filter needs them; otherwise they stay empty
                // and the empty filter passes.
                if (WindowName != string.Empty)
                    strWindowText = GupWinApiHelper.GetWindowText(HWNDFindChild);
                if (WindowClass != string.Empty)
                    strWindowClass = GupWinApiHelper.GetClassName(HWNDFindChild);

                // With ControlID 0 the ID is not read; -1 stands in, and the ControlID == 0 test
                // below accepts it.
                long lngControlId = (ControlID == 0) ? -1 : (long)GupWinAPI.GetWindowLong(HWNDFindChild, (int)WinApi.GWL_ID);

                bool bWindowClassOK = (strWindowClass.IndexOf(WindowClass) >= 0) || (WindowClass == string.Empty);
                bool bWindowTextOK = (strWindowText.IndexOf(WindowName) >= 0) || (WindowName == string.Empty);
                bool bWindowControlIDOK = (lngControlId == ControlID) || (ControlID == 0);

                if (bWindowClassOK && bWindowTextOK && bWindowControlIDOK && GupWinAPI.IsWindowVisible(HWNDFindChild))
                {
                    HWNDRetour = HWNDFindChild;
                    // Kept as a fallback: if the exclusion test rejects this window and nothing
                    // later is accepted, it is still returned.
                    hWndRetourFail = HWNDRetour;

                    if (ExcludeChildWindowClass != string.Empty)
                    {
                        // A leading ! inverts the rule. The match is kept only if it has a direct
                        // child whose class contains the rest, so "!X" accepts a window with an X
                        // child and skips one without.
                        if (ExcludeChildWindowClass.IndexOf("!") == 0)
                        {
                            strExcludeChildWindowClass = ExcludeChildWindowClass;
                            strExcludeChildWindowClass = strExcludeChildWindowClass.Remove(0, 1);       // Enleve le "!" du début de chaîne
                            if (FindOutlookChild(HWNDFindChild, string.Empty, strExcludeChildWindowClass, string.Empty, false, ControlID) == IntPtr.Zero)
                                continue;
                            break;
                        }
                        else
                        {
                            // Without !, a match with such a direct child is skipped. The child
                            // test reuses ControlID, so with a nonzero ID that child must carry
                            // the same ID.
                            if (FindOutlookChild(HWNDFindChild, string.Empty, ExcludeChildWindowClass, string.Empty, false, ControlID) != IntPtr.Zero)
                                continue;
                            break;     // On ne le trouve pas !
                        }
                    }
                    else
                    {
                        // Visibility was already tested above, so a match without an exclusion
                        // filter is returned right away.
                        if (!GupWinAPI.IsWindowVisible(HWNDRetour))
                            continue;
                        break;
                    }
                }

                // Reached only for children that failed the match, because every visible match
                // ends in break or continue above.
                if (bRecursive)
                {
                    HWNDRetour = WindowFinder.FindOutlookChild(HWNDFindChild, WindowName, WindowClass, ExcludeChildWindowClass, true, ControlID);
                    if (HWNDRetour != IntPtr.Zero)
                    {
                        hWndRetourFail = HWNDRetour;
                        // A nested result, even a kept fallback, ends the walk when visible; an
                        // invisible one is remembered and the walk goes on.
                        if (GupWinAPI.IsWindowVisible(HWNDRetour))
                        { break; }
                    }
                }
            }

            // The last candidate recorded, or zero.
            HWNDRetour = hWndRetourFail;
            return HWNDRetour;
        }
    }
}
