using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace Desk.Licenses.Controls {
	/// <summary>
	/// A TextBox for entering GUIDs.
	/// </summary>
	public class GuidTextBox : TextBox {
		/// <summary>
		/// Handler for the <see cref="Paste"/> event.
		/// </summary>
		private HandledEventHandler paste = null;

		/// <summary>
		/// The initialised GUID.
		/// </summary>
		private Guid? initialisedGuid = null;

		/// <summary>
		/// The default GUID string value
		/// </summary>
		private string defaultGuidString = null;

		/// <summary>
		/// The placeholder character to use when filling in spaces in the GUID.
		/// </summary>
		private char placeholder = '0';

		/// <summary>
		/// Specifies whether a new GUID should be generated when the control is initialised.
		/// </summary>
		private bool initNewGuid = false;

		/// <summary>
		/// Static reference used to prevent multiple lookups of whether we're in design mode.
		/// </summary>
		private static bool? isInDesignMode;

		/// <summary>
		/// Container for designer components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Initialises a new instance of the <see cref="GuidTextBox"/> class.
		/// </summary>
		public GuidTextBox() : base() {
			this.placeholder = '0';
			this.InitializeComponent();
		}

		/// <summary>
		/// Called just before text is pasted into the control.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when the Paste operation is called.")]
		public event HandledEventHandler Paste {
			add { this.paste += value; }
			remove { this.paste -= value; }
		}
		
		/// <summary>
		/// Gets the non-nullable GUID string
		/// </summary>
		private string DefaultGuidString {
			get {
				if (string.IsNullOrEmpty(this.defaultGuidString)) {
					this.defaultGuidString = Guid.Empty.ToString();
					if (this.placeholder != '0') {
						// This recursive call is safe because defaultGuidString has just been set
						// to a non-empty value, so the getter returns at once. With placeholder
						// '_', the result is "________-____-____-____-____________".
						this.defaultGuidString = this.DefaultGuidString.Replace('0', this.placeholder);
					}
				}

				return this.defaultGuidString;
			}
		}

		/// <summary>
		/// Gets or sets the GUID.
		/// </summary>
		[DefaultValue(null)]
		[Category("Data")]
		[Description("The GUID value")]
		public Guid? GUID {
			get {
				return this.initialisedGuid;
			}
			set {
				this.initialisedGuid = value;

				if (value.HasValue) {
					this.Text = this.ApplyCharacterCasing(value.ToString());
					// Assigning a GUID in the designer switches off InitNewGUID, so a value set at
					// design time is not overwritten by a generated one.
					if (this.IsInDesignMode) {
						this.InitNewGUID = false;
					}
				} else {
					this.Text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Gets or sets a charecter to use to fill the GUID spaces in the textbox. Using the default '0' means that the GUID being edited is valid.
		/// </summary>
		[Category("Appearance")]
		[Description("A charecter to use to fill the GUID spaces in the textbox. Using the default '0' means that the GUID being edited is valid.")]
		[DefaultValue('0')]
		public char PlaceHolder {
			get { return this.placeholder; }
			set {
				if (value == '-') {
					throw new ArgumentException(Resources.CommonResources.PlaceholderCannotBeHyphen);
				}
				this.placeholder = value;
				// Clearing the cached default string forces it to be rebuilt with the new
				// placeholder on its next use.
				this.defaultGuidString = null;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance should have a new GUID generated when it is initialied.
		/// </summary>
		[Category("Behavior")]
		[Description("Tells the control to instantiate a new GUID at initialisation")]
		[DefaultValue(false)]
		public bool InitNewGUID {
			get { return this.initNewGuid; }
			set {
				this.initNewGuid = value;
				if (this.initNewGuid) {
					// No GUID is generated at design time, so the designer does not serialise a
					// random value into the form.
					this.GUID = this.IsInDesignMode ? (Guid?)null : Guid.NewGuid();
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.Windows.Forms.TextBox"/> character casing.
		/// </summary>
		[DefaultValue(CharacterCasing.Upper)]		 
		public new CharacterCasing CharacterCasing {
			get {
				return base.CharacterCasing;
			}
			set {
				base.CharacterCasing = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the text contains a valid GUID
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
		/// </value>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsValid {
			get {
				Guid guid;
				return Guid.TryParse(this.Text, out guid);
			}
		}

		/// <summary>
		/// Gets or sets the text of the control.
		/// </summary>
		[Browsable(false)]
		public override string Text {
			get { return base.Text; }
			set {
				base.Text = value;
			}
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool AcceptsTab {
			get { return base.AcceptsTab; }
			set { base.AcceptsTab = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool AcceptsReturn {
			get { return base.AcceptsReturn; }
			set { base.AcceptsReturn = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new AutoCompleteStringCollection AutoCompleteCustomSource {
			get { return base.AutoCompleteCustomSource; }
			set { base.AutoCompleteCustomSource = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new AutoCompleteMode AutoCompleteMode {
			get { return base.AutoCompleteMode; }
			set { base.AutoCompleteMode = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new AutoCompleteSource AutoCompleteSource {
			get { return base.AutoCompleteSource; }
			set { base.AutoCompleteSource = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new string[] Lines {
			get { return base.Lines; }
			set { base.Lines = value; }
		}

		/// <summary>
		/// Hidden base property; fixed to the length of a GUID string.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int MaxLength {
			get { return base.MaxLength; }
			set { base.MaxLength = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool Multiline {
			get { return base.Multiline; }
			set { base.Multiline = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new char PasswordChar {
			get { return base.PasswordChar; }
			set { base.PasswordChar = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool UseSystemPasswordChar {
			get { return base.UseSystemPasswordChar; }
			set { base.UseSystemPasswordChar = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Point AutoScrollOffset {
			get { return base.AutoScrollOffset; }
			set { base.AutoScrollOffset = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new ScrollBars ScrollBars {
			get { return base.ScrollBars; }
			set { base.ScrollBars = value; }
		}

		/// <summary>
		/// Hidden base property; not used by this control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool WordWrap {
			get { return base.WordWrap; }
			set { base.WordWrap = value; }
		}

		/// <summary>
		/// Handles the <c>Enter</c> event for the underlying control
		/// </summary>
		/// <param name="e">The event properties</param>
		protected override void OnEnter(EventArgs e) {
			// An empty box is filled as soon as it gets focus, so the overwrite-only typing logic
			// always has 36 characters to work on.
			if (this.TextLength == 0) {
				if (this.GUID.HasValue) {
					this.Text = this.GUID.Value.ToString();
				} else {
					this.Text = this.DefaultGuidString;
				}
			}
			base.OnEnter(e);
		}

		/// <summary>
		/// Handles the <c>Leave</c> event for the underlying control
		/// </summary>
		/// <param name="e">The event properties</param>
		protected override void OnLeave(EventArgs e) {
			Guid guid;
			if (Guid.TryParse(this.Text, out guid)) {
				// An empty GUID counts as no value, so a box left all zeros reads back as null.
				this.GUID = guid.Equals(Guid.Empty) ? (Guid?)null : guid;
			} else if (this.Text == this.DefaultGuidString) {
				this.GUID = null;
			} else {
				// Text that does not parse clears the value but leaves the text in place, which
				// lets IsValid still report the bad entry.
				this.initialisedGuid = null;
			}
			base.OnLeave(e);
		}

		/// <summary>
		/// Handles the <c>OnKeyDown</c> event for the underlying control
		/// </summary>
		/// <param name="e">The event properties</param>
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if (!e.SuppressKeyPress && !e.Handled) {
				// Masking with Keys.KeyCode strips the Shift, Control and Alt modifier bits, so
				// the ranges below compare only the key itself.
				Keys keyCode = e.KeyCode & Keys.KeyCode;
				if (e.Control) {
					switch (keyCode) {
						case Keys.Delete:
						case Keys.X:
							System.Media.SystemSounds.Beep.Play();
							e.SuppressKeyPress = true;
							break;
					}
				} else if (!e.Alt) {
					if (keyCode >= Keys.D0 && keyCode <= Keys.D9) {
						// Keys.D0 through Keys.D9 are contiguous, so the offset from D0 added to
						// '0' gives the digit. Keys.D7 types '7'.
						this.TypeChar((char)((int)keyCode - (int)Keys.D0 + (int)'0'));
						e.SuppressKeyPress = true;
					} else if (keyCode >= Keys.NumPad0 && keyCode <= Keys.NumPad9) {
						this.TypeChar((char)((int)keyCode - (int)Keys.NumPad0 + (int)'0'));
						e.SuppressKeyPress = true;
					} else if (keyCode >= Keys.A && keyCode <= Keys.F) {
						switch (this.CharacterCasing) {
							case CharacterCasing.Upper:
								this.TypeChar((char)((int)keyCode - (int)Keys.A + (int)'A'));
								break;
							case CharacterCasing.Lower:
								this.TypeChar((char)((int)keyCode - (int)Keys.A + (int)'a'));
								break;
							case CharacterCasing.Normal:
							default:
								// In Normal casing the letter follows Caps Lock, and Shift flips
								// it by XOR with 0x20, the gap between 'A' (0x41) and 'a' (0x61).
								// Caps Lock on with Shift held types 'a'.
								this.TypeChar((char)((int)keyCode - (int)Keys.A + ((Control.IsKeyLocked(Keys.Capital) ? (int)'A' : (int)'a') ^ (e.Shift ? 0x20 : 0))));
								break;
						}
						e.SuppressKeyPress = true;
					} else {
						int selectionStart = this.SelectionStart;
						switch (keyCode) {
							case Keys.Home:
								if (!e.Shift) {
									this.SelectionStart = 0;
									this.SelectionLength = 0;
									e.SuppressKeyPress = true;
								}
								break;
							case Keys.End:
								if (!e.Shift) {
									// MaxLength is fixed at 36 in InitializeComponent, which
									// matches the text length, so End puts the caret after the
									// last character.
									this.SelectionStart = this.MaxLength;
									this.SelectionLength = 0;
									e.SuppressKeyPress = true;
								}
								break;
							case Keys.Left:
							case Keys.Back:
								if (!e.Shift || keyCode == Keys.Back) {
									if (selectionStart > 0) {
										selectionStart--;
										// Stepping left or deleting backwards skips a hyphen, so
										// the caret never rests just after one. Backspace only
										// moves the caret and never removes a character, so the
										// text keeps its length.
										if (this.Text[selectionStart] == '-') {
											selectionStart--;
										}
										this.SelectionStart = selectionStart;
										this.SelectionLength = 0;
									}
									e.SuppressKeyPress = true;
								}
								break;

							case Keys.Right:
								if (!e.Shift) {
									if (selectionStart < this.MaxLength) {
										selectionStart++;
										// The MaxLength check has to come first, because the index
										// MaxLength is one past the last character and reading it
										// would throw.
										if (selectionStart < this.MaxLength && this.Text[selectionStart] == '-') {
											selectionStart++;
										}
										this.SelectionStart = selectionStart;
										this.SelectionLength = 0;
									}
									e.SuppressKeyPress = true;
								}
								break;

							case Keys.Tab:
							case Keys.Prior: // pageup
							case Keys.Next:
							case Keys.Enter:
							case Keys.Escape:
								break;

							case Keys.Insert:
								if (!e.Shift) {
									System.Media.SystemSounds.Beep.Play();
									e.SuppressKeyPress = true;
								}
								break;

							default:
								System.Media.SystemSounds.Beep.Play();
								e.SuppressKeyPress = true;
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles the <c>Paste</c> event for the underlying control
		/// </summary>
		/// <param name="e">The event properties</param>
		protected virtual void OnPaste(HandledEventArgs e) {
			if (this.paste != null) {
				this.paste(this, e);
			}
			if (!e.Handled && Clipboard.ContainsText() && !this.ReadOnly) {
				string clipboardtext = this.ApplyCharacterCasing(Clipboard.GetText());
				Guid guid;
				if (Guid.TryParse(clipboardtext, out guid)) {
					clipboardtext = this.ApplyCharacterCasing(guid.ToString());
					// Because && binds tighter than ||, this reads as "(nothing selected or all
					// selected) and caret at 0, or the text still equals the placeholder default".
					// In that case the whole text is replaced by the pasted GUID.
					if (((this.SelectionLength == 0) || (this.SelectionLength == this.MaxLength)) && (this.SelectionStart == 0) || this.Text == this.DefaultGuidString) {
						this.Text = clipboardtext;
						e.Handled = true;
					} else if (this.SelectionLength != 0) {
						// For a partial selection, only the matching slice of the formatted GUID
						// is pasted. Both are 36 characters long, so the hyphens line up.
						this.SelectedText = clipboardtext.Substring(this.SelectionStart, this.SelectionLength);
						e.Handled = true;
					}
				} else if (clipboardtext.Contains('-')) {
					int count = this.SelectionLength;
					if (count > clipboardtext.Length) {
						count = clipboardtext.Length;
					}
					bool forMatching = true;
					// A fragment that contains hyphens is accepted only if each hyphen falls on a
					// hyphen in the selection and each hex digit falls on a non-hyphen. This keeps
					// the 8-4-4-4-12 layout intact.
					for (int i = 0; i < count; i++) {
						string selectedText = this.SelectedText;
						if (clipboardtext[i] == '-') {
							if (selectedText[i] != '-') {
								forMatching = false;
								break;
							}
						} else if (clipboardtext[i].IsHexDigit()) {
							if (selectedText[i] == '-') {
								forMatching = false;
								break;
							}
						} else {
							forMatching = false;
							break;
						}
					}
					if (forMatching) {
						this.SelectionLength = count;
						this.SelectedText = clipboardtext.Substring(0, count);
						e.Handled = true;
					}
				} else if (clipboardtext.All(c => c.IsHexDigit())) {
					char[] characters = this.SelectedText.ToCharArray();
					int index = 0;
					// Bare hex digits fill the selection from its start and skip over any hyphens
					// in it. Extra clipboard characters beyond the selection are dropped. The
					// selection then shrinks to the span that was written.
					for (int i = 0; i < clipboardtext.Length && index < characters.Length; i++) {
						if (characters[index] == '-') {
							index++;
						}
						if (index < characters.Length) {
							characters[index++] = clipboardtext[i];
						}
					}
					this.SelectionLength = index;
					this.SelectedText = new string(characters, 0, index);
					e.Handled = true;
				}
				// Any paste that was not accepted is swallowed with a beep, so WndProc never lets
				// the base control insert unchecked text.
				if (!e.Handled) {
					System.Media.SystemSounds.Beep.Play();
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Handles the control's window messages
		/// </summary>
		/// <param name="m">The message</param>
		protected override void WndProc(ref Message m) {
			const int WM_CUT = 0x0300;
			const int WM_PASTE = 0x0302;
			const int WM_CLEAR = 0x0303;

			switch (m.Msg) {
				case WM_PASTE:
					HandledEventArgs e = new HandledEventArgs(false);
					this.OnPaste(e);
					// A paste that was handled is not passed to the base control, which would
					// otherwise insert the clipboard text a second time.
					if (e.Handled) {
						return;
					}
					break;

				// Cut and clear are dropped outright because they would shorten the fixed-length
				// text. Ctrl+X and Ctrl+Delete are stopped in OnKeyDown for the same reason.
				case WM_CUT:
				case WM_CLEAR:
					return;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Reinitialises this instance with a new random GUID.
		/// </summary>
		/// <remarks>This method allows for initialisation from user code 
		/// when the InitNewGuid property has been set to true. It's
		/// only really useful in situations where the GuidTextBox is set to
		/// InitNewGuid, but some subsequent user code resets the value which
		/// you wish to change.</remarks>
		public void NewGuid() {
			this.GUID = Guid.NewGuid();
		}

		/// <summary>
		/// Types a character into a GUID text box.
		/// </summary>
		/// <param name="character">The character to enter</param>
		private void TypeChar(char character) {
			if (!this.ReadOnly) {
				char[] characters = this.Text.ToCharArray();
				int selectionStart = this.SelectionStart;
				if (selectionStart < this.MaxLength) {
					// Typing overwrites in place, never inserts. When the caret sits on a hyphen,
					// the character goes one place to the right, so the separators are never
					// replaced.
					if (characters[selectionStart] == '-') {
						selectionStart += 1;
					}
					characters[selectionStart] = character;
					selectionStart += 1;
					if (selectionStart < this.MaxLength && characters[selectionStart] == '-') {
						selectionStart += 1;
					}
					// Setting Text moves the caret back to 0, so the selection is set afterwards
					// to put the caret after the new character and any following hyphen.
					this.Text = new string(characters);
					this.SelectionLength = 0;
					this.SelectionStart = selectionStart;
				}
			}
		}

		/// <summary>
		/// Applies the character casing to the specified input <c>String</c>
		/// </summary>
		/// <param name="input">The input</param>
		/// <returns>The case corrected string</returns>
		private string ApplyCharacterCasing(string input) {
			switch (this.CharacterCasing) {
				case CharacterCasing.Lower:
					return input.ToLowerInvariant();
				case CharacterCasing.Upper:
					return input.ToUpperInvariant();
				case CharacterCasing.Normal:
				default:
					return input;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this control is in design mode.
		/// </summary>
		/// <value><c>true</c> if this instance is in design mode; otherwise, <c>false</c>.</value>
		/// <remarks>The visual studio designer doesn't always find us out, so this is cached asap</remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected bool IsInDesignMode {
			get {
				if (!isInDesignMode.HasValue) {
					// The result is stored in a static field, so the first instance that checks
					// decides the answer for every GuidTextBox in the process.
					isInDesignMode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
					// Recurse the controls up, as the designer doesn't get the site in some circumstances (e.g. embedded on a designable user control)
					for (Control current = this; !isInDesignMode.Value && current != null; current = current.Parent) {
						isInDesignMode = (current.Site != null && current.Site.DesignMode);
					}
				}
				return isInDesignMode.Value;
			}
		}

		/// <summary>Clean up any resources being used.</summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initializes the component.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// GuidTextBox
			// 
			this.CharacterCasing = CharacterCasing.Upper;
			this.MaxLength = 36;
			this.Size = new Size(244, 20);
			this.WordWrap = false;
			this.ResumeLayout(false);
		}
	}
}
