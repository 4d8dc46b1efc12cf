/*
 * Shows a modal, custom-drawn replacement for the standard message box. Each static Show overload
 * builds an instance, sets the title, text and buttons through properties, then calls ShowDialog
 * and returns the chosen DialogResult. Setting the text wraps and centers it, recomputes the
 * button row and pins the form size; setting the buttons reads that row. So the text must be
 * assigned before the buttons, and a custom confirm caption after them. Every button click goes
 * through one handler, which takes the result from the button's Tag and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace NoteBoardLibrary
{
    public class MessageBoxEx : CCWin.SkinMain
    {
        private IContainer components = null;
        /// <summary>
        /// Y of the button row inside panelMain. It starts at 106, the designer Y of the buttons,
        /// is updated by ContentString and is read by MessageBoxButton.
        /// </summary>
        private int buttonLocationY;
        MessageBoxButtons buttons;
        private Panel panelMain;
        private PictureBox pictureBoxClose;
        private Label label_caption;
        private Label labelContent;
        private Button buttonConfirm;
        private Button buttonCancel;
        private Button buttonNo;
        public string TitleString
        {
            get { return this.label_caption.Text; }

            set { this.label_caption.Text = this.Text = value; }
        }
        public string ContentString
        {
            get { return this.labelContent.Text; }
            set
            {
                this.labelContent.AutoSize = true;
                this.labelContent.Text = value;
                // The text wraps when the measured label plus a 20 pixel margin is wider than the
                // form. It is split at 19 characters a line and 25 pixels per line, rounding up:
                // 40 characters give 40 / 19 = 2 remainder 2, so 3 lines and a height of 75.
                if (this.labelContent.Width + 20 > this.Width)//如果换行
                {
                    int length = value.Length;
                    int perLineWordNum = 19;
                    int lineHeight = 25;

                    int numLine = length - ((length / perLineWordNum) * perLineWordNum) == 0 ? (length / perLineWordNum) : ((length / perLineWordNum) + 1);
                    labelContent.AutoSize = false;
                    labelContent.Width = this.Width - 20;
                    labelContent.Height = lineHeight * numLine;
                }
                // Centers the label across the panel and vertically in the space above the confirm
                // button; both are in panel coordinates.
                this.labelContent.Location = new Point((this.panelMain.Width - this.labelContent.Width) / 2, (buttonConfirm.Location.Y - this.labelContent.Height) / 2);
                // The button row goes 41 pixels below the text, and the form height 84 below the
                // row; equal minimum and maximum sizes pin the form. With the designer label
                // height of 19: Y = (106 - 19) / 2 = 43, the row is 43 + 19 + 41 = 103, and the
                // height is 187.
                int localY = this.labelContent.Location.Y + this.labelContent.Height + 41;
                if (buttonLocationY != localY)
                {
                    buttonLocationY = localY;
                    this.MaximumSize = new Size(this.Width, this.buttonLocationY + 84);
                    this.MinimumSize = this.MaximumSize;
                }
            }
        }
        /// <summary>
        /// MessageBoxButton overwrites the confirm caption, so set this after it, as the Show
        /// overloads that take both do.
        /// </summary>
        public string ButtonConfirmText
        {
            get { return buttonConfirm.Text; }
            set
            {
                buttonConfirm.Text = value;
            }
        }
        /// <summary>
        /// Shows the buttons for the choice and stores in each Tag the DialogResult that
        /// button_Click returns. It places the confirm button on buttonLocationY: X 108 when alone,
        /// 134 beside Cancel, 11 as the first of three. The close box shows only for YesNoCancel.
        /// Other values are just stored and leave the controls as they were.
        /// </summary>
        public MessageBoxButtons MessageBoxButton
        {
            get { return this.buttons; }
            set
            {
                this.buttons = value;
                switch (value)
                {
                    case MessageBoxButtons.OK:
                        {
                            this.buttonConfirm.Visible = true;
                            this.buttonCancel.Visible = false;
                            this.buttonNo.Visible = false;
                            this.pictureBoxClose.Visible = false;
                            this.buttonConfirm.Tag = DialogResult.OK;
                            this.buttonConfirm.Location = new Point(108, this.buttonLocationY);
                            this.buttonConfirm.Text = "确定";
                            break;
                        }
                    case MessageBoxButtons.OKCancel:
                        {
                            this.buttonConfirm.Visible = true;
                            this.buttonCancel.Visible = true;
                            this.buttonNo.Visible = false;
                            this.pictureBoxClose.Visible = false;
                            this.buttonConfirm.Tag = DialogResult.OK;
                            this.buttonCancel.Tag = DialogResult.Cancel;
                            this.buttonConfirm.Location = new Point(134, buttonLocationY);
                            this.buttonConfirm.Text = "确定";
                            this.buttonCancel.Text = "取消";
                            break;
                        }
                    case MessageBoxButtons.YesNo:
                        {
                            this.buttonConfirm.Visible = true;
                            this.buttonCancel.Visible = true;
                            this.buttonNo.Visible = false;
                            this.pictureBoxClose.Visible = false;
                            this.buttonConfirm.Tag = DialogResult.Yes;
                            this.buttonCancel.Tag = DialogResult.No;
                            this.buttonConfirm.Location = new Point(134, buttonLocationY);
                            this.buttonConfirm.Text = "是";
                            this.buttonCancel.Text = "否";
                            break;
                        }
                    case MessageBoxButtons.YesNoCancel:
                        {
                            this.buttonConfirm.Visible = true;
                            this.buttonCancel.Visible = true;
                            this.buttonNo.Visible = true;
                            this.pictureBoxClose.Visible = true;
                            this.buttonConfirm.Tag = DialogResult.Yes;
                            this.buttonNo.Tag = DialogResult.No;
                            this.buttonCancel.Tag = DialogResult.Cancel;
                            this.buttonConfirm.Location = new Point(11, buttonLocationY);
                            this.buttonConfirm.Text = "是";
                            this.buttonNo.Text = "否";
                            this.buttonCancel.Text = "取消";
                            break;
                        }
                }
            }
        }
        public Size ContentTextSize
        {
            get { return this.labelContent.Size; }
        }
        /// <summary>
        /// Raised by button_Click only for the confirm button, before the result is set and the
        /// form closes.
        /// </summary>
        public event EventHandler buttonConfirmClicked;
        public MessageBoxEx()
        {
            InitializeComponent();
            this.buttonLocationY = 106;
        }
        /// <summary>
        /// Runs the parameterless constructor first so the controls exist. Only for a non-null
        /// owner does it recolor from NoteConfig: the form and its top-level controls get
        /// BackColor3, and panelMain and its controls get BackColor. Overloads that take an owner
        /// but call the parameterless constructor keep the designer colors.
        /// </summary>
        public MessageBoxEx(IWin32Window owner):this()
        {
            if (owner != null)
            {
                NoteConfig config = new NoteConfig();
                this.BackColor = config.BackColor3;
                foreach (Control co in Controls)
                {
                    co.ForeColor = config.ForeColor;
                    co.BackColor = config.BackColor3;
                }
                foreach (Control co in this.panelMain.Controls)
                {
                    co.ForeColor = config.ForeColor;
                    co.BackColor = config.BackColor;
                }
                this.panelMain.BackColor = config.BackColor;
            }
        }
        public static DialogResult Show(string text)
        {
            MessageBoxEx msgBoxEx = new MessageBoxEx() { TitleString = string.Empty, ContentString = text };
            return msgBoxEx.ShowDialog();
        }
        /// <summary>
        /// With fixSize false the maximum is raised to 1920 by 1080 and the form is sized from the
        /// text: a 200 by 19 label gives 272 by 38. The minimum size still applies.
        /// </summary>
        public static DialogResult Show(string text, bool fixSize)
        {
            MessageBoxEx msgBoxEx = new MessageBoxEx();
            msgBoxEx.TitleString = string.Empty;
            msgBoxEx.ContentString = text;
            if (!fixSize) 
            {
                msgBoxEx.MaximumSize = new System.Drawing.Size(1920, 1080);
                msgBoxEx.Size = new System.Drawing.Size((msgBoxEx.ContentTextSize.Width) + 72, msgBoxEx.ContentTextSize.Height * 2);
            }
            return msgBoxEx.ShowDialog();
        }

        public static DialogResult Show(string text, string title)
        {
            MessageBoxEx msgBoxEx = new MessageBoxEx() { TitleString = title, ContentString = text };
            return msgBoxEx.ShowDialog();
        }
        public static DialogResult Show(IWin32Window owner, string text)
        {
            MessageBoxEx msgBoxEx = new MessageBoxEx(owner) { TitleString = string.Empty, ContentString = text };
            return msgBoxEx.ShowDialog(owner);
        }
        public static DialogResult Show(IWin32Window owner, string text, string title)
        {
            MessageBoxEx msgBoxEx = new MessageBoxEx(owner) { TitleString = title, ContentString = text };
            return msgBoxEx.ShowDialog(owner);
        }

        public static DialogResult Show(IWin32Window owner,string text,string title,System.Drawing.Size size)
        {
            // Size is assigned before the text, so the wrap test uses the given width.
            // ContentString fits the size limits to the text, so the given size is set again.
            MessageBoxEx msgBoxEx = new MessageBoxEx(owner) { MaximumSize=size,MinimumSize=size,Size=size,TitleString = title, ContentString = text };
            msgBoxEx.MaximumSize = msgBoxEx.MinimumSize = size;
            return msgBoxEx.ShowDialog(owner);
        }

        public static DialogResult Show(IWin32Window owner, string text, string title, MessageBoxButtons buttons)
        {
            MessageBoxEx msgBoxEx = new MessageBoxEx(owner) { TitleString = title, ContentString = text, MessageBoxButton = buttons };
            return msgBoxEx.ShowDialog(owner);
        }
        /// <summary>
        /// The buttons stay as the designer built them, so the confirm button is the only one of
        /// the three that shows; its Tag is unset, so a click returns OK.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string title, string buttonConfirmText)
        {
            MessageBoxEx msgBoxEx = new MessageBoxEx() { TitleString = title, ContentString = text, ButtonConfirmText = buttonConfirmText };
            return msgBoxEx.ShowDialog(owner);
        }
        public static DialogResult Show(IWin32Window owner, string text, string title, string buttonConfirmText, MessageBoxButtons buttons)
        {
            MessageBoxEx msgBoxEx = new MessageBoxEx() { TitleString = title, ContentString = text, MessageBoxButton = buttons, ButtonConfirmText = buttonConfirmText };
            return msgBoxEx.ShowDialog(owner);
        }
        public static DialogResult Show(IWin32Window owner, string text, string title, string buttonConfirmText, MessageBoxButtons buttons, EventHandler confirmEventFunction)
        {
            MessageBoxEx msgBoxEx = new MessageBoxEx();
            msgBoxEx.TitleString = title;
            msgBoxEx.ContentString = text;
            msgBoxEx.MessageBoxButton = buttons;
            msgBoxEx.ButtonConfirmText = buttonConfirmText;
            msgBoxEx.buttonConfirmClicked += confirmEventFunction;
            return msgBoxEx.ShowDialog(owner);
        }
        /// <summary>
        /// Bounds test in the control's own coordinates, edges included: a 36 by 28 box accepts X
        /// from 0 to 36 and Y from 0 to 28.
        /// </summary>
        private bool ControlIsContainLocationRelativeItself(Control control, Point location)
        {
            if (location.X < 0 || location.X > control.Width) return false;
            if (location.Y < 0 || location.Y > control.Height) return false;
            return true;
        }
        /// <summary>
        /// Shared by all three buttons. A Tag that is not a DialogResult, such as the unset one on
        /// a new instance, gives OK.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            if (sender == buttonConfirm)
            {
                if (buttonConfirmClicked != null)
                {
                    buttonConfirmClicked(this, EventArgs.Empty);
                }
            }
            object tag = ((Button)sender).Tag;
            this.DialogResult = tag is DialogResult ? (DialogResult)tag : DialogResult.OK;
            this.Close();
        }
        /// <summary>
        /// Mouse up goes to the pressed control even after the pointer leaves it. The bounds test
        /// therefore lets a release outside the box skip the close.
        /// </summary>
        private void pictureBoxClose_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.ControlIsContainLocationRelativeItself((Control)sender, e.Location))
            {
                this.DialogResult = DialogResult.Cancel;
                Close();
            }
        }
        private void pictureBoxClose_MouseDown(object sender, MouseEventArgs e)
        {
            ((PictureBox)sender).BackColor = Color.Red;
        }
        private void pictureBoxClose_MouseEnter(object sender, EventArgs e)
        {
            ((PictureBox)sender).BackColor = Color.LightCoral;
        }
        private void pictureBoxClose_MouseLeave(object sender, EventArgs e)
        {
            ((PictureBox)sender).BackColor = Color.Transparent;
        }
        /// <summary>
        /// KeyPreview, set in InitializeComponent, sends Escape here before the focused control
        /// sees it. If the caption label has focus, Escape closes the form; otherwise it selects
        /// that label.
        /// </summary>
        private void MessageBoxEx_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (!this.label_caption.Focused) this.label_caption.Select();
                else this.Close();
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout: a 290 by 190 form fixed by equal minimum and maximum sizes, half
        /// opacity, centered on its parent, with Enter bound to confirm through AcceptButton.
        /// panelMain is anchored on all sides and its buttons to its bottom, so the buttons follow
        /// the panel when ContentString resizes the form.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoteBoardLibrary.MessageBoxEx));
            this.panelMain = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelContent = new System.Windows.Forms.Label();
            this.buttonConfirm = new System.Windows.Forms.Button();
            this.pictureBoxClose = new System.Windows.Forms.PictureBox();
            this.label_caption = new System.Windows.Forms.Label();
            this.buttonNo = new System.Windows.Forms.Button();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxClose)).BeginInit();
            this.SuspendLayout();
            this.panelMain.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.panelMain.BackColor = System.Drawing.Color.FromArgb(58, 58, 58);
            this.panelMain.Controls.Add(this.buttonNo);
            this.panelMain.Controls.Add(this.buttonCancel);
            this.panelMain.Controls.Add(this.labelContent);
            this.panelMain.Controls.Add(this.buttonConfirm);
            this.panelMain.Location = new System.Drawing.Point(4, 42);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(282, 144);
            this.panelMain.TabIndex = 0;
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonCancel.BackColor = System.Drawing.Color.FromArgb(68, 68, 68);
            this.buttonCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatAppearance.BorderSize = 0;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonCancel.ForeColor = System.Drawing.Color.White;
            this.buttonCancel.Location = new System.Drawing.Point(205, 106);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(65, 30);
            this.buttonCancel.TabIndex = 26;
            this.buttonCancel.Text = "取消";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Visible = false;
            this.buttonCancel.Click += new System.EventHandler(this.button_Click);
            this.labelContent.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelContent.AutoSize = true;
            this.labelContent.Cursor = System.Windows.Forms.Cursors.Default;
            this.labelContent.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelContent.ForeColor = System.Drawing.Color.White;
            this.labelContent.Location = new System.Drawing.Point(122, 46);
            this.labelContent.Name = "labelContent";
            this.labelContent.Size = new System.Drawing.Size(37, 19);
            this.labelContent.TabIndex = 25;
            this.labelContent.Text = "内容";
            this.buttonConfirm.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonConfirm.BackColor = System.Drawing.Color.FromArgb(68, 68, 68);
            this.buttonConfirm.Cursor = System.Windows.Forms.Cursors.Default;
            this.buttonConfirm.FlatAppearance.BorderSize = 0;
            this.buttonConfirm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonConfirm.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonConfirm.ForeColor = System.Drawing.Color.White;
            this.buttonConfirm.Location = new System.Drawing.Point(108, 106);
            this.buttonConfirm.Name = "buttonConfirm";
            this.buttonConfirm.Size = new System.Drawing.Size(65, 30);
            this.buttonConfirm.TabIndex = 24;
            this.buttonConfirm.Text = "确定";
            this.buttonConfirm.UseVisualStyleBackColor = false;
            this.buttonConfirm.Click += new System.EventHandler(this.button_Click);
            this.pictureBoxClose.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.pictureBoxClose.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxClose.Cursor = System.Windows.Forms.Cursors.Default;
            this.pictureBoxClose.Image = NoteBoardLibrary.Properties.Resources.close;
            this.pictureBoxClose.Location = new System.Drawing.Point(254, 0);
            this.pictureBoxClose.Name = "pictureBoxClose";
            this.pictureBoxClose.Size = new System.Drawing.Size(36, 28);
            this.pictureBoxClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBoxClose.TabIndex = 10;
            this.pictureBoxClose.TabStop = false;
            this.pictureBoxClose.Tag = "";
            this.pictureBoxClose.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxClose_MouseDown);
            this.pictureBoxClose.MouseEnter += new System.EventHandler(this.pictureBoxClose_MouseEnter);
            this.pictureBoxClose.MouseLeave += new System.EventHandler(this.pictureBoxClose_MouseLeave);
            this.pictureBoxClose.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxClose_MouseUp);
            this.label_caption.AutoSize = true;
            this.label_caption.Cursor = System.Windows.Forms.Cursors.Default;
            this.label_caption.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label_caption.ForeColor = System.Drawing.Color.White;
            this.label_caption.Location = new System.Drawing.Point(12, 8);
            this.label_caption.Name = "label_caption";
            this.label_caption.Size = new System.Drawing.Size(50, 26);
            this.label_caption.TabIndex = 11;
            this.label_caption.Text = "标题";
            this.buttonNo.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonNo.BackColor = System.Drawing.Color.FromArgb(68, 68, 68);
            this.buttonNo.Cursor = System.Windows.Forms.Cursors.Default;
            this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonNo.FlatAppearance.BorderSize = 0;
            this.buttonNo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonNo.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonNo.ForeColor = System.Drawing.Color.White;
            this.buttonNo.Location = new System.Drawing.Point(108, 106);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(65, 30);
            this.buttonNo.TabIndex = 28;
            this.buttonNo.Text = "否";
            this.buttonNo.UseVisualStyleBackColor = false;
            this.buttonNo.Visible = false;
            this.buttonNo.Click += new System.EventHandler(this.button_Click);
            base.AcceptButton = this.buttonConfirm;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(58, 58, 58);
            base.ClientSize = new System.Drawing.Size(290, 190);
            base.Controls.Add(this.label_caption);
            base.Controls.Add(this.pictureBoxClose);
            base.Controls.Add(this.panelMain);
            base.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            base.KeyPreview = true;
            this.MaximumSize = new System.Drawing.Size(290, 190);
            this.MinimumSize = new System.Drawing.Size(290, 190);
            base.Name = "MessageBoxEx";
            base.Opacity = 0.5;
            base.ShowIcon = false;
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "MessageBoxEx";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MessageBoxEx_KeyDown);
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxClose)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
