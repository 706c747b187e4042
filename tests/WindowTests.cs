/*
 * Checks frmMain's window at start and after each tray-menu command: the defaults, the
 * transparency, on-top and reset toggles, the font and colour dialogs driven through
 * ClickThroughDialog's timer, dragging through mouse handlers called by reflection, and the
 * settings that Exit and Close write under HKCU Software\husker\huskervu and the next Start reads
 * back.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using huskervu;

public class WindowTests : FormTest {
	[Fact]
	public void StartShowsBothLinesOnTopWithDefaultsAndTheMenuInTheTray(){
		frmMain frm=Start();

		Assert.Equal(56,Line(frm,1).Length);
		Assert.EndsWith(" huskervu*",Line(frm,1));
		Assert.EndsWith(" v1.0.1*",Line(frm,2));
		Assert.True(frm.TopMost);
		Assert.True(Item(frm.ContextMenu,"Always On Top").Checked);
		Assert.Equal(1,frm.Opacity);
		Assert.Equal(new Rectangle(0,0,672,55),frm.Bounds);
		// notifyIcon1 is private, so it is read by reflection; the tray and the form share one
		// ContextMenu object.
		NotifyIcon notifyIcon=Field<NotifyIcon>(frm,"notifyIcon1");
		Assert.True(notifyIcon.Visible);
		Assert.Same(frm.ContextMenu,notifyIcon.ContextMenu);
	}

	[Fact]
	public void TransparentOnTopAndResetToggleTheWindow(){
		frmMain frm=Start();
		MenuItem menuTransparent=Item(frm.ContextMenu,"Transparent");
		MenuItem menuOnTop=Item(frm.ContextMenu,"Always On Top");

		menuTransparent.PerformClick();
		Assert.True(menuTransparent.Checked);
		// Transparent switches Opacity between 1 and 0.5, and a second click restores it.
		Assert.Equal(0.5,frm.Opacity);
		menuTransparent.PerformClick();
		Assert.False(menuTransparent.Checked);
		Assert.Equal(1,frm.Opacity);

		menuOnTop.PerformClick();
		Assert.False(menuOnTop.Checked);
		Assert.False(frm.TopMost);
		menuOnTop.PerformClick();
		Assert.True(frm.TopMost);

		frm.Location=new Point(300,200);
		Item(frm.ContextMenu,"Reset Window Position").PerformClick();
		Assert.Equal(Point.Empty,frm.Location);
	}

	[Fact]
	public void SetFontSetsBothLinesFromAFixedPitchDialog(){
		frmMain frm=Start();
		// The dialog is fetched before the click so that the timer callback can check and set it
		// while it is open modally; OK then makes the form apply its Font.
		FontDialog fontDialog=Field<FontDialog>(frm,"fontDialog1");

		ClickThroughDialog(Item(frm.ContextMenu,"Set Font"),delegate {
			Assert.True(fontDialog.FixedPitchOnly);
			fontDialog.Font=new Font(FontFamily.GenericMonospace,20f);
		});

		Assert.Equal(20f,frm.Controls["lblLine1"].Font.Size);
		Assert.Equal(frm.Controls["lblLine1"].Font,frm.Controls["lblLine2"].Font);
	}

	[Fact]
	public void TextAndBackgroundColourComeFromTheColourDialog(){
		frmMain frm=Start();
		ColorDialog colorDialog=Field<ColorDialog>(frm,"colorDialog1");

		ClickThroughDialog(Item(frm.ContextMenu,"Text Color"),() => colorDialog.Color=Color.Yellow);
		ClickThroughDialog(Item(frm.ContextMenu,"Background Color"),() => colorDialog.Color=Color.Black);

		foreach (string sLabel in new[] { "lblLine1","lblLine2" }){
			// Colours are compared by ToArgb because Color equality also compares whether a colour
			// is named, and the label colours need not be named.
			Assert.Equal(Color.Yellow.ToArgb(),frm.Controls[sLabel].ForeColor.ToArgb());
			Assert.Equal(Color.Black.ToArgb(),frm.Controls[sLabel].BackColor.ToArgb());
		}
		Assert.Equal(Color.Black.ToArgb(),frm.BackColor.ToArgb());
	}

	[Fact]
	public void DraggingALineKeepsTheGrabbedPointUnderTheCursor(){
		frmMain frm=Start();
		// OnMouseDown and OnMouseMove are protected, so they are invoked by reflection to act out
		// a drag without real input.
		MethodInfo onMouseDown=typeof(Control).GetMethod("OnMouseDown",BindingFlags.NonPublic|BindingFlags.Instance);
		MethodInfo onMouseMove=typeof(Control).GetMethod("OnMouseMove",BindingFlags.NonPublic|BindingFlags.Instance);
		Control lblLine2=frm.Controls["lblLine2"];

		onMouseDown.Invoke(lblLine2,new object[] { new MouseEventArgs(MouseButtons.Left,1,10,5,0) });
		// The expected location depends on the real cursor, not on the move event's 50,50, so the
		// test moves the cursor and pumps until MousePosition reports it.
		Cursor.Position=new Point(400,300);
		Pump(() => Control.MousePosition==new Point(400,300));
		onMouseMove.Invoke(lblLine2,new object[] { new MouseEventArgs(MouseButtons.Left,0,50,50,0) });

		// Worked: the form's X is 400 minus 10, 4 and the label's Left, and its Y is 300 minus 5,
		// 4 and the label's Top.
		Assert.Equal(new Point(400-(10+4+lblLine2.Left),300-(5+4+lblLine2.Top)),frm.Location);
	}

	[Fact]
	public void ExitSavesTheSettingsAndTheNextStartRestoresThem(){
		frmMain frm=Start();
		frm.Location=new Point(120,90);
		Item(frm.ContextMenu,"Transparent").PerformClick();
		Item(frm.ContextMenu,"Always On Top").PerformClick();
		Item(Item(frm.ContextMenu,"Midi Input"),"b").PerformClick();
		Item(Item(frm.ContextMenu,"Midi Output"),"x").PerformClick();

		Item(frm.ContextMenu,"Exit").PerformClick();
		Assert.True(frm.IsDisposed);
		// Left is stored as a string, while MidiIn below is stored as an integer.
		Assert.Equal("120",Registry.CurrentUser.OpenSubKey(@"Software\husker\huskervu").GetValue("Left"));

		frm=Start();
		Assert.Equal(new Point(120,90),frm.Location);
		Assert.Equal(0.5,frm.Opacity);
		Assert.False(frm.TopMost);
		Assert.False(Item(frm.ContextMenu,"Always On Top").Checked);
		Assert.True(Item(Item(frm.ContextMenu,"Midi Input"),"b").Checked);
		Assert.True(Item(Item(frm.ContextMenu,"Midi Output"),"x").Checked);
		// The restored input is opened and read, not only checked.
		Append("b.in",SysEx(0x12,0,"again"));
		Assert.True(Pump(() => Line(frm,1).StartsWith("again")));

		// Saved ports that are gone at the next start fall back to none, and that is saved.
		frm.Close();
		File.Delete(Path.Combine(g_sPorts,"b.in"));
		File.Delete(Path.Combine(g_sPorts,"x.out"));
		frm=Start();
		Assert.EndsWith(" huskervu*",Line(frm,1));
		Assert.True(Item(Item(frm.ContextMenu,"Midi Input"),"none").Checked);
		Assert.True(Item(Item(frm.ContextMenu,"Midi Output"),"none").Checked);
		frm.Close();
		// Close also saves the settings, and an input of none is stored as -1.
		Assert.Equal(-1,Registry.CurrentUser.OpenSubKey(@"Software\husker\huskervu").GetValue("MidiIn"));
	}
}
