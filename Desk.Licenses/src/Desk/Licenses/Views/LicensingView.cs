/*
 * Prompts for a license key in a small always-on-top dialog, checks that it parses as a Guid, and
 * asks a license service to pre-check it for the product and system passed to the constructor.
 * Typing, pasting and other key input all pass through CleanTextBoxContent, which keeps only
 * hexadecimal digits in the masked box. The OK button handler calls LicenseServiceClient, stores
 * the answer in _Check, logs it through the optional Log wrapper and shows a summary. It sets
 * DialogResult to OK only when the check succeeds. Check and LicenseKey expose the result and the
 * entered key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;

using Desk.Licenses;
using Desk.Licenses.Model.Checked;
using Desk.Licenses.Contracts;
using Desk.Licenses.Client2;
using App.Licensing;
using Desk.Licenses._localization;
using System.Collections;
using System.Drawing;

namespace Desk.Licenses.Views
{
    public class LicensingView : Form
    {
        #region Private Fields

        private ILogWrapper _Log;
        /// <summary>
        /// Result of the most recent service call that returned; it stays null until the first call
        /// returns, and a call that throws leaves it unchanged.
        /// </summary>
        private PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult _Check;
        private bool _IsOffline = false;

        private readonly string _productName;
        private readonly string _systemID;

        private IContainer components = null;
        private Button btnOk;
        private MaskedTextBox maskedTextBox1;

        #endregion

        #region Public Properties

        public ILogWrapper Log
        {
            get { return _Log; }
            set { _Log = value; }
        }

        #endregion
        #region Private Methods (General)

        /// <summary>
        /// Writes every public readable property and public field of obj through the string
        /// overload, one line each. Sequences of strings are joined by JoinEnumerable, and null
        /// values are written as "=null". It returns before any reflection when no logger is set.
        /// </summary>
        private void WriteLogInfo(object obj)
            {
            if (Log == null)
                return;

            var props = obj.GetType().GetProperties();
            // A string argument binds to the WriteLogInfo(string) overload, so this call and the
            // ones below log directly instead of recursing into the reflection dump.
            this.WriteLogInfo($"object of type {obj.GetType().Name}");
            foreach (var prop in props)
                {
                if (prop.CanRead)
                    {
                    var val = prop.GetValue(obj);
                    if (val != null)
                        {
                        if (val is IEnumerable<string>)
                            {
                            this.WriteLogInfo($"- {prop.Name}=\"{JoinEnumerable(val as IEnumerable<string>)}");
                            }
                        else
                            {
                            this.WriteLogInfo($"- {prop.Name}=\"{val.ToString()}");
                            }
                        }
                    else
                        {
                        this.WriteLogInfo($"- {prop.Name}=null");
                        }
                    }
                }

            foreach (var fld in obj.GetType().GetFields())
                {
                var val = fld.GetValue(obj);
                if (val != null)
                    {
                    if (val is IEnumerable<string>)
                        {
                        this.WriteLogInfo($"- {fld.Name}=\"{JoinEnumerable(val as IEnumerable<string>)}");
                        }
                    else
                        {
                        this.WriteLogInfo($"- {fld.Name}=\"{val.ToString()}");
                        }
                    }
                else
                    {
                    this.WriteLogInfo($"- {fld.Name}=null");
                    }
                }
            }

        /// <summary>
        /// Quotes each item and joins the items with comma-space, so ["a","b"] gives "a", "b"; an
        /// empty sequence gives an empty string.
        /// </summary>
        private string JoinEnumerable(IEnumerable<string> ienum)
            {
            return String.Join(", ", ienum.Select(i => $"\"{i}\""));
            }

        private void WriteLogInfo(string msg)
            {
            // Log may be null, and the null-conditional call makes logging optional for every
            // caller.
            Log?.Debug(msg);
            }

        private void WriteLogError(Exception ex)
            {
            Log?.Error(ex);
            }

        #endregion

        public PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult Check
            {
            get { return _Check; }
            private set { _Check = value; }
            }

        public string LicenseKey
            {
            get { return maskedTextBox1.Text; }
            }

        public bool IsOffline
            {
            get { return _IsOffline; }
            private set { _IsOffline = value; }
            }

        public LicensingView(string productname, string systemID)
            {
            // InitializeStrings must follow InitializeComponent, since it reads the Name and Text
            // values that InitializeComponent sets.
            InitializeComponent();
            InitializeStrings();

            _systemID = systemID;
            _productName = productname;
            }

        private void InitializeStrings()
            {
            // Looks up localized text under keys such as "LicensingView.btnOk" and
            // "LicensingView", passing the current text as the fallback.
            btnOk.Text = Messages.LookupText(this.Name + "." + btnOk.Name, btnOk.Text);
            this.Text = Messages.LookupText(this.Name, this.Text);
            }

        private void HandlePreCheckButtonClick(object sender, EventArgs e)
            {

            // There are two guards: empty or whitespace text shows a warning, and text that
            // Guid.TryParse rejects shows a stop icon. Neither case contacts the service.
            string key = maskedTextBox1.Text;
            if (string.IsNullOrWhiteSpace(key))
                {
                MessageBox.Show("Bitte geben Sie einen gültigen Lizenzschlüssel an!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
                }

            Guid val;
            if(!Guid.TryParse(key, out val))
                {
                MessageBox.Show("Bitte geben Sie einen gültigen Lizenzschlüssel an!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
                }


            WriteLogInfo("Click on pre check license");

            // Disabling the form blocks a second click while the synchronous service call runs.
            // DoEvents lets the wait cursor and the disabled state paint first.
            this.Cursor = Cursors.WaitCursor;
            this.Enabled = false;
            Application.DoEvents();
            try
                {
                WriteLogInfo("Pre-Checking license " + maskedTextBox1.Text + " for " + _productName + " ON " + _systemID + "...");
                _Check = new LicenseServiceClient(_systemID, _productName, Log)
                    .PreCheckLicenseKey(maskedTextBox1.Text);

                WriteLogInfo(_Check.ToString());
                }
            catch (Exception ex)
                {
                // Exceptions are only logged, not rethrown, so the result block below still runs
                // and shows the failure message when _Check is null.
                WriteLogError(ex);
                }
            finally
                {
                this.Cursor = Cursors.Default;
                this.Enabled = true;
                Application.DoEvents();
                }

            try
                {
                // TopMost is dropped while message boxes are shown so that this form does not
                // cover them. The finally block restores it on every return path.
                TopMost = false;
                if (_Check != null)
                    {
                    WriteLogInfo(_Check);

                    if (_Check.Success)
                        {
                        // Without an expiry date, the summary leaves out the valid-until line;
                        // otherwise the date is appended in short date format. The type line shows
                        // the development text when ParseLicenseType returns Develop and the
                        // production text for any other value.
                        if (!_Check.ExpiriDate.HasValue)
                            {
                            MessageBox.Show(Messages.LicenseActivationSuccessful + Environment.NewLine +
                                            Messages.Customer + _Check.Customer + "/ " + _Check.Matchcode + Environment.NewLine +
                                            Messages.Product + _productName + Environment.NewLine +
                                            Messages.Type + (LicenseParser.ParseLicenseType(_Check.Type) == LicenseType.Develop ? "Development Licence!" : "Production Licence"),
                                            Messages.Licensing, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        else
                            {
                            MessageBox.Show(Messages.LicenseActivationSuccessful + Environment.NewLine +
                                            Messages.Customer + _Check.Customer + "/ " + _Check.Matchcode + Environment.NewLine +
                                            Messages.Product + _productName + Environment.NewLine +
                                            Messages.Type + (LicenseParser.ParseLicenseType(_Check.Type) == LicenseType.Develop ? "Development Licence!" : "Production Licence") + 
                                            Environment.NewLine + Messages.LicenseIsValidUntil + _Check.ExpiriDate.Value.ToShortDateString(),
                                            Messages.Licensing, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }

                        // Setting DialogResult closes the form when it was shown modally. The
                        // failure paths leave the form open for another attempt.
                        this.DialogResult = DialogResult.OK;
                        return;
                        }

                    MessageBox.Show(Messages.LicenseActivationNotSuccessful,
                        Messages.Licensing, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                    }

                WriteLogInfo("Pre-Checking failed with Response null");
                MessageBox.Show(Messages.LicenseActivationNotSuccessful,
                    Messages.Licensing, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            finally
                {
                TopMost = true;
                }


            }




        private void maskedTextBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void maskedTextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // Paste replaces the whole text with the clipboard text instead of inserting at the
            // caret, cut copies and then clears, and copy only copies. After any key down, the
            // cleaning pass runs.
            if (e.Control && e.KeyCode == Keys.V)
            {
                if (Clipboard.ContainsText())
                    maskedTextBox1.Text = Clipboard.GetText();
            }
            else if (e.Control && e.KeyCode == Keys.X)
            {
                Clipboard.SetText(maskedTextBox1.Text);
                maskedTextBox1.Text = string.Empty;
            }
            else if (e.Control && e.KeyCode == Keys.C)
            {
                Clipboard.SetText(maskedTextBox1.Text);
            }

            CleanTextBoxContent();
        }

        /// <summary>
        /// Keeps only 0-9, a-f and A-F and drops every other character, so "12 g4" becomes "124".
        /// Text is reassigned only when it differs, because the assignment raises TextChanged,
        /// which calls back here; that second pass finds nothing to remove and stops.
        /// </summary>
        private void CleanTextBoxContent()
            {
            var txt = maskedTextBox1.Text;
            if (string.IsNullOrWhiteSpace(txt))
            { return; }

            var chars = txt.ToCharArray()
                    .Where(c =>
                        {
                        return (c >= '0' && c <= '9')
                            || (c >= 'a' && c <= 'f')
                            || (c >= 'A' && c <= 'F');
                        })
                    .ToList();

            var newTxt = string.Join("", chars);

            if (txt != newTxt)
                maskedTextBox1.Text = newTxt;
            }

        private void maskedTextBox1_MaskInputRejected(object sender, MaskInputRejectedEventArgs e)
            {
            }

        private void maskedTextBox1_TextChanged(object sender, EventArgs e)
            {
            // Fires for typed and programmatic changes alike, including the assignments made by
            // the cleaning pass itself.
            CleanTextBoxContent();
            }

        protected override void Dispose(bool disposing)
        {
            // Releases the components container only on explicit disposal, then lets Form dispose
            // its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the button and the masked box and wires their events. The mask has 8-4-4-4-12
        /// positions separated by hyphens, matching the hyphenated Guid layout that the click
        /// handler parses. The form starts centered on screen and always on top.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.maskedTextBox1 = new System.Windows.Forms.MaskedTextBox();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Image = global::Desk.Licenses.Properties.Resources.Accept_32x32;
            this.btnOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOk.Location = new System.Drawing.Point(401, 57);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(156, 34);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.HandlePreCheckButtonClick);
            // 
            // maskedTextBox1
            // 
            this.maskedTextBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox1.Location = new System.Drawing.Point(12, 12);
            this.maskedTextBox1.Mask = "AAAAAAAA-AAAA-AAAA-AAAA-AAAAAAAAAAAA";
            this.maskedTextBox1.Name = "maskedTextBox1";
            this.maskedTextBox1.Size = new System.Drawing.Size(545, 33);
            this.maskedTextBox1.TabIndex = 3;
            this.maskedTextBox1.MaskInputRejected += new System.Windows.Forms.MaskInputRejectedEventHandler(this.maskedTextBox1_MaskInputRejected);
            this.maskedTextBox1.TextChanged += new System.EventHandler(this.maskedTextBox1_TextChanged);
            this.maskedTextBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.maskedTextBox1_KeyDown);
            this.maskedTextBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.maskedTextBox1_KeyPress);
            // 
            // LicensingView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(569, 103);
            this.Controls.Add(this.maskedTextBox1);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicensingView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Licensing";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        }
}
