/*
 * Shows a dialog where the user enters a license key and checks it against a license service.
 * Pressing the activate button builds a service client from the product and service address given
 * to the constructor and pre-checks the key. The result is stored in Check, dumped to the logger
 * by reflection, and reported in a localized message box. Only a successful check sets
 * DialogResult to OK, so the caller reads Check and GetEnteredKey afterwards. Every log helper
 * does nothing while no logger has been set through SetLogger.
 */
namespace LicenseActivation
{
    internal class LicenseActivationForm : DevExpress.XtraEditors.XtraForm
    {
        private Desk.Licenses.Contracts.ILogWrapper logger;

        public Desk.Licenses.Contracts.ILogWrapper GetLogger() => logger;

        public void SetLogger(Desk.Licenses.Contracts.ILogWrapper value)
        {
            logger = value;
        }

        /// <summary>
        /// Writes a debug line with the object's type name, then one line for each readable public
        /// property and each public field. String sequences are joined by JoinValues, other values
        /// use ToString, and nulls get their own line. It returns before any reflection work when
        /// there is no logger, and it is called only with a non-null Check.
        /// </summary>
        private void LogObject(object obj)
        {
            if (GetLogger() == null)
            {
                return;
            }

            System.Reflection.PropertyInfo[] properties = obj.GetType().GetProperties();

            LogDebug(PropertyNames.StringTable.Get(unchecked(500468159 - -1407346314) ^ 1907815029) + obj.GetType().Name);

            foreach (System.Reflection.PropertyInfo property in properties)
            {
                // Properties without a getter are skipped, because GetValue would throw on them.
                if (property.CanRead)
                {
                    object value = property.GetValue(obj);

                    if (value != null)
                    {
                        // A plain string is IEnumerable<char>, not IEnumerable<string>, so it
                        // falls through to the ToString branch and is logged whole.
                        if (value is System.Collections.Generic.IEnumerable<string>)
                        {
                            LogDebug(PropertyNames.StringTable.Get(1778666412 ^ 1778665974) + property.Name + PropertyNames.StringTable.Get(1993682382 ^ 1993682858) + JoinValues(value as System.Collections.Generic.IEnumerable<string>));
                        }
                        else
                        {
                            LogDebug(PropertyNames.StringTable.Get(unchecked(-(-437376124)) ^ 437376550) + property.Name + PropertyNames.StringTable.Get(64353534 ^ 64353946) + value.ToString());
                        }
                    }
                    else
                    {
                        LogDebug(PropertyNames.StringTable.Get(1430700208 ^ 1430700778) + property.Name + PropertyNames.StringTable.Get(126446824 ^ 1704350326 ^ 1646214386));
                    }
                }
            }

            // GetFields returns only public fields, which can all be read, so no readability check
            // is needed here.
            foreach (System.Reflection.FieldInfo field in obj.GetType().GetFields())
            {
                object value = field.GetValue(obj);

                if (value != null)
                {
                    if (value is System.Collections.Generic.IEnumerable<string>)
                    {
                        LogDebug(PropertyNames.StringTable.Get(478674855 >> 2 ^ 119668147) + field.Name + PropertyNames.StringTable.Get(864008784 ^ -1759188139 ^ -1537518751) + JoinValues(value as System.Collections.Generic.IEnumerable<string>));
                    }
                    else
                    {
                        LogDebug(PropertyNames.StringTable.Get(1715366931 << 6 ^ -1885665638) + field.Name + PropertyNames.StringTable.Get(1749180664 ^ 1749181084) + value.ToString());
                    }
                }
                else
                {
                    LogDebug(PropertyNames.StringTable.Get(1014976763 ^ 1014977185) + field.Name + PropertyNames.StringTable.Get(~-1536323080 ^ 1536322667));
                }
            }
        }

        /// <summary>
        /// Formats each item with a fixed format string, then joins the results with a fixed
        /// separator. An empty sequence yields an empty string.
        /// </summary>
        private string JoinValues(System.Collections.Generic.IEnumerable<string> values) => string.Join(PropertyNames.StringTable.Get(2031258943 ^ 929003475 ^ 1313732716), System.Linq.Enumerable.Select<string, string>(values, item => string.Format(PropertyNames.StringTable.Get(unchecked(500468159 - -1407346314) ^ 1907815755), item)));

        /// <summary>
        /// Keeps the last four characters and stars the rest, so "ABCD-1234" (9 characters) becomes
        /// "*****1234". A value of four or fewer characters is starred completely, so "AB12"
        /// becomes "****". Null and empty values come back unchanged.
        /// </summary>
        private static string MaskSecret(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Length > 4 ? new string('*', value.Length - 4) + value.Substring(value.Length - 4) : new string('*', value.Length);
        }

