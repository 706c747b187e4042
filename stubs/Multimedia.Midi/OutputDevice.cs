// Stand-in for the MIDI library Multimedia.Midi: an output port is a file, NAME.out, that what
// is sent is appended to (see MidiPorts.cs).
using System.ComponentModel;
using System.IO;

namespace Multimedia.Midi {
	public class OutputDevice : Component {
		private FileStream g_fsPort;

		public OutputDevice(IContainer container,int deviceID){
			container.Add(this);
			DeviceID=deviceID;
		}

		public static int DeviceCount {
			get { return MidiPorts.List(".out").Length; }
		}

		public int DeviceID { get; private set; }

		public static MidiOutCaps GetCapabilities(int deviceID){
			return new MidiOutCaps { name=MidiPorts.Name(".out",deviceID) };
		}

		public void Open(int deviceID){
			g_fsPort=new FileStream(MidiPorts.PortFile(".out",deviceID),FileMode.Append,FileAccess.Write,FileShare.ReadWrite);
			DeviceID=deviceID;
		}

		internal void Send(byte[] bytes,int iCount){
			lock (this){
				if (g_fsPort!=null){
					g_fsPort.Write(bytes,0,iCount);
					g_fsPort.Flush();
				}
			}
		}

		public void Close(){
			lock (this){
				if (g_fsPort!=null){
					g_fsPort.Close();
					g_fsPort=null;
				}
			}
		}

		protected override void Dispose(bool disposing){
			Close();
			base.Dispose(disposing);
		}
	}
}
