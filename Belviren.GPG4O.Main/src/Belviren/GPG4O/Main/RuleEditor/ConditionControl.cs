/*
 * Builds one editable condition row. Two drop-down lists choose the joining operator and the match
 * kind, a text box takes the pattern, and a side panel shows whether that text is usable. Callers
 * read and write the list choices as indexes and the text through properties. Any text change,
 * including one made through TextData, recolours the panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Belviren.GPG4O.Main.RuleEditor
{
	public class ConditionControl : UserControl
	{
		private IContainer components;

        private ComboBox typeComboBox;

        private ComboBox likeComboBox;

        private TextBox textBox;

        private Button deleteButton;

        private Panel statusPanel;

        private ToolTip toolTip;

        public ConditionControl()
		{
            InitializeComponent();
			AddType(AppResources.UseAND);
            // OR, added second at index 1, is the default join; Equal, at index 0, is the default
            // match.
            this.SelectedType = AddType(AppResources.UseOR);
			AddType(AppResources.UseXOR);
			this.SelectedLike = AddLike(AppResources.LikeEqual);
			AddLike(AppResources.LikeContains);
			AddLike(AppResources.LikeRegEx);
			AddLike(AppResources.LikeRegmask);
			// Runs after InitializeComponent, so the shared invalid colour replaces the colour the
			// designer code set.
			this.statusPanel.BackColor = RuleEdit.InvalidInputColor;
		}

        public int SelectedType
		{
			get
			{
				return this.typeComboBox.SelectedIndex;
			}
			set
			{
				this.typeComboBox.SelectedIndex = value;
			}
		}

        public int SelectedLike
		{
			get
			{
				return this.likeComboBox.SelectedIndex;
			}
			set
			{
				this.likeComboBox.SelectedIndex = value;
			}
		}

        public string TextData
		{
			get
			{
				return this.textBox.Text;
			}
			set
            {
                // Null becomes empty and only spaces are trimmed, so tabs stay; the assignment
                // raises TextChanged, which keeps the panel colour in step.
                this.textBox.Text = (value ?? string.Empty).Trim(new char[] {' '});
            }
		}

        public bool DeleteButtonVisibility
		{
			get
			{
				return this.deleteButton.Visible;
			}
			set
			{
				this.deleteButton.Visible = value;
			}
		}

        private int AddType(string text)
        {
            return this.typeComboBox.Items.Add(text);
        }

		private int AddLike(string text)
		{
			return this.likeComboBox.Items.Add(text);
		}

		private void DeleteButtonClick(object sender, EventArgs e)
		{
			// Disposes the whole row, not just the button.
			base.Dispose();
		}

		private void TextBoxTextChanged(object sender, EventArgs e)
		{
            if (this.textBox.Text.TrimStart(new char[] {' '}).TrimEnd(new char[] {' '}).Length >= 1)
			{
				this.statusPanel.BackColor = Color.LightGreen;
				return;
			}
            this.statusPanel.BackColor = RuleEdit.InvalidInputColor;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ConditionControl));
			this.typeComboBox = new ComboBox();
            this.likeComboBox = new ComboBox();
			this.textBox = new TextBox();
			this.deleteButton = new Button();
			this.statusPanel = new Panel();
			this.toolTip = new ToolTip(this.components);

			base.SuspendLayout();

			this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.typeComboBox.FormattingEnabled = true;
			componentResourceManager.ApplyResources(this.typeComboBox, "comboBox1");
			this.typeComboBox.Name = "comboBox1";
			this.toolTip.SetToolTip(this.typeComboBox, componentResourceManager.GetString("comboBox1.ToolTip"));

			this.likeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.likeComboBox.FormattingEnabled = true;
			componentResourceManager.ApplyResources(this.likeComboBox, "comboBox2");
			this.likeComboBox.Name = "comboBox2";
            this.toolTip.SetToolTip(this.likeComboBox, componentResourceManager.GetString("comboBox2.ToolTip"));

			componentResourceManager.ApplyResources(this.textBox, "TextBox1");
			this.textBox.Name = "TextBox1";
            this.toolTip.SetToolTip(this.textBox, componentResourceManager.GetString("TextBox1.ToolTip"));
			this.textBox.TextChanged += new EventHandler(TextBoxTextChanged);

			this.deleteButton.Image = AppResources.delete;
			componentResourceManager.ApplyResources(this.deleteButton, "Button1");
			this.deleteButton.Name = "Button1";
            this.toolTip.SetToolTip(this.deleteButton, componentResourceManager.GetString("Button1.ToolTip"));
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new EventHandler(DeleteButtonClick);

			this.statusPanel.BackColor = Color.FromArgb(255, 128, 128);
			componentResourceManager.ApplyResources(this.statusPanel, "panel1");
			this.statusPanel.Name = "panel1";
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.typeComboBox);
            base.Controls.Add(this.likeComboBox);
			base.Controls.Add(this.textBox);
			base.Controls.Add(this.deleteButton);
			base.Controls.Add(this.statusPanel);
			base.Name = "ConditionControl";
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
