// Stand-in for the OggVorbisTheora wrapper library (not to be had): each class holds its C structure in
// native memory and hands the work on to Debian's libogg0 and libvorbis0a (64-bit Linux layouts).
using System;
using System.Runtime.InteropServices;

namespace OggVorbisTheora
{
	abstract class NativeStruct : IDisposable
	{
		protected const string Ogg = "libogg.so.0", Vorbis = "libvorbis.so.0";
		// 512 bytes hold any of these structures; the largest, ogg_stream_state, takes 408.
		public readonly IntPtr Ptr = Marshal.AllocHGlobal(512);
		protected virtual void Clear() { }
		public void Dispose() { Clear(); Marshal.FreeHGlobal(Ptr); }
	}
}

namespace OggVorbisTheora.ogg
{
	class SyncState : NativeStruct
	{
		[DllImport(Ogg)] static extern int ogg_sync_init(IntPtr oy);
		[DllImport(Ogg)] static extern int ogg_sync_clear(IntPtr oy);
		[DllImport(Ogg)] static extern unsafe byte* ogg_sync_buffer(IntPtr oy, long size);
		[DllImport(Ogg)] static extern int ogg_sync_wrote(IntPtr oy, long bytes);
		[DllImport(Ogg)] static extern int ogg_sync_pageout(IntPtr oy, IntPtr og);

		public SyncState() => ogg_sync_init(Ptr);
		protected override void Clear() => ogg_sync_clear(Ptr);
		public unsafe byte* buffer(int size) => ogg_sync_buffer(Ptr, size);
		public int wrote(int bytes) => ogg_sync_wrote(Ptr, bytes);
		public int pageout(Page page) => ogg_sync_pageout(Ptr, page.Ptr);
	}

	class Page : NativeStruct
	{
		[DllImport(Ogg)] static extern int ogg_page_serialno(IntPtr og);

		public int serialno() => ogg_page_serialno(Ptr);
	}

	class Packet : NativeStruct { }

	class StreamState : NativeStruct
	{
		[DllImport(Ogg)] static extern int ogg_stream_init(IntPtr os, int serialno);
		[DllImport(Ogg)] static extern int ogg_stream_clear(IntPtr os);
		[DllImport(Ogg)] static extern int ogg_stream_pagein(IntPtr os, IntPtr og);
		[DllImport(Ogg)] static extern int ogg_stream_packetout(IntPtr os, IntPtr op);

		public StreamState(int serialno) => ogg_stream_init(Ptr, serialno);
		protected override void Clear() => ogg_stream_clear(Ptr);
		public int pagein(Page page) => ogg_stream_pagein(Ptr, page.Ptr);
		public int packetout(Packet packet) => ogg_stream_packetout(Ptr, packet.Ptr);
	}
}

namespace OggVorbisTheora.vorbis
{
	class Info : NativeStruct
	{
		[DllImport(Vorbis)] static extern void vorbis_info_init(IntPtr vi);
		[DllImport(Vorbis)] static extern void vorbis_info_clear(IntPtr vi);
		[DllImport(Vorbis)] static extern int vorbis_synthesis_headerin(IntPtr vi, IntPtr vc, IntPtr op);

		public Info() => vorbis_info_init(Ptr);
		protected override void Clear() => vorbis_info_clear(Ptr);
		public int synthesis_headerin(Comment comment, ogg.Packet packet) => vorbis_synthesis_headerin(Ptr, comment.Ptr, packet.Ptr);
		public int channels => Marshal.ReadInt32(Ptr, 4);
		public int rate => (int)Marshal.ReadInt64(Ptr, 8);
	}

	class Comment : NativeStruct
	{
		[DllImport(Vorbis)] static extern void vorbis_comment_init(IntPtr vc);
		[DllImport(Vorbis)] static extern void vorbis_comment_clear(IntPtr vc);

		public Comment() => vorbis_comment_init(Ptr);
		protected override void Clear() => vorbis_comment_clear(Ptr);
	}

	class DspState : NativeStruct
	{
		[DllImport(Vorbis)] static extern int vorbis_synthesis_init(IntPtr v, IntPtr vi);
		[DllImport(Vorbis)] static extern void vorbis_dsp_clear(IntPtr v);
		[DllImport(Vorbis)] static extern unsafe int vorbis_synthesis_pcmout(IntPtr v, out float** pcm);
		[DllImport(Vorbis)] static extern int vorbis_synthesis_read(IntPtr v, int samples);
		[DllImport(Vorbis)] static extern int vorbis_synthesis_blockin(IntPtr v, IntPtr vb);
		[DllImport(Vorbis)] static extern double vorbis_granule_time(IntPtr v, long granulepos);

		public DspState(Info info) => vorbis_synthesis_init(Ptr, info.Ptr);
		protected override void Clear() => vorbis_dsp_clear(Ptr);
		public unsafe int synthesis_pcmout(out float** pcm) => vorbis_synthesis_pcmout(Ptr, out pcm);
		public int synthesis_read(int samples) => vorbis_synthesis_read(Ptr, samples);
		public int synthesis_blockin(Block block) => vorbis_synthesis_blockin(Ptr, block.Ptr);
		public long granulepos => Marshal.ReadInt64(Ptr, 88);
		public double granule_time(long granulepos) => vorbis_granule_time(Ptr, granulepos);
	}

	class Block : NativeStruct
	{
		[DllImport(Vorbis)] static extern int vorbis_block_init(IntPtr v, IntPtr vb);
		[DllImport(Vorbis)] static extern int vorbis_block_clear(IntPtr vb);
		[DllImport(Vorbis)] static extern int vorbis_synthesis(IntPtr vb, IntPtr op);

		public Block(DspState dspState) => vorbis_block_init(dspState.Ptr, Ptr);
		protected override void Clear() => vorbis_block_clear(Ptr);
		public int synthesis(ogg.Packet packet) => vorbis_synthesis(Ptr, packet.Ptr);
	}
}
