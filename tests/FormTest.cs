using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using huskervu;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization=true)]

// Each test starts frmMain as Main does, with no saved settings and a ports folder of its own
// (MIDI_PORTS) holding a.in, b.in and x.out.
public abstract class FormTest : IDisposable {
	protected readonly string g_sPorts=Path.Combine(Path.GetTempPath(),Path.GetRandomFileName());
	private frmMain g_frmLast;

	protected FormTest(){
		Directory.CreateDirectory(g_sPorts);
		foreach (string sPort in new[] { "b.in","a.in","x.out" }){
			File.WriteAllBytes(Path.Combine(g_sPorts,sPort),new byte[0]);
		}
		Environment.SetEnvironmentVariable("MIDI_PORTS",g_sPorts);
		Registry.CurrentUser.DeleteSubKeyTree(@"Software\husker",false);
	}

	public void Dispose(){
		if (g_frmLast!=null && !g_frmLast.IsDisposed){
			g_frmLast.Close();
		}
		Directory.Delete(g_sPorts,true);
	}

	protected frmMain Start(){
		g_frmLast=new frmMain();
		g_frmLast.Show();
		Pump(() => false,200);
		return g_frmLast;
	}

	// Runs the form's message loop until the condition holds or the time is up.
	protected static bool Pump(Func<bool> bDone,int iMilliseconds=3000){
		DateTime dtEnd=DateTime.Now.AddMilliseconds(iMilliseconds);
		while (!bDone() && DateTime.Now<dtEnd){
			Application.DoEvents();
			Thread.Sleep(10);
		}
		return bDone();
	}

	protected static MenuItem Item(Menu menu,string sText){
		return menu.MenuItems.Cast<MenuItem>().Single(m => m.Text==sText);
	}

	protected static string Line(frmMain frm,int iLine){
		return frm.Controls["lblLine"+iLine].Text;
	}

	protected static T Field<T>(frmMain frm,string sName){
		return (T)typeof(frmMain).GetField(sName,BindingFlags.NonPublic|BindingFlags.Instance).GetValue(frm);
	}

	// Clicks a menu item whose handler shows a modal dialog; a timer runs inDialog while the
	// dialog is open, then closes it with OK.
	protected static void ClickThroughDialog(MenuItem item,Action inDialog){
		System.Windows.Forms.Timer timer=new System.Windows.Forms.Timer { Interval=200 };
		timer.Tick+=delegate {
			timer.Stop();
			inDialog();
			Application.OpenForms.Cast<Form>().Single(f => f.Modal).DialogResult=DialogResult.OK;
		};
		timer.Start();
		item.PerformClick();
		timer.Dispose();
	}

	protected void Append(string sPort,params byte[] bytes){
		using (FileStream fs=new FileStream(Path.Combine(g_sPorts,sPort),FileMode.Append,FileAccess.Write,FileShare.ReadWrite)){
			fs.Write(bytes,0,bytes.Length);
		}
	}

	// F0 00 00 66 14, the type byte, the position, the text and F7.
	protected static byte[] SysEx(int iType,int iPos,string sText){
		return new byte[] { 0xF0,0,0,0x66,0x14,(byte)iType,(byte)iPos }
			.Concat(sText.Select(c => (byte)c)).Concat(new byte[] { 0xF7 }).ToArray();
	}
}
