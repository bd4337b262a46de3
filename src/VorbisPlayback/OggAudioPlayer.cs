/*
 * Decodes the Vorbis audio of one Ogg stream into interleaved 16-bit little-endian PCM in a byte
 * buffer that subclasses pass to a device. The caller first hands BeginStream the first header
 * packet and its stream state. It then calls ReadNextHeaderPacket, feeding pages through PageIn,
 * until that returns false. After that it calls InitSynthesis and then alternates PageIn with
 * FillPcmBuffer. The state field counts the headers accepted so far, and BufferedBytes counts the
 * bytes filled.
 */
using System;

namespace VorbisPlayback
{
	/// <summary>
	/// Decodes the Vorbis audio of an Ogg stream into 16-bit PCM for a sound device.
	/// </summary>
	internal abstract class OggAudioPlayer : IDisposable
	{
		protected const int BufferThreshold = 32768;

		internal AudioDevice Output;

		internal OggVorbisTheora.vorbis.Info VorbisInfo;
		private OggVorbisTheora.vorbis.Comment vorbisComment;
		private OggVorbisTheora.vorbis.DspState vorbisDspState;
		private OggVorbisTheora.vorbis.Block vorbisBlock;
		private OggVorbisTheora.ogg.StreamState vorbisOggStreamState;

		internal int BufferedBytes;

		private OggVorbisTheora.ogg.Packet vorbisOggPacket;

		private int state;

		public abstract void StartAudioStream();
		public abstract bool IsSoundRealPlaying();

		/// <summary>
		/// The array is four times BufferThreshold, so one decode pass can run past the threshold
		/// without overflowing it.
		/// </summary>
		protected byte[] buffer = new byte[BufferThreshold * 4];

		/////////////////////////////////////////////

		//Decoding

		public OggAudioPlayer()
		{
			VorbisInfo = new OggVorbisTheora.vorbis.Info();
			vorbisComment = new OggVorbisTheora.vorbis.Comment();
			vorbisOggPacket = new OggVorbisTheora.ogg.Packet();
		}

		public virtual void Dispose()
		{
			if (vorbisOggPacket != null)
			{
				vorbisOggPacket.Dispose();
				vorbisOggPacket = null;
			}
			if (vorbisDspState != null)
			{
				vorbisDspState.Dispose();
				vorbisDspState = null;
			}
			if (vorbisBlock != null)
			{
				vorbisBlock.Dispose();
				vorbisBlock = null;
			}
			if (VorbisInfo != null)
			{
				VorbisInfo.Dispose();
				VorbisInfo = null;
			}
			if (vorbisComment != null)
			{
				vorbisComment.Dispose();
				vorbisComment = null;
			}
			if (vorbisOggStreamState != null)
			{
				vorbisOggStreamState.Dispose();
				vorbisOggStreamState = null;
			}
		}

		internal void InitSynthesis()
		{
			vorbisDspState = new OggVorbisTheora.vorbis.DspState(VorbisInfo);
			vorbisBlock = new OggVorbisTheora.vorbis.Block(vorbisDspState);
		}

		internal void PageIn(OggVorbisTheora.ogg.Page page)
		{
			vorbisOggStreamState.pagein(page);
		}

		internal bool BeginStream(OggVorbisTheora.ogg.Packet packet, OggVorbisTheora.ogg.StreamState streamState)
		{
			if (VorbisInfo.synthesis_headerin(vorbisComment, packet) >= 0)
			{
				vorbisOggStreamState = streamState;
				// State 1 means one header is in, and ReadNextHeaderPacket stops once state
				// reaches 3.
				state = 1;
				return true;
			}
			return false;
		}

		internal bool ReadNextHeaderPacket(OggVorbisTheora.ogg.Packet packet, ref bool needsMoreData)
		{
			needsMoreData = false;

			if (state == 3)
				return false;

			int res = vorbisOggStreamState.packetout(packet);
			if (res == 1)
			{
				if (VorbisInfo.synthesis_headerin(vorbisComment, packet) != 0)//error
					throw new Exception(TextDecoder.l("SQBuAHYAYQBsAGkAZAAgAHMAdAByAGUAYQBtAA=="));

				state++;
				return true;
			}

			if (res < 0)
				throw new Exception(TextDecoder.l("SQBuAHYAYQBsAGkAZAAgAHMAdAByAGUAYQBtAA=="));

			// True with needsMoreData set asks the caller to PageIn another page and call again.
			needsMoreData = true;
			return true;
		}

		internal unsafe bool FillPcmBuffer()
		{
			// When the sound is not actually playing, the buffer is emptied and each call does one
			// decode step without writing any output.
			bool isSoundRealPlaying = IsSoundRealPlaying();
			if (!isSoundRealPlaying)
				BufferedBytes = 0;

			while (!IsBufferFull())
			{
				float** pcm;
				int samples = vorbisDspState.synthesis_pcmout(out pcm);

				if (samples > 0 && BufferedBytes < buffer.Length)
				{
					int writtenInSamples;

					if (isSoundRealPlaying)
					{
						// Only whole frames are counted: with 2 channels and 131072 free bytes,
						// 131072 / 4 = 32768 frames.
						int readyToWriteInSamples = (buffer.Length - BufferedBytes) / (VorbisInfo.channels * 2);

						writtenInSamples = 0;
						while (writtenInSamples < samples && writtenInSamples < readyToWriteInSamples)
						{
							for (int channel = 0; channel < VorbisInfo.channels; channel++)
							{
								// Samples in -1..1 are scaled and clamped: 1.2 becomes 39320 and
								// is then clamped to 32767.
								int value = (int)(pcm[channel][writtenInSamples] * 32767.0f);
								if (value < -32768)
									value = -32768;
								if (value > 32767)
									value = 32767;
								if (value < 0)
									value |= 0x8000;

								buffer[BufferedBytes] = (byte)(value & 0xff);
								BufferedBytes++;
								buffer[BufferedBytes] = (byte)((value >> 8) & 0xff);
								BufferedBytes++;
							}

							writtenInSamples++;
						}
					}
					else
						writtenInSamples = samples;

					// Only the copied samples are consumed, and the rest stay queued for the next
					// call.
					vorbisDspState.synthesis_read(writtenInSamples);
				}
				else
				{
					// With no decoded samples left, the next packet is pulled, and false tells the
					// caller to supply more pages.
					if (vorbisOggStreamState.packetout(vorbisOggPacket) <= 0)
						return false;

					if (vorbisBlock.synthesis(vorbisOggPacket) == 0)
						vorbisDspState.synthesis_blockin(vorbisBlock);
				}

				if (!isSoundRealPlaying)
					return true;
			}

			return true;
		}

		public bool IsBufferFull()
		{
			return BufferedBytes >= BufferThreshold;
		}

		public virtual void OnSetPause(bool paused)
		{

		}

		protected internal virtual void OnUpdateSoundPosition()
		{

		}

		internal float GetPlaybackTime()
		{
			return (float)vorbisDspState.granule_time(vorbisDspState.granulepos);
		}

	}
}
