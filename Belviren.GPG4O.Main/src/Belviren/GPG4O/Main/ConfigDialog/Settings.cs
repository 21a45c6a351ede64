/*
 * Collects a user ID, a passphrase and its confirmation, grades the passphrase as it is typed, and
 * reports the page valid only when all three agree. Every edit in a text box runs a TextChanged
 * handler that recomputes the strength bar width, the criterion images, the confirmation panel
 * color and the validity passed to SetValid. The buttons do no work themselves: they invoke
 * delegate lists that callers attach through the Add and Remove methods, and SetBusy locks the
 * page while that work runs. InvalidConfigEventArgs holds a primary and a secondary reason that
 * can be read apart or merged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using GupGui;

using Belviren.GPG4O.Main.Config;
using Belviren.Tools;

namespace Belviren.GPG4O.Main.ConfigDialog
{
    internal sealed class PasswordConfigPage : ConfigPage
    {
        internal delegate void PageActionHandler(Object sender, EventArgs e);
        /// <summary>
        /// Delegate lists run by the two buttons; null until a handler is added and again after the
        /// last one is removed.
        /// </summary>
        private PageActionHandler primaryAction;
        private PageActionHandler secondaryAction;

        /// <summary>
        /// Pixel width of the colored part of the strength bar, written by SetStrength and read by
        /// the bar's Paint handler; zero until the passphrase first changes.
        /// </summary>
        private int strengthBarWidth;

        private IContainer components = null;
        private TableLayoutPanel tlpCriteria;
        private TableLayoutPanel tlpMain;
        private Label lblUserId;
        private Label lblPassphrase;
        private Label lblStrength;
        private Label lblPasscheck;
        private TextBox txtUserId;
        private TextBox txtPassphrase;
        private Panel pnlStrengthBar;
        private Panel pnlPasscheck;
        private TextBox txtPasscheck;
        private ProgressBar progressBar;
        private Button btnPrimaryAction;
        private PictureBox picCriterion4;
        private Label lblCriterion4;
        private PictureBox picCriterion3;
        private Label lblCriterion3;
        private PictureBox picCriterion2;
        private Label lblCriterion2;
        private PictureBox picLength;
        private Label lblLength;
        private Label lblCriterion1;
        private PictureBox picCriterion1;
        private Button btnSecondaryAction;

        internal PasswordConfigPage()
        {
            InitializeComponent();
            // Every occurrence of the StringTable.jp string in the resource text is replaced by
            // AppResources.are(); OnVisibleChanged repeats this each time the page is shown.
            Description = AppResources.axp().Replace(StringTable.jp(951942139), AppResources.are());
            Title = AppResources.axq().Replace(StringTable.jp(951942139), AppResources.are());


            // Replaces the red set in InitializeComponent with the parent's color, so no match
            // state shows before anything is typed; the parent, tlpMain, already exists here.
            pnlPasscheck.BackColor = pnlPasscheck.Parent.BackColor;
        }

        /// <summary>
        /// Lock-free add: builds a combined list from the value read and swaps it in only if the
        /// field still holds that value; CompareExchange returns what it found, so a mismatch means
        /// another thread changed the field and the loop retries from that value.
        /// </summary>
        internal void AddPrimaryAction(PageActionHandler handler)
        {
            PageActionHandler current = primaryAction;
            PageActionHandler previous;
            do
            {
                previous = current;
                PageActionHandler combined = (PageActionHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref primaryAction, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }

        /// <summary>
        /// Same retry loop; Delegate.Remove returns the list unchanged when the handler is absent
        /// and null when it removes the last one, which is why the click handlers test for null.
        /// </summary>
        internal void RemovePrimaryAction(PageActionHandler handler)
        {
            PageActionHandler current = primaryAction;
            PageActionHandler previous;
            do
            {
                previous = current;
                PageActionHandler remaining = (PageActionHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref primaryAction, remaining, previous);
            } while (!ReferenceEquals(current, previous));
        }

        internal void AddSecondaryAction(PageActionHandler handler)
        {
            PageActionHandler current = secondaryAction;
            PageActionHandler previous;
            do
            {
                previous = current;
                PageActionHandler combined = (PageActionHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref secondaryAction, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }

        internal void RemoveSecondaryAction(PageActionHandler handler)
        {
            PageActionHandler current = secondaryAction;
            PageActionHandler previous;
            do
            {
                previous = current;
                PageActionHandler remaining = (PageActionHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref secondaryAction, remaining, previous);
            } while (!ReferenceEquals(current, previous));
        }

        internal string GetPrimaryText()
        {
            return txtUserId.Text;
        }

        internal void SetPrimaryText(string value)
        {
            txtUserId.Text = value;
        }

        internal string GetPasswordText()
        {
            return txtPassphrase.Text;
        }

        internal void SetPasswordText(string value)
        {
            txtPassphrase.Text = value;
        }

        internal string GetConfirmText()
        {
            return txtPasscheck.Text;
        }

        internal void SetConfirmText(string value)
        {
            txtPasscheck.Text = value;
        }

        /// <summary>
        /// Runs on both show and hide; only a show refreshes the texts and the panel height.
        /// </summary>
        private void OnVisibleChanged(Object sender, EventArgs e)
        {
            if (!Visible)
            {
                return;
            }

            Description = AppResources.axp().Replace(StringTable.jp(951942139), AppResources.are());
            Title = AppResources.axq().Replace(StringTable.jp(951942139), AppResources.are());

            // Panel height is the box height plus twice its top offset, leaving equal colored
            // margins above and below: a box 20 high at top 2 gives 24.
            pnlPasscheck.Height = txtPasscheck.Height + 2 * txtPasscheck.Top;
        }

        private void OnPrimaryButtonClick(object sender, EventArgs e)
        {
            if (primaryAction == null)
            {
                return;
            }

            primaryAction(sender, e);
        }

        /// <summary>
        /// The evaluator returns an overall strength and four criterion values; each value above
        /// zero shows AppResources.ajc(), otherwise AppResources.ajd().
        /// </summary>
        private void OnPassphraseChanged(object sender, EventArgs e)
        {
            int strength;

            int criterion1;
            int criterion2;
            int criterion3;
            int criterion4;
            strength = PasswordStrengthEvaluator.ValidatePwStrength(txtPassphrase.Text, out criterion1, out criterion2, out criterion3, out criterion4);

            SetStrength(strength);

            UpdatePasscheckColor();

            if (strength == 0)
            {
                ResetCriteria();
            }

            SetCriterionImage(picCriterion1, criterion1);

            SetCriterionImage(picCriterion2, criterion2);

            SetCriterionImage(picCriterion3, criterion3);

            SetCriterionImage(picCriterion4, criterion4);

            // Length is tested against a threshold of 7 in SetCriterionImage, so 8 characters pass
            // and 7 do not.
            SetCriterionImage(picLength, txtPassphrase.Text.Length);

            UpdateValidity();
        }

        private void OnPasscheckChanged(object sender, EventArgs e)
        {
            UpdatePasscheckColor();
            UpdateValidity();
        }

        /// <summary>
        /// Valid only when the user ID and passphrase are non-empty and the confirmation equals the
        /// passphrase by ordinal, case-sensitive comparison; all three boxes call this on every
        /// edit.
        /// </summary>
        private void UpdateValidity()
        {
            if (string.IsNullOrEmpty(txtUserId.Text))
            {
                SetValid(false);
            }
            else
            {
                if (string.IsNullOrEmpty(txtPassphrase.Text) || !txtPassphrase.Text.Equals(txtPasscheck.Text))
                {
                    SetValid(false);
                }
                else
                {
                    SetValid(true);
                }
            }
        }

        private void UpdatePasscheckColor()
        {
            // Green only on a non-empty exact match; two empty boxes stay red.
            if (txtPassphrase.Text.Equals(txtPasscheck.Text) && !string.IsNullOrEmpty(txtPassphrase.Text))
            {
                pnlPasscheck.BackColor = Color.Green;
            }
            else
            {
                pnlPasscheck.BackColor = Color.Red;
            }
        }

        private void SetStrength(int strength)
        {
            // Ten pixels per strength point, clamped to the panel width: strength 7 gives 70, and
            // on a 60-pixel panel the bar stops at 60.
            int width = (100 * strength) / 10;
            if (width <= pnlStrengthBar.Width)
            {
                strengthBarWidth = width;
            }
            else
            {
                if (width > pnlStrengthBar.Width)
                {
                    strengthBarWidth = pnlStrengthBar.Width;
                }
            }

            pnlStrengthBar.Invalidate();
        }

        private void ResetCriteria()
        {
            SetCriterionImage(picCriterion1, 0);
            SetCriterionImage(picCriterion2, 0);
            SetCriterionImage(picCriterion3, 0);
            SetCriterionImage(picCriterion4, 0);
            SetCriterionImage(picLength, 0);
        }

        private void SetCriterionImage(PictureBox pictureBox, int value)
        {
            int threshold = 0;
            if (pictureBox == picLength)
            {
                threshold = 7;
            }

            if (value > threshold)
            {
                pictureBox.Image = AppResources.ajc();
            }
            else
            {
                pictureBox.Image = AppResources.ajd();
            }
        }

        /// <summary>
        /// Each Clear raises TextChanged when the box held text, so the handlers refresh the bar,
        /// icons, panel color and validity.
        /// </summary>
        internal void ClearEntries()
        {
            txtUserId.Clear();
            txtPassphrase.Clear();
            txtPasscheck.Clear();
        }

        /// <summary>
        /// Disabling the page disables all child controls, blocking both boxes and buttons while
        /// the progress bar shows.
        /// </summary>
        internal void SetBusy(bool busy)
        {
            progressBar.Visible = busy;
            Enabled = !busy;
        }

        private void OnSecondaryButtonClick(object sender, EventArgs e)
        {
            if (secondaryAction == null)
            {
                return;
            }

            secondaryAction(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, wires TextChanged on the three boxes, Click on both buttons and
        /// VisibleChanged on the page. The bar's Paint handler fills the bar's client rectangle
        /// with a red to dark green gradient, then paints from x = strengthBarWidth rightward in
        /// the background color, leaving only the left strengthBarWidth pixels colored.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PasswordConfigPage));
            tlpCriteria = new TableLayoutPanel();
            picCriterion4 = new PictureBox();
            lblCriterion4 = new Label();
            picCriterion3 = new PictureBox();
            lblCriterion3 = new Label();
            picCriterion2 = new PictureBox();
            lblCriterion2 = new Label();
            picLength = new PictureBox();
            lblLength = new Label();
            lblCriterion1 = new Label();
            picCriterion1 = new PictureBox();
            btnPrimaryAction = new Button();
            progressBar = new ProgressBar();
            pnlPasscheck = new Panel();
            txtPasscheck = new TextBox();
            pnlStrengthBar = new Panel();
            txtPassphrase = new TextBox();
            txtUserId = new TextBox();
            lblPasscheck = new Label();
            lblStrength = new Label();
            lblPassphrase = new Label();
            lblUserId = new Label();
            tlpMain = new TableLayoutPanel();
            btnSecondaryAction = new Button();
            tlpCriteria.SuspendLayout();
            ((ISupportInitialize)picCriterion4).BeginInit();
            ((ISupportInitialize)picCriterion3).BeginInit();
            ((ISupportInitialize)picCriterion2).BeginInit();
            ((ISupportInitialize)picLength).BeginInit();
            ((ISupportInitialize)picCriterion1).BeginInit();
            pnlPasscheck.SuspendLayout();
            tlpMain.SuspendLayout();
            SuspendLayout();
            resources.ApplyResources(tlpCriteria, StringTable.jp(951929966));
            tlpMain.SetColumnSpan(tlpCriteria, 2);
            tlpCriteria.Controls.Add(picCriterion4, 1, 1);
            tlpCriteria.Controls.Add(lblCriterion4, 0, 1);
            tlpCriteria.Controls.Add(picCriterion3, 3, 0);
            tlpCriteria.Controls.Add(lblCriterion3, 2, 0);
            tlpCriteria.Controls.Add(picCriterion2, 1, 0);
            tlpCriteria.Controls.Add(lblCriterion2, 0, 0);
            tlpCriteria.Controls.Add(picLength, 1, 2);
            tlpCriteria.Controls.Add(lblLength, 0, 2);
            tlpCriteria.Controls.Add(lblCriterion1, 2, 1);
            tlpCriteria.Controls.Add(picCriterion1, 3, 1);
            tlpCriteria.Name = StringTable.jp(951929966);
            resources.ApplyResources(picCriterion4, StringTable.jp(951929983));
            picCriterion4.Name = StringTable.jp(951929983);
            picCriterion4.TabStop = false;
            resources.ApplyResources(lblCriterion4, StringTable.jp(951929867));
            lblCriterion4.Name = StringTable.jp(951929867);
            resources.ApplyResources(picCriterion3, StringTable.jp(951929895));
            picCriterion3.Name = StringTable.jp(951929895);
            picCriterion3.TabStop = false;
            resources.ApplyResources(lblCriterion3, StringTable.jp(951929905));
            lblCriterion3.Name = StringTable.jp(951929905);
            resources.ApplyResources(picCriterion2, StringTable.jp(951930314));
            picCriterion2.Name = StringTable.jp(951930314);
            picCriterion2.TabStop = false;
            resources.ApplyResources(lblCriterion2, StringTable.jp(951930340));
            lblCriterion2.Name = StringTable.jp(951930340);
            resources.ApplyResources(picLength, StringTable.jp(951930365));
            picLength.Name = StringTable.jp(951930365);
            picLength.TabStop = false;
            resources.ApplyResources(lblLength, StringTable.jp(951930262));
            lblLength.Name = StringTable.jp(951930262);
            resources.ApplyResources(lblCriterion1, StringTable.jp(951930287));
            lblCriterion1.Name = StringTable.jp(951930287);
            resources.ApplyResources(picCriterion1, StringTable.jp(951930182));
            picCriterion1.Name = StringTable.jp(951930182);
            picCriterion1.TabStop = false;
            resources.ApplyResources(btnPrimaryAction, StringTable.jp(951930205));
            btnPrimaryAction.Name = StringTable.jp(951930205);
            btnPrimaryAction.UseVisualStyleBackColor = true;
            btnPrimaryAction.Click += new EventHandler(OnPrimaryButtonClick);

            // 
            // progressBar
            // 
            resources.ApplyResources(progressBar, StringTable.jp(951930227));
            tlpMain.SetColumnSpan(progressBar, 3);
            progressBar.Name = StringTable.jp(951930227);
            progressBar.Style = ProgressBarStyle.Marquee;

            // 
            // pnlPasscheck
            // 
            resources.ApplyResources(pnlPasscheck, StringTable.jp(951930126));
            pnlPasscheck.BackColor = Color.Red;
            tlpMain.SetColumnSpan(pnlPasscheck, 2);
            pnlPasscheck.Controls.Add(txtPasscheck);
            pnlPasscheck.Name = StringTable.jp(951930126);
            pnlPasscheck.TabStop = true;

            // 
            // txtPasscheck
            // 
            resources.ApplyResources(txtPasscheck, StringTable.jp(951930146));
            txtPasscheck.Name = StringTable.jp(951930146);

            txtPasscheck.TextChanged += new EventHandler(OnPasscheckChanged);

            // 
            // pnlStrengthBar
            // 
            resources.ApplyResources(pnlStrengthBar, StringTable.jp(951930160));
            pnlStrengthBar.BackColor = SystemColors.Control;
            pnlStrengthBar.BorderStyle = BorderStyle.FixedSingle;
            tlpMain.SetColumnSpan(pnlStrengthBar, 2);
            pnlStrengthBar.Name = StringTable.jp(951930160);


            pnlStrengthBar.Paint += new PaintEventHandler((sender, e) => {


                var gradient = new System.Drawing.Drawing2D.LinearGradientBrush(
                    pnlStrengthBar.ClientRectangle,
                    Color.Black,
                    Color.Black,
                    0f,
                    false);

                var colorblend = new System.Drawing.Drawing2D.ColorBlend();

                colorblend.Positions = new float[] { 0.00f, 0.25f, 0.50f, 0.75f, 1.00f };
                colorblend.Colors = new Color[] { 
                    Color.Red,          
                    Color.Orange, 
                    Color.YellowGreen, 
                    Color.Green, 
                    Color.DarkGreen,
                };

                gradient.InterpolationColors = colorblend;

                e.Graphics.FillRectangle(gradient, pnlStrengthBar.ClientRectangle);
                gradient.Dispose();

                var rest = ClientRectangle;

                rest.Location = new Point(strengthBarWidth, rest.Y);

                using (var restBrush = new SolidBrush(BackColor))
                {
                    e.Graphics.FillRectangle(restBrush, rest);
                }

            });


            // 
            // txtPassphrase
            // 
            resources.ApplyResources(txtPassphrase, StringTable.jp(951930583));
            tlpMain.SetColumnSpan(txtPassphrase, 2);
            txtPassphrase.Name = StringTable.jp(951930583);

            txtPassphrase.TextChanged += new EventHandler(OnPassphraseChanged);

            // 
            // txtUserId
            // 
            resources.ApplyResources(txtUserId, StringTable.jp(951930598));
            tlpMain.SetColumnSpan(txtUserId, 2);
            txtUserId.Name = StringTable.jp(951930598);

            txtUserId.TextChanged += new EventHandler((sender, e) => { UpdateValidity(); });

            // 
            // lblPasscheck
            // 
            resources.ApplyResources(lblPasscheck, StringTable.jp(951930613));
            lblPasscheck.Name = StringTable.jp(951930613);

            // 
            // lblStrength
            // 
            resources.ApplyResources(lblStrength, StringTable.jp(951930508));
            lblStrength.Name = StringTable.jp(951930508);

            // 
            // lblPassphrase
            // 
            resources.ApplyResources(lblPassphrase, StringTable.jp(951930530));
            lblPassphrase.Name = StringTable.jp(951930530);

            // 
            // lblUserId
            // 
            resources.ApplyResources(lblUserId, StringTable.jp(951930544));
            lblUserId.Name = StringTable.jp(951930544);

            // 
            // tlpMain
            // 
            resources.ApplyResources(tlpMain, StringTable.jp(951927623));
            tlpMain.BackColor = SystemColors.Control;
            tlpMain.Controls.Add(lblUserId, 0, 0);
            tlpMain.Controls.Add(lblPassphrase, 0, 1);
            tlpMain.Controls.Add(lblStrength, 0, 3);
            tlpMain.Controls.Add(lblPasscheck, 0, 2);
            tlpMain.Controls.Add(txtUserId, 1, 0);
            tlpMain.Controls.Add(txtPassphrase, 1, 1);
            tlpMain.Controls.Add(pnlStrengthBar, 1, 3);
            tlpMain.Controls.Add(pnlPasscheck, 1, 2);
            tlpMain.Controls.Add(progressBar, 0, 6);
            tlpMain.Controls.Add(btnPrimaryAction, 2, 5);
            tlpMain.Controls.Add(tlpCriteria, 1, 4);
            tlpMain.Controls.Add(btnSecondaryAction, 1, 5);
            tlpMain.Name = StringTable.jp(951927623);

            // 
            // btnSecondaryAction
            // 
            resources.ApplyResources(btnSecondaryAction, StringTable.jp(951941527));
            btnSecondaryAction.Name = StringTable.jp(951941527);
            btnSecondaryAction.UseVisualStyleBackColor = true;

            btnSecondaryAction.Click += new EventHandler(OnSecondaryButtonClick);

            // 
            // PasswordConfigPage
            // 
            resources.ApplyResources(this, StringTable.jp(951942252));
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(tlpMain);
            Description = StringTable.jp(951930446);
            Name = StringTable.jp(951930381);
            Title = StringTable.jp(951930401);

            VisibleChanged += new EventHandler(OnVisibleChanged);

            tlpCriteria.ResumeLayout(false);
            tlpCriteria.PerformLayout();
            ((ISupportInitialize)picCriterion4).EndInit();
            ((ISupportInitialize)picCriterion3).EndInit();
            ((ISupportInitialize)picCriterion2).EndInit();
            ((ISupportInitialize)picLength).EndInit();
            ((ISupportInitialize)picCriterion1).EndInit();
            pnlPasscheck.ResumeLayout(false);
            pnlPasscheck.PerformLayout();
            tlpMain.ResumeLayout(false);
            tlpMain.PerformLayout();
            ResumeLayout(false);
        }
    }

    internal sealed class InvalidConfigEventArgs : EventArgs
    {
        private InvalidConfigReason primaryReason = InvalidConfigReason.None;
        private InvalidConfigReason secondaryReason = InvalidConfigReason.None;

        internal InvalidConfigEventArgs(InvalidConfigReason reason = InvalidConfigReason.None)
        {
            SetPrimaryReason(reason);
            SetSecondaryReason(InvalidConfigReason.None);
        }

        public InvalidConfigReason GetPrimaryReason()
        {
            return primaryReason;
        }

        protected void SetPrimaryReason(InvalidConfigReason reason)
        {
            primaryReason = reason;
        }

        public InvalidConfigReason GetSecondaryReason()
        {
            return secondaryReason;
        }

        public void SetSecondaryReason(InvalidConfigReason reason)
        {
            secondaryReason = reason;
        }

        /// <summary>
        /// Merges the reasons with bitwise exclusive or, so a bit set in both reasons cancels out.
        /// </summary>
        public InvalidConfigReason GetCombinedReason()
        {
            return GetPrimaryReason() ^ GetSecondaryReason();
        }
    }
}
