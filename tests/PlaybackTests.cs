/*
 * Expects tone.ogg to decode through Play, which sets the pause state before draining Update, into
 * 16-bit PCM with the right rate, channels, byte count, playback time and left-channel zero
 * crossings; expects a paused player to reach the same time but write nothing, and a PNG input to
 * throw.
 */
using System;
using System.IO;
using VorbisPlayback;
using Xunit;

// tone.ogg: 0.5 s of 440 Hz, stereo, 22050 Hz.
public class PlaybackTests
{
	static MemoryStream Play(string path, bool paused, out AudioDevice device, out float time)
	{
		MemoryStream pcm = new MemoryStream();
		device = new AudioDevice(pcm);
		using Stream ogg = File.OpenRead(path);
		using OggStreamPlayer player = new OggStreamPlayer(ogg, device);
		player.OnSetPause(paused);
		while (player.Update())
			;
		time = player.GetPlaybackTime();
		return pcm;
	}

	[Fact]
	public void DecodesTheToneInto16BitPcm()
	{
		byte[] pcm = Play("tone.ogg", false, out AudioDevice device, out float time).ToArray();
		Assert.Equal((22050, 2), (device.Rate, device.Channels));
		// Half a second at 22050 Hz is 11025 frames, each holding 2 channels of 2-byte samples.
		Assert.Equal(11025 * 2 * 2, pcm.Length);
		Assert.Equal(0.5, time, 0.01);
		// 220 cycles of the left channel cross zero about 440 times.
		int crossings = 0;
		// Each stereo frame is 4 bytes and starts with its left sample.
		for (int i = 4; i < pcm.Length; i += 4)
			if (BitConverter.ToInt16(pcm, i) < 0 != BitConverter.ToInt16(pcm, i - 4) < 0)
				crossings++;
		Assert.InRange(crossings, 430, 450);
	}

	[Fact]
	public void PausedDecodesAllButPlaysNothing()
	{
		Assert.Equal(0, Play("tone.ogg", true, out _, out float time).Length);
		Assert.Equal(0.5, time, 0.01);
	}

	[Fact]
	public void AStreamThatIsNotOggVorbisThrows()
	{
		Assert.Throws<Exception>(() => Play("mask.png", false, out _, out _));
	}
}