        /// <summary>
        /// The null-conditional call turns logging into a no-op until SetLogger has supplied a
        /// logger. The same holds for LogError.
        /// </summary>
        private void LogDebug(string message)
        {
            GetLogger()?.Debug(message);
        }

        private void LogError(System.Exception error)
        {
            GetLogger()?.Error(error);
        }

        /// <summary>
        /// Holds the result of the last pre-check. It is null until a call returns, and it keeps
        /// its previous value if the service call throws.
        /// </summary>
        public Desk.Licenses.Model.Checked.PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult Check
        {
            get => check;
            private set => check = value;
        }

        private Desk.Licenses.Model.Checked.PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult check;

        public string GetEnteredKey() => licenseKeyTextEdit.Text;

        public bool GetTopMostEnabled() => topMostEnabled;

        private void SetTopMostEnabled(bool value)
        {
            topMostEnabled = value;
        }

        private bool topMostEnabled;

        /// <summary>
        /// Localize runs after InitializeComponent because it reads the control names and designer
        /// texts as lookup keys and fallbacks.
        /// </summary>
        public LicenseActivationForm(string product, string serviceAddress)
        {
            InitializeComponent();
            Localize();

            this.serviceAddress = serviceAddress;
            this.product = product;
        }

        /// <summary>
        /// The button text is looked up under the form name, a separator and the button name, and
        /// the title under the form name alone. The current text is the fallback when no
        /// translation exists.
        /// </summary>
        private void Localize()
        {
            activateButton.Text = Desk.Licenses._localization.Messages.LookupText(Name + PropertyNames.StringTable.Get(1347150977 ^ 1347151349) + activateButton.Name, activateButton.Text);

            Text = Desk.Licenses._localization.Messages.LookupText(Name, Text);
        }

        private readonly string product;

        private readonly string serviceAddress;

        private DevExpress.XtraSplashScreen.IOverlaySplashScreenHandle overlayHandle;

