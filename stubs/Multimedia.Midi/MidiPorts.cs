// Stand-in for the MIDI library Multimedia.Midi: these machines have no MIDI ports, so a port is
// a file in the folder named by the environment variable MIDI_PORTS, NAME.in for an input and
// NAME.out for an output, numbered in the ordinal order of their file names.
using System;
using System.IO;
using System.Linq;

namespace Multimedia.Midi {
	public struct MidiInCaps {
		public byte[] name;
	}

	public struct MidiOutCaps {
		public byte[] name;
	}

	internal static class MidiPorts {
		public static string[] List(string sExtension){
			string sFolder=Environment.GetEnvironmentVariable("MIDI_PORTS");
			if (String.IsNullOrEmpty(sFolder) || !Directory.Exists(sFolder)){
				return new string[0];
			}
			return Directory.GetFiles(sFolder).Where(s => Path.GetExtension(s)==sExtension)
				.OrderBy(s => Path.GetFileName(s),StringComparer.Ordinal).ToArray();
		}

		public static string PortFile(string sExtension,int iDevice){
			string[] sPorts=List(sExtension);
			if (iDevice<0 || iDevice>=sPorts.Length){
				throw new ArgumentOutOfRangeException("deviceID",iDevice,"No such MIDI port.");
			}
			return sPorts[iDevice];
		}

		public static byte[] Name(string sExtension,int iDevice){
			return System.Text.Encoding.ASCII.GetBytes(Path.GetFileNameWithoutExtension(PortFile(sExtension,iDevice)));
		}
	}
}
