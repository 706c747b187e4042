/*
 * Shows two 56-character lines of text on a small borderless window whose content arrives as MIDI
 * system-exclusive messages. Incoming messages are spliced into a 112-character buffer,
 * g_sDisplayText, and fnUpdateText splits that buffer across the two labels. The constructor fills
 * the tray and context menus with one radio item per MIDI port; picking an item closes the current
 * device and opens the chosen one through fnSetMidiInput or fnSetMidiOutput, which connect input
 * to output. Settings are read from the current user's registry on Load, after the port menus
 * exist, so saved port numbers can be checked against them, and they are written back on Closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using Multimedia.Midi;

namespace huskervu {
	public class frmMain : System.Windows.Forms.Form {
		/// <summary>
		/// Null while 'none' is selected; replaced each time a port is picked from the menu.
		/// </summary>
		private Multimedia.Midi.InputDevice g_midiInput;
		private Multimedia.Midi.OutputDevice g_midiOutput;
        private System.Windows.Forms.Label lblLine1;
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components;


		private System.Windows.Forms.Label lblLine2;
		private System.Windows.Forms.NotifyIcon notifyIcon1;

		private System.Windows.Forms.FontDialog fontDialog1;
		private System.Windows.Forms.ContextMenu contextMenu1;

		/// <summary>
		/// fnUpdateText reads characters 0 to 111, so this buffer must stay at least 112 characters
		/// long; the SysEx handler keeps its length fixed.
		/// </summary>
		private string g_sDisplayText;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.MenuItem menuMidiInput;
		private System.Windows.Forms.MenuItem menuMidiOutput;
		private System.Windows.Forms.MenuItem menuFont;
		private System.Windows.Forms.MenuItem menuTextColor;
		private System.Windows.Forms.MenuItem menuBackgroundColor;
		private System.Windows.Forms.MenuItem menuSep1;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuSep2;
		private System.Windows.Forms.MenuItem menuMidiInput_None;
		private System.Windows.Forms.MenuItem menuMidiOutput_None;
		private System.Windows.Forms.MenuItem menuTransparent;
		private System.Windows.Forms.MenuItem menuOnTop;
		private System.Windows.Forms.MenuItem menuResetWindow;
		
		/// <summary>
		/// Drag state: set on left-button press and cleared on release, so MouseMove only moves the
		/// window while the button is held.
		/// </summary>
		private bool g_bMouseDown=false;
		/// <summary>
		/// Pointer offset from the window's top-left at the moment of the press, in form
		/// coordinates.
		/// </summary>
		private Point g_pntMouse=new Point();
		private RegistryKey regUser=Microsoft.Win32.Registry.CurrentUser;


		public frmMain(){
			components=new System.ComponentModel.Container();
			InitializeComponent();
			// Must follow InitializeComponent, which creates the menuMidiInput and menuMidiOutput
			// parents that this fills.
			fnBuildMidiPortMenu();

		}


        /// <summary>
        /// Scans MIDI I/O ports and adds items to menus 
        /// </summary>
        /// <returns>none</returns>
        private void fnBuildMidiPortMenu(){
        	int iCount;
        	MidiInCaps micInCaps;
        	MidiOutCaps mcOutCaps;
 			System.Text.ASCIIEncoding ascii=new System.Text.ASCIIEncoding();

        	try{ 
	      		// Each device item is inserted at index n+1, so 'none' stays at index 0. The click
	      		// handlers undo this with Index-1.
	      		iCount=InputDevice.DeviceCount;
				MenuItem mnuItem;

	        	for (int n=0; n < iCount; n++){
					micInCaps=InputDevice.GetCapabilities(n);
					
					mnuItem=new MenuItem();
					mnuItem.Text=ascii.GetString(micInCaps.name);
					mnuItem.RadioCheck=true;
					// Device items share the 'none' handler, which tells them apart only by Index.
					mnuItem.Click+=new System.EventHandler(menuMidiInput_None_Click);
					menuMidiInput.MenuItems.Add(n+1,mnuItem);
				} 
				
	      		iCount=OutputDevice.DeviceCount;
	      		for (int n=0; n<iCount; n++){
					mcOutCaps=OutputDevice.GetCapabilities(n);
					
					mnuItem=new MenuItem();
					mnuItem.Text=ascii.GetString(mcOutCaps.name);
					mnuItem.RadioCheck=true;
					mnuItem.Click+=new System.EventHandler(menuMidiOutput_None_Click);
					menuMidiOutput.MenuItems.Add(n+1,mnuItem);
				} 
			}catch{}
		}


		/// <summary>MIDI Input Menu Event Handler for 'None' item
		/// Cleans up any open MIDI input device 
		/// </summary>
		private void menuMidiInput_None_Click(object sender, System.EventArgs e) {
			MenuItem mnuClicked=(MenuItem)sender;
			Menu mnuInput=mnuClicked.Parent;
			
			// Radio behaviour: clear every sibling, then check the clicked one.
			foreach (MenuItem mnuTemp in mnuInput.MenuItems){
				mnuTemp.Checked=false;
			}

			//set clicked menu item to checked and ...
			mnuClicked.Checked=true;

			//stop and close open midi device (if one was open)
			if (g_midiInput!=null){
				// The input is stopped before it is closed. The output path only closes.
				g_midiInput.Stop();
				g_midiInput.Close();
			} 

			//set global var to new device (or null if 'None' was selected)
			if (mnuClicked.Index >0){
				// For example, the third item (Index 2) opens device 1.
				fnSetMidiInput(mnuClicked.Index-1);			
			} else {
				g_midiInput=null;
			}
		}

		/// <summary>MIDI Output Menu Event Handler for 'None' item
		/// Cleans up any open MIDI output device 
		/// </summary>
		private void menuMidiOutput_None_Click(object sender, System.EventArgs e) {
			MenuItem mnuClicked=(MenuItem)sender;
			Menu mnuOutput=mnuClicked.Parent;
			
			foreach (MenuItem mnuTemp in mnuOutput.MenuItems){
				mnuTemp.Checked=false;
			}

			//set clicked menu item to checked and ...
			mnuClicked.Checked=true;

			//close open midi device (if one was open)
			if (g_midiOutput!=null){
				g_midiOutput.Close();
			} 

			//set global var to new device (or null if 'None' was selected)
			if (mnuClicked.Index >0){
				// Same mapping as for input: Index k opens output device k-1.
				fnSetMidiOutput(mnuClicked.Index-1);			
			} else {
				g_midiOutput=null;
			}
		
		}


		/// <summary>
		/// Creates Software\husker\huskervu if it is absent and stores the window, font and port
		/// settings. Returns false if any step throws; values written before the failure remain.
		/// </summary>
		private bool fnWriteRegEntries(){
			bool bRet=false;
			try{

				using RegistryKey rkKey=regUser.OpenSubKey("Software",true);
				// CreateSubKey only ensures the key exists. Its handle is closed at once and the
				// key is reopened writable.
				rkKey.CreateSubKey("husker").Close();
				using RegistryKey rkHusker=rkKey.OpenSubKey("husker",true);
				rkHusker.CreateSubKey("huskervu").Close();
				using RegistryKey rkHuskervu=rkHusker.OpenSubKey("huskervu",true);
				rkHuskervu.SetValue("Version","1.0.1");
				
				rkHuskervu.SetValue("FontName",lblLine1.Font.Name);
				// The float and bool values are stored as their string forms, such as "True",
				// which is what fnReadRegEntries compares against.
				rkHuskervu.SetValue("FontSize",lblLine1.Font.Size);
				rkHuskervu.SetValue("FontStyle",lblLine1.Font.Style.ToString());

				rkHuskervu.SetValue("Top",this.Top.ToString());
				rkHuskervu.SetValue("Left",this.Left.ToString());
				rkHuskervu.SetValue("Width",this.Width.ToString());
				rkHuskervu.SetValue("Height",this.Height.ToString());
				rkHuskervu.SetValue("Transparent",menuTransparent.Checked);
				rkHuskervu.SetValue("AlwaysOnTop",menuOnTop.Checked);
				
				if (g_midiInput!=null){
					rkHuskervu.SetValue("MidiIn",g_midiInput.DeviceID);
				}else {
					// -1 records 'none'; the reader maps it back to menu index 0.
					rkHuskervu.SetValue("MidiIn",-1);
				}
				if (g_midiOutput!=null){
					rkHuskervu.SetValue("MidiOut",g_midiOutput.DeviceID);
				}else {
					rkHuskervu.SetValue("MidiOut",-1);
				}
				
				bRet=true;
			}catch{}
			return bRet;
		}


		/// <summary>
		/// Starts from built-in defaults. If a value is missing or fails to convert, the values
		/// already read are kept and every later one stays at its default. The settings are applied
		/// whatever bRet is.
		/// </summary>
		private bool fnReadRegEntries(){
			int iLeft=0;
			int iTop=0;
			int iWidth=672;
			int iHeight=55;
			string sTransparent="False";
			int iMidiIn=-1;
			int iMidiOut=-1;
			string sFontName="Courier New";
			float fSize=14.25f;
			string sFontStyle="Bold";
			string sAlwaysOnTop="True";
			bool bRet=false;


			try{
				using RegistryKey rkKey=regUser.OpenSubKey("Software",false);
				using RegistryKey rkHusker=rkKey.OpenSubKey("husker",false);
				using RegistryKey rkHuskervu=rkHusker.OpenSubKey("huskervu",true);
				
				// Convert.ToInt16 limits stored positions and sizes to -32768..32767.
				iLeft=Convert.ToInt16(rkHuskervu.GetValue("Left").ToString());
				iTop=Convert.ToInt16(rkHuskervu.GetValue("Top").ToString());
				iWidth=Convert.ToInt16(rkHuskervu.GetValue("Width").ToString());
				iHeight=Convert.ToInt16(rkHuskervu.GetValue("Height").ToString());
				sTransparent=rkHuskervu.GetValue("Transparent").ToString();
				iMidiIn=Convert.ToInt16(rkHuskervu.GetValue("MidiIn").ToString());
				iMidiOut=Convert.ToInt16(rkHuskervu.GetValue("MidiOut").ToString());

				sFontName=rkHuskervu.GetValue("FontName").ToString();
				fSize=Convert.ToSingle(rkHuskervu.GetValue("FontSize").ToString());
				sFontStyle=rkHuskervu.GetValue("FontStyle").ToString();

				sAlwaysOnTop=rkHuskervu.GetValue("AlwaysOnTop").ToString();

				bRet=true;
			}catch{}
 
			this.Left=iLeft;
			this.Top=iTop;
			this.Width=iWidth;
			this.Height=iHeight;
			if (sTransparent=="True"){
				this.Opacity=.5;
				menuTransparent.Checked=true;
			}else{
				this.Opacity=1;
				menuTransparent.Checked=false;
			}
			this.TopMost=Convert.ToBoolean(sAlwaysOnTop);
			menuOnTop.Checked=Convert.ToBoolean(sAlwaysOnTop);


			
			FontStyle fStyle=new FontStyle();
			// Only Bold is kept. "Bold, Italic" also matches, and any other style gives Regular,
			// the zero FontStyle.
			if (sFontStyle.Substring(0,4)=="Bold"){
				fStyle=FontStyle.Bold;
			}
			
			Font fNew=new Font(sFontName,fSize,fStyle);
			lblLine1.Font=fNew;
			lblLine2.Font=fNew;


			// A saved port that is no longer listed (unplugged) falls back to 'none', so the next
			// save corrects it.
			if (iMidiIn >= menuMidiInput.MenuItems.Count-1){
				iMidiIn=-1;
			}
			if (iMidiOut >= menuMidiOutput.MenuItems.Count-1){
				iMidiOut=-1;
			}

			//check appropriate menu item (ins)
			if (iMidiIn > -1){
				// Opens and starts the saved input before the display buffer is set in
				// frmMain_Load.
				fnSetMidiInput(iMidiIn);
			}
			// MidiIn is -1 for 'none', so the index + 1 maps it to the 'none' item at index 0 and
			// device n to item n+1.
			menuMidiInput.MenuItems[iMidiIn+1].Checked=true;


			//check appropriate menu item (outs)
			if (iMidiOut > -1){
				fnSetMidiOutput(iMidiOut);
			}
			// Index 0 for 'none', otherwise device n+1, as for input.
			menuMidiOutput.MenuItems[iMidiOut+1].Checked=true;
			
			return bRet;
		}
		
		
		/// <summary>
		/// The MIDI devices are closed on every call, whether or not disposing is true, before the
		/// container is disposed.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if (g_midiOutput!=null){
				g_midiOutput.Close();
			}

			if (g_midiInput!=null){
				g_midiInput.Close();
			}

			if( disposing ){
			
				if (components != null){ 
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		private void InitializeComponent(){
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources=new System.Resources.ResourceManager(typeof(frmMain));
			lblLine1 = new System.Windows.Forms.Label();
			lblLine2 = new System.Windows.Forms.Label();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuMidiInput = new System.Windows.Forms.MenuItem();
			this.menuMidiInput_None = new System.Windows.Forms.MenuItem();
			this.menuMidiOutput = new System.Windows.Forms.MenuItem();
			this.menuMidiOutput_None = new System.Windows.Forms.MenuItem();
			this.menuSep1 = new System.Windows.Forms.MenuItem();
			this.menuFont = new System.Windows.Forms.MenuItem();
			this.menuTextColor = new System.Windows.Forms.MenuItem();
			this.menuBackgroundColor = new System.Windows.Forms.MenuItem();
			this.menuTransparent = new System.Windows.Forms.MenuItem();
			this.menuOnTop = new System.Windows.Forms.MenuItem();
			this.menuSep2 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.fontDialog1 = new System.Windows.Forms.FontDialog();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.menuResetWindow = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// lblLine1
			// 
			this.lblLine1.AutoSize = true;
			this.lblLine1.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblLine1.Font = new System.Drawing.Font("Courier New", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblLine1.Location = new System.Drawing.Point(0, 0);
			this.lblLine1.Name = "lblLine1";
			this.lblLine1.Size = new System.Drawing.Size(550, 22);
			this.lblLine1.TabIndex = 0;
			this.lblLine1.Text = "12345678901234567890123456789012345678901234567890abcxy";
			this.lblLine1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseUp);
			this.lblLine1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseMove);
			this.lblLine1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
			// 
			// lblLine2
			// 
			this.lblLine2.AutoSize = true;
			this.lblLine2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblLine2.Font = new System.Drawing.Font("Courier New", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblLine2.Location = new System.Drawing.Point(0, 26);
			this.lblLine2.Name = "lblLine2";
			this.lblLine2.Size = new System.Drawing.Size(550, 22);
			this.lblLine2.TabIndex = 1;
			this.lblLine2.Text = "12345678901234567890123456789012345678901234567890abcxy";
			this.lblLine2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseUp);
			this.lblLine2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseMove);
			this.lblLine2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.contextMenu1;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "huskervu";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDown);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuMidiInput,
																						 this.menuMidiOutput,
																						 this.menuSep1,
																						 this.menuFont,
																						 this.menuTextColor,
																						 this.menuBackgroundColor,
																						 this.menuTransparent,
																						 this.menuOnTop,
																						 this.menuResetWindow,
																						 this.menuSep2,
																						 this.menuExit});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// menuMidiInput
			// 
			this.menuMidiInput.Index = 0;
			this.menuMidiInput.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuMidiInput_None});
			this.menuMidiInput.Text = "Midi Input";
			// 
			// menuMidiInput_None
			// 
			this.menuMidiInput_None.Index = 0;
			this.menuMidiInput_None.RadioCheck = true;
			this.menuMidiInput_None.Text = "none";
			this.menuMidiInput_None.Click += new System.EventHandler(this.menuMidiInput_None_Click);
			// 
			// menuMidiOutput
			// 
			this.menuMidiOutput.Index = 1;
			this.menuMidiOutput.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.menuMidiOutput_None});
			this.menuMidiOutput.Text = "Midi Output";
			// 
			// menuMidiOutput_None
			// 
			this.menuMidiOutput_None.Index = 0;
			this.menuMidiOutput_None.RadioCheck = true;
			this.menuMidiOutput_None.Text = "none";
			this.menuMidiOutput_None.Click += new System.EventHandler(this.menuMidiOutput_None_Click);
			// 
			// menuSep1
			// 
			this.menuSep1.Index = 2;
			this.menuSep1.Text = "-";
			// 
			// menuFont
			// 
			this.menuFont.Index = 3;
			this.menuFont.Text = "Set Font";
			this.menuFont.Click += new System.EventHandler(this.menuItemFont_Click);
			// 
			// menuTextColor
			// 
			this.menuTextColor.Index = 4;
			this.menuTextColor.Text = "Text Color";
			this.menuTextColor.Click += new System.EventHandler(this.menuTextColor_Click);
			// 
			// menuBackgroundColor
			// 
			this.menuBackgroundColor.Index = 5;
			this.menuBackgroundColor.Text = "Background Color";
			this.menuBackgroundColor.Click += new System.EventHandler(this.menuBackgroundColor_Click);
			// 
			// menuTransparent
			// 
			this.menuTransparent.Index = 6;
			this.menuTransparent.Text = "Transparent";
			this.menuTransparent.Click += new System.EventHandler(this.menuTransparent_Click);
			// 
			// menuOnTop
			// 
			this.menuOnTop.Checked = true;
			this.menuOnTop.Index = 7;
			this.menuOnTop.Text = "Always On Top";
			this.menuOnTop.Click += new System.EventHandler(this.menuOnTop_Click);
			// 
			// menuSep2
			// 
			this.menuSep2.Index = 9;
			this.menuSep2.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 10;
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// fontDialog1
			// 
			this.fontDialog1.Apply += new System.EventHandler(this.fontDialog1_Apply);
			// 
			// menuResetWindow
			// 
			this.menuResetWindow.Index = 8;
			this.menuResetWindow.Text = "Reset Window Position";
			this.menuResetWindow.Click += new System.EventHandler(this.menuResetWindow_Click);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(192)));
			this.ClientSize = new System.Drawing.Size(552, 48);
			this.ContextMenu = this.contextMenu1;
			this.ControlBox = false;
			this.Controls.Add(this.lblLine1);
			this.Controls.Add(this.lblLine2);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.ForeColor = System.Drawing.Color.White;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmMain";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseMove);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>The main entry point for the application.</summary>
		[STAThread]
		static void Main(){
			// Runs the message loop until the form closes.
			Application.Run(new frmMain());
		}


		/// <summary>
		/// Accepts a message only when the character at offset 5 equals a fixed marker. The
		/// character code at offset 6 gives the write position. The text runs from offset 7 and
		/// excludes the last character: a 20-character message yields 12 characters.
		/// </summary>
		private void g_midiInput_SysEx(object sender, Multimedia.Midi.SysExEventArgs e){
			try{
				if (e.Message.Message.ToString().Substring(5,1)=="\x12"){
					//if we get here we know its a sysex we're looking for
					int iPos=e.Message.Message.ToString()[6];
					int iLen=e.Message.Message.Length-8;
					string sTemp=e.Message.Message.ToString().Substring(7,iLen);
					
					// Guards the buffer end: the text must finish at or before index 112.
					if ((iPos+sTemp.Length)<113){
						// Keeps [0,iPos), inserts the text, then keeps the rest up to 112. With
						// iPos 50 and 12 characters, that is 50+12+50 = 112, so the length never
						// changes. Malformed messages throw and are silently dropped by the catch.
						g_sDisplayText=g_sDisplayText.Substring(0,(iPos))+sTemp+g_sDisplayText.Substring(iPos+iLen,112-(iPos+iLen));
						fnUpdateText();
					}
				}
			}catch{}	
		}


		private void g_midiInput_SysExError(object sender, Multimedia.Midi.SysExHeaderErrorEventArgs e){
			
			
		}


		/// <summary>
		/// The first 56 characters go to the top line and the next 56 to the bottom line.
		/// </summary>
		private void fnUpdateText(){
			lblLine1.Text=g_sDisplayText.Substring(0,56);
			lblLine2.Text=g_sDisplayText.Substring(56,56);
		}




		private void frmMain_Load(object sender, System.EventArgs e){
			// Registry settings come first. A SysEx message arriving before the buffer is assigned
			// meets a null buffer and is dropped by the handler's catch.
			fnReadRegEntries();

			g_sDisplayText="                                               huskervu*";
			g_sDisplayText+="                                                 v1.0.1*";
			
			fnUpdateText();
		}



		/// <summary>
		/// The caller has already closed any previous input. This creates and opens the device,
		/// attaches the SysEx handlers, connects to an open output and then starts receiving.
		/// </summary>
		private void fnSetMidiInput(int iDevice){
			g_midiInput=new Multimedia.Midi.InputDevice(this.components,iDevice);
			g_midiInput.Open(iDevice);
			g_midiInput.SysExReceived+=new Multimedia.Midi.SysExEventHandler(g_midiInput_SysEx);
			g_midiInput.SysExHeaderErrorOccurred+=new Multimedia.Midi.SysExHeaderErrorHandler(g_midiInput_SysExError);
			if (g_midiOutput!=null){
				g_midiInput.Connect(g_midiOutput);
			}
			g_midiInput.Start();
		}

		/// <summary>
		/// Output needs no Start, only Open.
		/// </summary>
		private void fnSetMidiOutput(int iDevice){
			g_midiOutput=new Multimedia.Midi.OutputDevice(this.components,iDevice);
			g_midiOutput.Open(iDevice);
			// Passthrough is wired here if an input is already open, else by fnSetMidiInput.
			if (g_midiInput!=null){
				g_midiInput.Connect(g_midiOutput);
			}
		}
		
		private void contextMenu1_Popup(object sender, System.EventArgs e){
			
		
		}
		
		/// <summary>
		/// Only fixed-pitch fonts are offered, so each buffer position stays in a fixed column. The
		/// dialog result is ignored; on Cancel the dialog's Font stays at the value set here, so
		/// the labels keep their font.
		/// </summary>
		private void menuItemFont_Click(object sender, System.EventArgs e){
			fontDialog1.FixedPitchOnly=true;

			fontDialog1.Font=lblLine1.Font;
			fontDialog1.ShowDialog(this);
			
			this.lblLine1.Font=fontDialog1.Font;
			this.lblLine2.Font=fontDialog1.Font;
			
			
			
		}

		private void menuItem7_Click(object sender, System.EventArgs e){
			this.Close();
		}

		private void fontDialog1_Apply(object sender, System.EventArgs e){
		
		}



		private void frmMain_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e){
			if (e.Button==System.Windows.Forms.MouseButtons.Left){ //hold left mouse button to drag window
				// A fixed 4 pixels is added to the pointer offset.
				int X=e.X+4;
				int Y=e.Y+4;
				// Converts lblLine2's coordinates to form coordinates. lblLine1 is docked at the
				// top at 0,0 and needs no shift.
				if (sender==lblLine2){
					X=X+lblLine2.Left;
					Y=Y+lblLine2.Top;
				}
				g_pntMouse.X=X;
				g_pntMouse.Y=Y;
				g_bMouseDown=true;
			}


		}

		private void frmMain_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e){
			if (e.Button==System.Windows.Forms.MouseButtons.Left){ //hold left mouse button to drag window
				g_bMouseDown=false;
			}
			
		}

		private void frmMain_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e){
			if (e.Button==System.Windows.Forms.MouseButtons.Left && g_bMouseDown){ //hold left mouse button to drag window
				// The new location is the screen pointer minus the stored offset, so the grabbed
				// point stays under the pointer.
				Point p=MousePosition;
				p.X=p.X-g_pntMouse.X;
				p.Y=p.Y-g_pntMouse.Y;
				this.Location=p;
			}
			
		}


		private void menuTextColor_Click(object sender, System.EventArgs e){
			colorDialog1.Color=lblLine2.ForeColor;
			// The result is ignored, as in the font handler; on Cancel the colour keeps its preset
			// value.
			colorDialog1.ShowDialog(this);
			this.lblLine1.ForeColor=colorDialog1.Color;
			this.lblLine2.ForeColor=colorDialog1.Color;

		}

		private void notifyIcon1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e){
		}

		private void menuBackgroundColor_Click(object sender, System.EventArgs e){
			colorDialog1.Color=lblLine2.BackColor;
			colorDialog1.ShowDialog(this);
			this.lblLine1.BackColor=colorDialog1.Color;
			this.lblLine2.BackColor=colorDialog1.Color;
			// The form background changes too, so any gap around the labels matches them.
			this.BackColor=colorDialog1.Color;
			
		}
																		
		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e){
			// Every close path passes here, so settings are saved on each exit.
			notifyIcon1.Visible=false;
			fnWriteRegEntries();

		}

		private void menuIcon_TaskBar_Click(object sender, System.EventArgs e){
					
		}


		private void menuExit_Click(object sender, System.EventArgs e){
			this.Close();
		}

		/// <summary>
		/// Toggles between opacity 1 and 0.5, the same mapping fnReadRegEntries uses for a stored
		/// "True".
		/// </summary>
		private void menuTransparent_Click(object sender, System.EventArgs e){
			if (menuTransparent.Checked){//uncheck and use solid color
				menuTransparent.Checked=false;
				this.Opacity=1;
			}else{ //check and use transparent color
				menuTransparent.Checked=true;
				this.Opacity=.5;
			}			
		
		}

		private void menuOnTop_Click(object sender, System.EventArgs e){
			if (menuOnTop.Checked){//uncheck and let other windows cover this one
				menuOnTop.Checked=false;
				this.TopMost=false;
			}else{ //check and keep window on top
				menuOnTop.Checked=true;
				this.TopMost=true;
			}					
		}

		private void menuResetWindow_Click(object sender, System.EventArgs e)
		{
			// Moves the window to the screen origin and leaves its size unchanged.
			this.Top=0;
			this.Left=0;
		}
	}
}
