using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using System;
using System.Drawing;
using System.IO;

namespace App.Dialogs
{
    internal class ImagePreviewDialog : XtraForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private FormAssistant fileAssistant;
        private PictureEdit pictureEdit;
        private TextEdit txtKey;
        private SimpleButton btnOk;

        public string GetInputText()
        {
            return txtKey.Text;
        }

        public ImagePreviewDialog(string base64Photo)
        {
            InitializeComponent();

            InitCaption();
            InitFromResource(base64Photo);
        }

        private void InitCaption()
        {
            // Buttons
            btnOk.Text = Desk.Licenses._localization.Messages.LookupText(this.Name + ".btnOk." + btnOk.Name, btnOk.Text);
            // other
            this.Text = Desk.Licenses._localization.Messages.LookupText(this.Name, this.Text);
        }

        private void InitFromResource(string base64Photo)
        {
            Bitmap bmp = FromBase64(base64Photo);
            pictureEdit.Image = bmp;
        }

        /// <summary>
        /// Преобразовать изображение из строки
        /// </summary>
        /// <param name="value">Строка</param>
        /// <returns>Битовое изображение</returns>
        private Bitmap FromBase64(string value)
        {
            Bitmap bmp = null;
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(value)) { Position = 0 };
            // A copy, so that the image no longer needs the stream that is closed here.
            using (Image image = Bitmap.FromStream(ms))
                bmp = new Bitmap(image);
            ms.Close();

            return bmp;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                pictureEdit.Image?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileAssistant = new DevExpress.XtraBars.FormAssistant();
            this.pictureEdit = new DevExpress.XtraEditors.PictureEdit();
            this.txtKey = new DevExpress.XtraEditors.TextEdit();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtKey.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureEdit
            // 
            this.pictureEdit.Location = new System.Drawing.Point(12, 12);
            this.pictureEdit.Name = "pictureEdit";
            this.pictureEdit.Properties.AllowFocused = false;
            this.pictureEdit.Properties.ShowEditMenuItem = DevExpress.Utils.DefaultBoolean.False;
            this.pictureEdit.Properties.ShowMenu = false;
            this.pictureEdit.Properties.ShowZoomSubMenu = DevExpress.Utils.DefaultBoolean.False;
            this.pictureEdit.Size = new System.Drawing.Size(208, 165);
            this.pictureEdit.TabIndex = 3;
            // 
            // txtKey
            // 
            this.txtKey.Location = new System.Drawing.Point(12, 183);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new System.Drawing.Size(127, 20);
            this.txtKey.TabIndex = 4;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(145, 181);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "OK";
            // 
            // ImagePreviewDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(232, 215);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.pictureEdit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImagePreviewDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ImagePreviewDialog";
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtKey.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
