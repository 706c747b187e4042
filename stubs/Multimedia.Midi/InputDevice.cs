// Stand-in for the MIDI library Multimedia.Midi: an input port is a file, NAME.in, whose
// appended bytes are read as they come, as `tail -f` would (see MidiPorts.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace Multimedia.Midi {
	public class SysExMessage {
		// The whole message, F0 and F7 included, one char per byte.
		public string Message { get; internal set; }
	}

	public class SysExEventArgs : EventArgs {
		public SysExMessage Message { get; internal set; }
	}

	public class SysExHeaderErrorEventArgs : EventArgs {
	}

	public delegate void SysExEventHandler(object sender,SysExEventArgs e);
	public delegate void SysExHeaderErrorHandler(object sender,SysExHeaderErrorEventArgs e);

	public class InputDevice : Component {
		public event SysExEventHandler SysExReceived;
		// Declared for its callers: a file has no buffer headers to fail.
		public event SysExHeaderErrorHandler SysExHeaderErrorOccurred;

		private readonly SynchronizationContext g_context;
		private FileStream g_fsPort;
		private Thread g_thrRead;
		private volatile bool g_bReading;
		private OutputDevice g_midiThru;

		public InputDevice(IContainer container,int deviceID){
			container.Add(this);
			DeviceID=deviceID;
			g_context=SynchronizationContext.Current;
		}

		public static int DeviceCount {
			get { return MidiPorts.List(".in").Length; }
		}

		public int DeviceID { get; private set; }

		public static MidiInCaps GetCapabilities(int deviceID){
			return new MidiInCaps { name=MidiPorts.Name(".in",deviceID) };
		}

		public void Open(int deviceID){
			g_fsPort=new FileStream(MidiPorts.PortFile(".in",deviceID),FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
			DeviceID=deviceID;
		}

		public void Connect(OutputDevice outputDevice){
			g_midiThru=outputDevice;
		}

		public void Start(){
			g_fsPort.Seek(0,SeekOrigin.End);
			g_bReading=true;
			g_thrRead=new Thread(fnRead) { IsBackground=true };
			g_thrRead.Start();
		}

		public void Stop(){
			g_bReading=false;
			if (g_thrRead!=null && g_thrRead!=Thread.CurrentThread){
				g_thrRead.Join();
			}
			g_thrRead=null;
		}

		public void Close(){
			if (g_fsPort!=null){
				Stop();
				g_fsPort.Close();
				g_fsPort=null;
			}
		}

		protected override void Dispose(bool disposing){
			Close();
			base.Dispose(disposing);
		}

		private void fnRead(){
			byte[] bBuffer=new byte[256];
			List<char> lstSysEx=null;
			while (g_bReading){
				int iCount=g_fsPort.Read(bBuffer,0,bBuffer.Length);
				if (iCount==0){
					Thread.Sleep(10);
					continue;
				}
				OutputDevice midiThru=g_midiThru;
				if (midiThru!=null){
					midiThru.Send(bBuffer,iCount);
				}
				for (int n=0; n<iCount; n++){
					if (bBuffer[n]==0xF0){
						lstSysEx=new List<char>();
					}
					if (lstSysEx==null){
						continue;
					}
					lstSysEx.Add((char)bBuffer[n]);
					if (bBuffer[n]==0xF7){
						fnRaiseSysEx(new string(lstSysEx.ToArray()));
						lstSysEx=null;
					}
				}
			}
		}

		private void fnRaiseSysEx(string sMessage){
			SysExEventArgs e=new SysExEventArgs { Message=new SysExMessage { Message=sMessage } };
			SendOrPostCallback raise=delegate {
				SysExEventHandler handler=SysExReceived;
				if (handler!=null){
					handler(this,e);
				}
			};
			if (g_context!=null){
				g_context.Post(raise,null);
			}else{
				raise(null);
			}
		}
	}
}
