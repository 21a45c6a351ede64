/*
 * Base page for the key management window: it holds three flags (valid, expiry valid, edited), a
 * culture and a title, and tells subscribers when a flag changes. Each Set method stores the new
 * value and raises its notification only when the value differs, so listeners see transitions
 * rather than every assignment. Subclasses override the empty ApplyAllResources, CommitChanges and
 * ApplyKeys, and call SetValid or SetEdited as their controls change. The owning window reads
 * IsValid, IsEdited and GetStatusImage to show each page's state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Belviren.GPG;

namespace Belviren.KeyManagement
{
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
    public class KeyDetailsPage : UserControl
    {
        /// <summary>
        /// Shared by both validity notifications; the args carry the flag's new value.
        /// </summary>
        internal delegate void ValidChangedHandler(object sender, ValidEventArgs e);
        internal delegate void EditedChangedHandler(object sender, WasEditedEventArgs e);

        /// <summary>
        /// Validity and expiry validity have separate subscriber lists even though they use the
        /// same handler type.
        /// </summary>
        private ValidChangedHandler mValidChanged;
        private ValidChangedHandler mExpiryValidChanged;
        private EditedChangedHandler mEditedChanged;
        /// <summary>
        /// Starts false, so a page reports invalid and shows the slot 0 image until something calls
        /// SetValid(true).
        /// </summary>
        private bool mValid;
        private bool mEdited;
        private bool mExpiryValid;
        private CultureInfo mCulture;
        private string mTitle;
        /// <summary>
        /// Index order matters: GetStatusImage reads slot 0 for an invalid page and slot 1 for a
        /// valid one.
        /// </summary>
        private ImageList mStatusImages = new ImageList();
        private readonly List<Bitmap> mStatusBitmaps = new List<Bitmap>();

        protected KeyDetailsPage()
        {
            InitializeComponent();
            mStatusBitmaps.Add(new Bitmap(UiResources.ResourceImage41()));
            mStatusImages.Images.Add(mStatusBitmaps[0]);
            // Slot 1 is a blank 1×1 bitmap, so a valid page shows next to nothing but still
            // returns a non-null Image.
            mStatusBitmaps.Add(new Bitmap(1, 1));
            mStatusImages.Images.Add(mStatusBitmaps[1]);
        }

        internal void AddValidChanged(ValidChangedHandler handler)
        {
            // Delegates are multicast, so adding the same handler twice makes it run twice per
            // change, and each Remove takes off one copy.
            mValidChanged += handler;
        }

        internal void RemoveValidChanged(ValidChangedHandler handler)
        {
            mValidChanged -= handler;
        }

        internal void AddExpiryValidChanged(ValidChangedHandler handler)
        {
            mExpiryValidChanged += handler;
        }

        internal void RemoveExpiryValidChanged(ValidChangedHandler handler)
        {
            mExpiryValidChanged -= handler;
        }

        internal void AddEditedChanged(EditedChangedHandler handler)
        {
            mEditedChanged += handler;
        }

        internal void RemoveEditedChanged(EditedChangedHandler handler)
        {
            mEditedChanged -= handler;
        }

        internal CultureInfo GetCulture()
        {
            return mCulture;
        }

        internal void SetCulture(CultureInfo culture)
        {
            mCulture = culture;
        }

        internal bool IsValid()
        {
            return mValid;
        }

        internal void SetValid(bool value)
        {
            // An equal value returns early, so the event fires once going false to true and not
            // again for a second true.
            if (mValid == value)
            {
                return;
            }
            mValid = value;
            OnValidChanged();
        }

        private bool IsExpiryValid()
        {
            return mExpiryValid;
        }

        internal void SetExpiryValid(bool value)
        {
            if (mExpiryValid == value)
            {
                return;
            }
            mExpiryValid = value;
            OnExpiryValidChanged();
        }

        internal bool IsEdited()
        {
            return mEdited;
        }

        internal void SetEdited(bool value)
        {
            if (mEdited == value)
            {
                return;
            }
            mEdited = value;
            OnEditedChanged();
        }

        /// <summary>
        /// The designer attributes let the form designer edit and serialize this plain field, as
        /// the derived page's InitializeComponent does.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Bindable(true)]
        [Browsable(true)]
        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }

        internal Image GetStatusImage()
        {
            if (!IsValid())
            {
                return mStatusImages.Images[0];
            }
            return mStatusImages.Images[1];
        }

        private void OnValidChanged()
        {
            // With no subscribers the delegate is null, and invoking it would throw.
            if (mValidChanged != null)
            {
                // The flag is stored before this runs, so handlers receive the new value.
                mValidChanged.Invoke(this, new ValidEventArgs(IsValid()));
            }
        }

        private void OnExpiryValidChanged()
        {
            if (mExpiryValidChanged != null)
            {
                mExpiryValidChanged.Invoke(this, new ValidEventArgs(IsExpiryValid()));
            }
        }

        private void OnEditedChanged()
        {
            if (mEditedChanged != null)
            {
                mEditedChanged.Invoke(this, new WasEditedEventArgs(IsEdited()));
            }
        }

        /// <summary>
        /// The three virtual members do nothing here, so a page overrides only what it needs.
        /// </summary>
        public virtual void ApplyAllResources()
        {
        }

        /// <summary>
        /// Called to save the page's pending changes.
        /// </summary>
        internal virtual void CommitChanges()
        {
        }

        internal virtual void ApplyKeys(List<PrimaryPublicKey> keys)
        {
        }

        /// <summary>
        /// Hands the page the keys it shows, through SetKeys.
        /// </summary>
        internal virtual List<PrimaryPublicKey> Keys
        {
            set { SetKeys(value); }
        }

        /// <summary>
        /// Takes the keys the page works on; by default shows them through UxSetKeySectionInfo.
        /// </summary>
        internal virtual void SetKeys(List<PrimaryPublicKey> keys)
        {
            UxSetKeySectionInfo(keys);
        }

        /// <summary>
        /// Fills the page's controls from the keys; by default through ApplyKeys.
        /// </summary>
        internal virtual void UxSetKeySectionInfo(List<PrimaryPublicKey> keys)
        {
            ApplyKeys(keys);
        }

        /// <summary>
        /// Called by the details dialog after a save with the keys read anew from the keyring.
        /// </summary>
        internal virtual void ReloadKey(List<PrimaryPublicKey> keys)
        {
            Keys = keys;
        }

        // overrides Dispose(Boolean) and must call MyBase.Dispose(Boolean) to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container and the components it holds, then lets the base
            // control release its own resources.
            if (disposing && components != null)
                components.Dispose();
            if (disposing)
            {
                mStatusImages.Dispose();
                foreach (Bitmap bitmap in mStatusBitmaps)
                {
                    bitmap.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        // Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(KeyDetailsPage));
            SuspendLayout();
            // 
            // KeyDetailsPage
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "KeyDetailsPage";
            ResumeLayout(false);
        }
    }
}
