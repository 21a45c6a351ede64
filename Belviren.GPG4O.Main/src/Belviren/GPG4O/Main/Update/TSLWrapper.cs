/*
 * Runs a delayed startup check. A Windows Forms timer fires after a configured delay and tries to
 * open the update progress dialog, parented to the main mail client window; if that window is not
 * there yet, the timer is restarted so the attempt repeats. Updater is reached as a lazily created
 * singleton, and Shutdown stops the timer and disposes the dialog. Also holds a combo box that
 * draws each item's image from an ImageList followed by its text, and the item type that carries
 * that text, font, colour, image index and tag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Belviren.GPG4O.Main.Logic;
using Belviren.OutlookCommon;
using Belviren.Tools.Extensions;
using Belviren.Tools.Logging;

namespace Belviren.GPG4O.Main.Update
{
    public class Updater
    {
        /// <summary>
        /// Created on first read of Instance, and cleared by the Instance setter.
        /// </summary>
        private static Updater m_oInstanceWrapper;
        private ProgressDialog m_oProgressDialog;
        private System.Windows.Forms.Timer m_oTimer = new System.Windows.Forms.Timer();

        public Updater()
        {
            // Math.Abs makes a negative setting positive, and ClampMin sets a lower bound of 20
            // before the value is turned into milliseconds; for example, a setting of -5 becomes
            // 5, is lifted to 20 and gives a 20000 ms interval.
            int nTimerDuration = Math.Abs((int)Environment.Config.UpdateCheckAtStartupDelay);
            Tools.StartTimer(ref this.m_oTimer, GenericExtensions.ClampMin(nTimerDuration, 20) * 1000, new EventHandler(this.OnTimer), false, null);
        }

        public static Updater Instance
        {
            get
            {
                if (Updater.m_oInstanceWrapper == null)
                {
                    Updater.m_oInstanceWrapper = new Updater();
                }
                return Updater.m_oInstanceWrapper;
            }
            // The assigned value is ignored and the field is only cleared, so the next get builds
            // a new Updater with its own timer.
            set
            {
                Updater.m_oInstanceWrapper = null;
            }
        }

        ~Updater()
        {
            this.Shutdown();
        }

        public void Start()
        {
        }

        /// <summary>
        /// The dialog exists only after InitUpdater has created it, so that must run first.
        /// </summary>
        public void StartUpdate()
        {
            this.m_oProgressDialog.Start(100);
        }

        /// <summary>
        /// Always stops the timer; the dialog is closed, disposed and set to null only if one
        /// exists, so a second call only stops the timer again.
        /// </summary>
        public void Shutdown()
        {
            using (new GupAutomaticLogger(StringTable.GetString(951959879)))
            {
                this.m_oTimer.Stop();
                if (this.m_oProgressDialog == null)
                {
                    return;
                }
                this.m_oProgressDialog.Close();
                this.m_oProgressDialog.Dispose();
                this.m_oProgressDialog = null;
            }
        }

        private void OnTimer(object sender, EventArgs e)
        {
            using (new GupAutomaticLogger())
            {
                // Stopping first keeps the timer from firing again while the check runs.
                this.m_oTimer.Stop();
                try
                {
                    if (this.InitUpdater(false))
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    GupLogger.LogException(ex, true, false);
                }
                // Reached when InitUpdater returns false (no parent window yet) or throws, so the
                // check is retried after another full interval.
                this.m_oTimer.Start();
            }
        }

        /// <summary>
        /// Returns false only when the mail client window cannot be found yet. Once the window is
        /// found it returns true even if the dialog was not created or its creation threw, which
        /// ends OnTimer's retries.
        /// </summary>
        public bool InitUpdater(bool forceCreation = false)
        {
            using (new GupAutomaticLogger())
            {
                if (FeatureManager.Instance.AddInIsDisabled)
                {
                    return true;
                }

                ParentWin32Window oParentWindow;
                if (!Tools.TryGetOutlookWindow(out oParentWindow))
                {
                    return false;
                }

                // Also stops a pending tick when this method is called directly, for example with
                // forceCreation.
                this.m_oTimer.Stop();
                try
                {
                    // The dialog is created when the caller forces it or the update setting is
                    // Automatic; with any other setting the check just ends.
                    if (forceCreation || (ProgressDialog.ConfigSetting)Environment.Config.UpdateCheckMode() == ProgressDialog.ConfigSetting.Automatic)
                    {
                        // Disposes any earlier dialog before it is replaced.
                        this.Shutdown();
                        this.m_oProgressDialog = new ProgressDialog();
                        this.m_oProgressDialog.Show(oParentWindow);
                    }
                }
                catch (Exception ex)
                {
                    GupLogger.LogException(ex, true, false);
                }
                return true;
            }
        }
    }
}

public class ImageComboBox : ComboBox
{
    private ImageList m_oImageList;

    public ImageComboBox()
    {
        // OwnerDrawFixed makes the control call OnDrawItem for every item, with one fixed item
        // height.
        base.DrawMode = DrawMode.OwnerDrawFixed;
    }

    public ImageList ImageList
    {
        get
        {
            return this.m_oImageList;
        }
        set
        {
            this.m_oImageList = value;
        }
    }

    public object SelectedItemTag
    {
        get
        {
            // Items that are not ImageComboItem have no tag, so they also give null.
            if (this.SelectedItem != null && this.SelectedItem is ImageComboItem)
            {
                return ((ImageComboItem)this.SelectedItem).Tag;
            }
            return null;
        }
        // Selects the first ImageComboItem whose Tag is equal by object.Equals, so with tags A, B,
        // B, setting B selects index 1; if nothing matches, the index is -1 and the selection is
        // cleared.
        set
        {
            int nIndex = -1;
            for (int i = 0; i < this.Items.Count; i++)
            {
                ImageComboItem oItem = this.Items[i] as ImageComboItem;
                if (oItem != null && object.Equals(oItem.Tag, value))
                {
                    nIndex = i;
                    break;
                }
            }
            this.SelectedIndex = nIndex;
        }
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        base.OnDrawItem(e);
        e.DrawBackground();
        // Background and focus are drawn even for index -1, the empty edit area, before the early
        // return.
        e.DrawFocusRectangle();
        if (e.Index < 0)
        {
            return;
        }

        ImageComboItem oItem = this.Items[e.Index] as ImageComboItem;
        if (oItem != null)
        {
            // Without an ImageList, an ImageComboItem gets only the background and focus
            // rectangle, and no text.
            if (this.m_oImageList != null)
            {
                if (oItem.ImageIndex != -1)
                {
                    this.ImageList.Draw(e.Graphics, e.Bounds.Left, e.Bounds.Top, oItem.ImageIndex);
                }
                // The text is always shifted by the image width, even when ImageIndex is -1, so
                // texts line up in one column; with 16-pixel images the text starts at Left + 16.
                using (SolidBrush oBrush = new SolidBrush(oItem.ForeColor))
                {
                    e.Graphics.DrawString(oItem.Text, oItem.Font, oBrush, e.Bounds.Left + this.m_oImageList.ImageSize.Width, e.Bounds.Top);
                }
            }
        }
        else
        {
            // Other objects are drawn by ToString at the left edge, using the event's font and
            // colour.
            using (SolidBrush oBrush = new SolidBrush(e.ForeColor))
            {
                e.Graphics.DrawString(this.Items[e.Index].ToString(), e.Font, oBrush, e.Bounds.Left, e.Bounds.Top);
            }
        }
    }
}

public class ImageComboItem
{
    private object m_oTag;
    private Font m_oFont;
    private Color m_oForeColor = Color.Black;
    /// <summary>
    /// -1 means no image; OnDrawItem checks for this value before it draws from the ImageList.
    /// </summary>
    private int m_nImageIndex = -1;
    private string m_sText = string.Empty;

    /// <summary>
    /// This constructor leaves ImageIndex at -1 and Tag null.
    /// </summary>
    public ImageComboItem(string Text, Font Font, Color ForeColor)
    {
        this.m_sText = Text;
        this.m_oFont = Font;
        this.m_oForeColor = ForeColor;
    }

    public ImageComboItem(string Text, Font Font, Color ForeColor, int ImageIndex, object tag = null)
    {
        this.m_sText = Text;
        this.m_oFont = Font;
        this.m_oForeColor = ForeColor;
        this.m_nImageIndex = ImageIndex;
        this.m_oTag = tag;
    }

    public Color ForeColor
    {
        get
        {
            return this.m_oForeColor;
        }
        set
        {
            this.m_oForeColor = value;
        }
    }

    public int ImageIndex
    {
        get
        {
            return this.m_nImageIndex;
        }
        set
        {
            this.m_nImageIndex = value;
        }
    }

    public object Tag
    {
        get
        {
            return this.m_oTag;
        }
        set
        {
            this.m_oTag = value;
        }
    }

    public string Text
    {
        get
        {
            return this.m_sText;
        }
        set
        {
            this.m_sText = value;
        }
    }

    public Font Font
    {
        get
        {
            return this.m_oFont;
        }
        set
        {
            this.m_oFont = value;
        }
    }

    /// <summary>
    /// Returns the text, so any code that reads the item by ToString gets its label.
    /// </summary>
    public override string ToString()
    {
        return this.m_sText;
    }
}
