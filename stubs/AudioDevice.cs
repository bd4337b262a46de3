// Stand-in for the game's sound device (not rebuilt): writes the PCM it is asked to play to a stream.
using System.IO;

namespace VorbisPlayback
{
	class AudioDevice
	{
		public Stream Output;
		public int Rate, Channels;
		public bool Playing;

		public AudioDevice(Stream output) { Output = output; }
		public void Start(int rate, int channels) { Rate = rate; Channels = channels; Playing = true; }
		public void Write(byte[] data, int count) => Output.Write(data, 0, count);
	}
}