        /// <summary>
        /// Works in two phases. First it calls the service behind an overlay, logging and
        /// swallowing any exception, and the overlay is closed in finally even on failure. Then it
        /// reports whatever Check holds.
        /// </summary>
        private void ActivateButton_Click(object sender, System.EventArgs e)
        {
            LogDebug(PropertyNames.StringTable.Get(126446824 ^ 1704350326 ^ 1646214598));

            overlayHandle = DevExpress.XtraSplashScreen.SplashScreenManager.ShowOverlayForm(this);

            try
            {
                // Only the masked key reaches the log, so at most its last four characters are
                // written.
                LogDebug(PropertyNames.StringTable.Get(1485128951 ^ 743642752 ^ 1960202739) + MaskSecret(licenseKeyTextEdit.Text) + PropertyNames.StringTable.Get(785302677 >> 4 ^ 49082363) + product + PropertyNames.StringTable.Get(-1466843339 >> 6 ^ -22919858) + serviceAddress + PropertyNames.StringTable.Get(-1235079215 ^ -1235080085));

                // A new client is created on every click, using the current logger.
                Check = new Desk.Licenses.Client2.LicenseServiceClient(serviceAddress, product, GetLogger()).PreCheckLicenseKey(licenseKeyTextEdit.Text);

                LogDebug(Check.ToString());
            }
            catch (System.Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                _ = overlayHandle?.Close();
            }

            try
            {
                // TopMost is cleared while the message boxes are open and restored in finally,
                // even if showing one throws.
                TopMost = false;

                if (Check != null)
                {
                    LogObject(Check);

                    if (Check.Success)
                    {
                        // Without an expiry date the message omits the validity line. The type
                        // line shows one of two texts, chosen by whether the parsed type is
                        // Develop.
                        if (!Check.ExpiriDate.HasValue)
                        {
                            _ = DevExpress.XtraEditors.XtraMessageBox.Show(Desk.Licenses._localization.Messages.LicenseActivationSuccessful + System.Environment.NewLine
                                + Desk.Licenses._localization.Messages.Customer + Check.Customer + PropertyNames.StringTable.Get(unchecked(518537352 + -1534856865) ^ -1016319449) + Check.Matchcode + System.Environment.NewLine
                                + Desk.Licenses._localization.Messages.Product + product + System.Environment.NewLine
                                + Desk.Licenses._localization.Messages.Type + (App.Licensing.LicenseParser.ParseLicenseType(Check.Type) == Desk.Licenses.LicenseType.Develop ?
                                PropertyNames.StringTable.Get(243767571 ^ 243768009) : PropertyNames.StringTable.Get(-93160665 << 6 ^ -1667315190)),
                                Desk.Licenses._localization.Messages.Licensing,
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                        }
                        else
                        {
                            _ = DevExpress.XtraEditors.XtraMessageBox.Show(Desk.Licenses._localization.Messages.LicenseActivationSuccessful + System.Environment.NewLine
                                + Desk.Licenses._localization.Messages.Customer + Check.Customer + PropertyNames.StringTable.Get(unchecked(-(-1822258288)) ^ 1822259120) + Check.Matchcode + System.Environment.NewLine
                                + Desk.Licenses._localization.Messages.Product + product + System.Environment.NewLine
                                + Desk.Licenses._localization.Messages.Type + (App.Licensing.LicenseParser.ParseLicenseType(Check.Type) == Desk.Licenses.LicenseType.Develop ?
                                    PropertyNames.StringTable.Get(1632479192 << 4 ^ 349863514) : PropertyNames.StringTable.Get(unchecked(-1960307102 + -458936189) ^ 1875723567)) + System.Environment.NewLine
                                + Desk.Licenses._localization.Messages.LicenseIsValidUntil + Check.ExpiriDate.Value.ToShortDateString(),
                                Desk.Licenses._localization.Messages.Licensing,
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                        }

                        // This is the only place that sets DialogResult, which closes the modal
                        // dialog with OK. Any failure leaves the dialog open for another attempt.
                        DialogResult = System.Windows.Forms.DialogResult.OK;
                    }
                    else
                    {
                        _ = DevExpress.XtraEditors.XtraMessageBox.Show(Desk.Licenses._localization.Messages.LicenseActivationNotSuccessful,
                            Desk.Licenses._localization.Messages.Licensing,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // Reached when no result exists at all, for example when the first service
                    // call threw.
                    LogDebug(PropertyNames.StringTable.Get(240552436 ^ 240552454));
                    _ = DevExpress.XtraEditors.XtraMessageBox.Show(Desk.Licenses._localization.Messages.LicenseActivationNotSuccessful,
                        Desk.Licenses._localization.Messages.Licensing,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            finally
            {
                TopMost = true;
            }
        }

        /// <summary>
        /// Pins the key box width to 568 (a height of 0 leaves the height unconstrained). It then
        /// sizes the window to the root group's minimum, so the form fits its layout.
        /// </summary>
        private void Form_Shown(object sender, System.EventArgs e)
        {
            licenseKeyTextEdit.MinimumSize = new System.Drawing.Size(568, 0);
            licenseKeyTextEdit.MaximumSize = new System.Drawing.Size(568, 0);
            ClientSize = rootGroup.MinSize;
        }

        /// <summary>
        /// Disposes the designer component container only on explicit disposal, not from the
        /// finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Suspends layout and begins initialization on every control, applies the resources and
        /// wires Click and Shown, then ends initialization in the same order. The layout items
        /// stack vertically: the key at y 0 with height 38, the spacer at 38 with height 18, and
        /// the button panel at 56 with height 41.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseActivationForm));

            licenseKeyTextEdit = new DevExpress.XtraEditors.TextEdit();
            layoutControl = new DevExpress.XtraLayout.LayoutControl();
            buttonPanel = new DevExpress.XtraEditors.SidePanel();
            activateButton = new DevExpress.XtraEditors.SimpleButton();
            rootGroup = new DevExpress.XtraLayout.LayoutControlGroup();
            licenseKeyItem = new DevExpress.XtraLayout.LayoutControlItem();
            buttonPanelItem = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(licenseKeyTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControl)).BeginInit();
            layoutControl.SuspendLayout();
            buttonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(rootGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(licenseKeyItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(buttonPanelItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem)).BeginInit();
            SuspendLayout();
            resources.ApplyResources(licenseKeyTextEdit, PropertyNames.StringTable.Get(~-1536323080 ^ 1536322229));
            licenseKeyTextEdit.Name = PropertyNames.StringTable.Get(-121500478 ^ -121501584);
            licenseKeyTextEdit.Properties.Appearance.Font = (System.Drawing.Font)resources.GetObject(PropertyNames.StringTable.Get(711660626 >> 1 ^ 355831609));
            licenseKeyTextEdit.Properties.Appearance.Options.UseFont = true;
            licenseKeyTextEdit.Properties.MaskSettings.Set(PropertyNames.StringTable.Get(357877834 << 2 ^ 1431512180), typeof(DevExpress.Data.Mask.RegExpMaskManager));
            licenseKeyTextEdit.Properties.MaskSettings.Set(PropertyNames.StringTable.Get(478674855 >> 2 ^ 119667351), true);
            licenseKeyTextEdit.Properties.MaskSettings.Set(PropertyNames.StringTable.Get(785302677 >> 4 ^ 49080809), PropertyNames.StringTable.Get(614621177 ^ 614619733));
            licenseKeyTextEdit.StyleController = layoutControl;
            resources.ApplyResources(layoutControl, PropertyNames.StringTable.Get(1969789107 ^ 1969790697));
            layoutControl.AllowCustomization = false;
            layoutControl.Controls.Add(buttonPanel);
            layoutControl.Controls.Add(licenseKeyTextEdit);
            layoutControl.Name = PropertyNames.StringTable.Get(1643097613 ^ 1643096151);
            layoutControl.Root = rootGroup;
            resources.ApplyResources(buttonPanel, PropertyNames.StringTable.Get(1478629962 ^ 1735721816 ^ 1062674280));
            buttonPanel.AllowResize = false;
            buttonPanel.Controls.Add(activateButton);
            buttonPanel.Name = PropertyNames.StringTable.Get(~663083566 ^ -663084117);
            resources.ApplyResources(activateButton, PropertyNames.StringTable.Get(-93160665 << 6 ^ -1667315606));
            activateButton.Appearance.Font = (System.Drawing.Font)resources.GetObject(PropertyNames.StringTable.Get(unchecked(-(1400862496)) ^ -1400861070));
            activateButton.Appearance.Options.UseFont = true;
            activateButton.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject(PropertyNames.StringTable.Get(193608549 ^ 193609123));
            activateButton.ImageOptions.SvgImageSize = new System.Drawing.Size(23, 23);
            activateButton.Name = PropertyNames.StringTable.Get(~-232137439 ^ 232137588);
            activateButton.Click += ActivateButton_Click;
            resources.ApplyResources(rootGroup, PropertyNames.StringTable.Get(~-1800293168 ^ 1800293417));
            rootGroup.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            rootGroup.GroupBordersVisible = false;
            rootGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { licenseKeyItem, buttonPanelItem, emptySpaceItem });
            rootGroup.Name = PropertyNames.StringTable.Get(~-1536323080 ^ 1536321793);
            rootGroup.Size = new System.Drawing.Size(592, 117);
            rootGroup.TextVisible = false;
            resources.ApplyResources(licenseKeyItem, PropertyNames.StringTable.Get(596205324 ^ 596203550));
            licenseKeyItem.Control = licenseKeyTextEdit;
            licenseKeyItem.Location = new System.Drawing.Point(0, 0);
            licenseKeyItem.Name = PropertyNames.StringTable.Get(-395050046 ^ -395049776);
            licenseKeyItem.Size = new System.Drawing.Size(572, 38);
            licenseKeyItem.TextSize = new System.Drawing.Size(0, 0);
            licenseKeyItem.TextVisible = false;
            resources.ApplyResources(buttonPanelItem, PropertyNames.StringTable.Get(1988188381 << 1 ^ -318589312));
            buttonPanelItem.Control = buttonPanel;
            buttonPanelItem.Location = new System.Drawing.Point(0, 56);
            buttonPanelItem.MaxSize = new System.Drawing.Size(0, 41);
            buttonPanelItem.MinSize = new System.Drawing.Size(104, 41);
            buttonPanelItem.Name = PropertyNames.StringTable.Get(126446824 ^ 1704350326 ^ 1646213540);
            buttonPanelItem.Size = new System.Drawing.Size(572, 41);
            buttonPanelItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            buttonPanelItem.TextSize = new System.Drawing.Size(0, 0);
            buttonPanelItem.TextVisible = false;
            resources.ApplyResources(emptySpaceItem, PropertyNames.StringTable.Get(-1763284735 ^ -1763283357));
            emptySpaceItem.AllowHotTrack = false;
            emptySpaceItem.Location = new System.Drawing.Point(0, 38);
            emptySpaceItem.Name = PropertyNames.StringTable.Get(unchecked(-1379803045 + 2141692725) ^ 761890034);
            emptySpaceItem.Size = new System.Drawing.Size(572, 18);
            emptySpaceItem.TextSize = new System.Drawing.Size(0, 0);
            resources.ApplyResources(this, PropertyNames.StringTable.Get(614621177 ^ 614619261));
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(layoutControl);
            FormBorderEffect = DevExpress.XtraEditors.FormBorderEffect.Shadow;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            IconOptions.ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = PropertyNames.StringTable.Get(-1995796471 ^ -1995794533);
            ShowInTaskbar = false;
            TopMost = true;
            Shown += Form_Shown;
            ((System.ComponentModel.ISupportInitialize)(licenseKeyTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControl)).EndInit();
            layoutControl.ResumeLayout(false);
            buttonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(rootGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(licenseKeyItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(buttonPanelItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem)).EndInit();
            ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;

        private DevExpress.XtraEditors.TextEdit licenseKeyTextEdit;

        private DevExpress.XtraEditors.SimpleButton activateButton;

        private DevExpress.XtraLayout.LayoutControl layoutControl;

        private DevExpress.XtraEditors.SidePanel buttonPanel;

        private DevExpress.XtraLayout.LayoutControlGroup rootGroup;

        private DevExpress.XtraLayout.LayoutControlItem licenseKeyItem;

        private DevExpress.XtraLayout.LayoutControlItem buttonPanelItem;

        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem;
    }
}
