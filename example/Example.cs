#:project ../src/GameParts.csproj
// Does the host's part: plays an .ogg to the stand-in sound device into a raw PCM file, then hit-tests a mask.
// dotnet run example/Example.cs -- OGG PCM-OUT MASK X Y
using Engine.MathEx;
using Masks;
using VorbisPlayback;

using (Stream ogg = File.OpenRead(args[0]))
using (Stream pcm = File.Create(args[1]))
using (OggStreamPlayer player = new OggStreamPlayer(ogg, new AudioDevice(pcm)))
{
	while (player.Update())
		;
	Console.WriteLine($"rate {player.Output.Rate}, channels {player.Output.Channels}, time {player.GetPlaybackTime()} s");
}

MaskCache.Mask mask = MaskCache.Load(args[2]);
Console.WriteLine(mask == null ? "mask could not be loaded" : "hit: " + mask.HitTest(new Vec2(float.Parse(args[3]), float.Parse(args[4]))));
