/*
 * Part of the Outlook host stand-in: the ribbon. It builds a tool strip from the customUI XML that
 * the add-in's ribbon object returns from GetCustomUI and calls the callbacks the XML names
 * (onLoad, getLabel, getVisible, getEnabled, onAction) on that object by name, as Outlook does.
 * Invalidate asks every callback again. Images (loadImage) are not shown. Its window text is that
 * of Outlook's ribbon dock, which the add-in looks for when it places its pane.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace OutlookHost
{
    internal sealed class RibbonBar : ToolStrip, IRibbonUI
    {
        private readonly object m_Callbacks;
        private readonly Func<bool, object> m_Context;
        private readonly List<Action> m_Refresh = new List<Action>();

        /// <param name="context">gives a control's Context: the attachment selection for controls
        /// on the attachments tab (true), else the window the ribbon belongs to.</param>
        public RibbonBar(IRibbonExtensibility ribbon, string ribbonId, Func<bool, object> context)
        {
            m_Callbacks = ribbon;
            m_Context = context;
            Dock = DockStyle.Top;
            Text = "NetUIDocking";
            GripStyle = ToolStripGripStyle.Hidden;
            LayoutStyle = ToolStripLayoutStyle.Flow;
            string xml = ribbon.GetCustomUI(ribbonId);
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            XElement root = XDocument.Parse(xml).Root;
            foreach (XElement tab in root.Descendants(root.Name.Namespace + "tab"))
            {
                bool onAttachmentsTab = tab.Parent.Name.LocalName == "tabSet";
                var title = new ToolStripLabel { Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Underline) };
                Items.Add(title);
                m_Refresh.Add(() =>
                {
                    // Unlike Office, which shows a built-in tab's display name, this stub shows
                    // the idMso string itself as the tab title.
                    title.Text = tab.Attribute("idMso") != null ? (string)tab.Attribute("idMso") : Label(tab, onAttachmentsTab);
                    title.Visible = (!onAttachmentsTab || m_Context(true) != null) && IsTrue(tab, "getVisible", onAttachmentsTab);
                });
                foreach (XElement group in tab.Elements(root.Name.Namespace + "group"))
                {
                    AddGroup(tab, group, onAttachmentsTab);
                }
            }
            string onLoad = (string)root.Attribute("onLoad");
            if (onLoad != null)
            {
                Call(onLoad, this);
            }
            Invalidate();
        }

        /// <summary>
        /// IRibbonUI: asks every callback again (on the window's thread).
        /// </summary>
        public new void Invalidate()
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(Invalidate));
                return;
            }
            foreach (Action refresh in m_Refresh)
            {
                refresh();
            }
        }

        private void AddGroup(XElement tab, XElement group, bool onAttachmentsTab)
        {
            var title = new ToolStripLabel { Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold) };
            var items = new List<ToolStripItem> { title };
            foreach (XElement element in group.Elements())
            {
                ToolStripItem item = CreateItem(element, onAttachmentsTab);
                if (item != null)
                {
                    items.Add(item);
                }
            }
            items.Add(new ToolStripSeparator());
            Items.AddRange(items.ToArray());
            m_Refresh.Add(() =>
            {
                bool visible = (!onAttachmentsTab || m_Context(true) != null)
                               && IsTrue(tab, "getVisible", onAttachmentsTab) && IsTrue(group, "getVisible", onAttachmentsTab);
                title.Text = Label(group, onAttachmentsTab);
                foreach (ToolStripItem item in items)
                {
                    item.Visible = visible && !(item.Tag is XElement && !IsTrue((XElement)item.Tag, "getVisible", onAttachmentsTab));
                }
            });
        }

        private ToolStripItem CreateItem(XElement element, bool onAttachmentsTab)
        {
            ToolStripItem item;
            switch (element.Name.LocalName)
            {
                case "button":
                    item = new ToolStripButton();
                    item.Click += (s, e) => Call((string)element.Attribute("onAction"), Control(element, onAttachmentsTab));
                    break;
                case "menu":
                    var menu = new ToolStripDropDownButton();
                    foreach (XElement child in element.Elements())
                    {
                        ToolStripItem entry = new ToolStripMenuItem();
                        XElement entryElement = child;
                        entry.Tag = entryElement;
                        entry.Click += (s, e) => Call((string)entryElement.Attribute("onAction"), Control(entryElement, onAttachmentsTab));
                        menu.DropDownItems.Add(entry);
                        m_Refresh.Add(() => Update(entry, entryElement, onAttachmentsTab));
                    }
                    item = menu;
                    break;
                default:
                    return null;
            }
            item.Name = (string)element.Attribute("id");
            item.Tag = element;
            m_Refresh.Add(() => Update(item, element, onAttachmentsTab));
            return item;
        }

        private void Update(ToolStripItem item, XElement element, bool onAttachmentsTab)
        {
            item.Text = Label(element, onAttachmentsTab);
            item.Enabled = IsTrue(element, "getEnabled", onAttachmentsTab);
            if (item.OwnerItem != null)
            {
                item.Visible = IsTrue(element, "getVisible", onAttachmentsTab);
            }
        }

        private string Label(XElement element, bool onAttachmentsTab)
        {
            string getLabel = (string)element.Attribute("getLabel");
            if (getLabel != null)
            {
                return Call(getLabel, Control(element, onAttachmentsTab)) as string ?? string.Empty;
            }
            return (string)element.Attribute("label") ?? (string)element.Attribute("id");
        }

        private bool IsTrue(XElement element, string attribute, bool onAttachmentsTab)
        {
            string callback = (string)element.Attribute(attribute);
            return callback == null || Call(callback, Control(element, onAttachmentsTab)) as bool? == true;
        }

        private IRibbonControl Control(XElement element, bool onAttachmentsTab)
        {
            return new RibbonControl((string)element.Attribute("id") ?? (string)element.Attribute("idMso"), m_Context(onAttachmentsTab));
        }

        /// <summary>
        /// Calls the add-in's callback by name; like Outlook, a failing callback counts as
        /// answering nothing.
        /// </summary>
        private object Call(string name, object argument)
        {
            if (name == null)
            {
                return null;
            }
            MethodInfo method = m_Callbacks.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance);
            if (method == null)
            {
                Console.Error.WriteLine("ribbon: no callback " + name);
                return null;
            }
            try
            {
                return method.Invoke(m_Callbacks, new[] { argument });
            }
            catch (TargetInvocationException ex)
            {
                Console.Error.WriteLine("ribbon: " + name + ": " + ex.InnerException);
                return null;
            }
        }

        private sealed class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id, object context)
            {
                Id = id;
                Context = context;
            }

            public string Id { get; }

            public object Context { get; }

            /// <summary>
            /// Always empty in this stub, whereas Office gives the control's tag attribute from the
            /// XML, so a callback that branches on Tag sees no tag here.
            /// </summary>
            public string Tag => string.Empty;
        }
    }
}
