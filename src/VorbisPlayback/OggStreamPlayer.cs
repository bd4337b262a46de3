using System;
using System.IO;

namespace VorbisPlayback
{
	/// <summary>
	/// Plays the Vorbis audio of an Ogg stream on an <see cref="AudioDevice"/>.
	/// </summary>
	internal class OggStreamPlayer : OggAudioPlayer
	{
		private Stream stream;
		private OggVorbisTheora.ogg.SyncState sync = new OggVorbisTheora.ogg.SyncState();
		private OggVorbisTheora.ogg.Page page = new OggVorbisTheora.ogg.Page();

		public OggStreamPlayer(Stream stream, AudioDevice output)
		{
			this.stream = stream;
			Output = output;

			// Finds the Vorbis stream: the first page whose first packet is a Vorbis header.
			using OggVorbisTheora.ogg.Packet packet = new OggVorbisTheora.ogg.Packet();
			while (true)
			{
				if (!ReadPage())
					throw new Exception(TextDecoder.l("SQBuAHYAYQBsAGkAZAAgAHMAdAByAGUAYQBtAA=="));
				OggVorbisTheora.ogg.StreamState streamState = new OggVorbisTheora.ogg.StreamState(page.serialno());
				streamState.pagein(page);
				if (streamState.packetout(packet) == 1 && BeginStream(packet, streamState))
					break;
				streamState.Dispose();
			}

			bool needsMoreData = false;
			while (ReadNextHeaderPacket(packet, ref needsMoreData))
				if (needsMoreData && !PageInNextPage())
					throw new Exception(TextDecoder.l("SQBuAHYAYQBsAGkAZAAgAHMAdAByAGUAYQBtAA=="));
			InitSynthesis();
			StartAudioStream();
		}

		public override void Dispose()
		{
			base.Dispose();
			sync.Dispose();
			page.Dispose();
		}

		public override void StartAudioStream()
		{
			Output.Start(VorbisInfo.rate, VorbisInfo.channels);
		}

		public override bool IsSoundRealPlaying()
		{
			return Output.Playing;
		}

		public override void OnSetPause(bool paused)
		{
			Output.Playing = !paused;
		}

		/// <summary>
		/// Decodes the next part of the stream and hands its PCM to <see cref="Output"/>; returns false at
		/// the end of the stream.
		/// </summary>
		public bool Update()
		{
			bool more = true;
			while (more && !FillPcmBuffer())
				more = PageInNextPage();
			Output.Write(buffer, BufferedBytes);
			BufferedBytes = 0;
			return more;
		}

		private bool PageInNextPage()
		{
			if (!ReadPage())
				return false;
			PageIn(page);
			return true;
		}

		private unsafe bool ReadPage()
		{
			while (sync.pageout(page) != 1)
			{
				int read = stream.Read(new Span<byte>(sync.buffer(4096), 4096));
				if (read == 0)
					return false;
				sync.wrote(read);
			}
			return true;
		}
	}
}
