/*
 * Turns images into per-pixel alpha masks cached by path, and answers hit tests against them. Load
 * reuses a cached Mask or builds one through LoadFromPath, and caches it only on success. In a
 * resource editor the entry is removed first, so the file is read again on each call.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using StbImageSharp;
using Engine;
using Engine.MathEx;

namespace Masks
{
	static partial class MaskCache
	{
		static Dictionary<string, Mask> loadedMasks = new Dictionary<string, Mask>();

		////////////////////////////////////

		public static Mask Load(string path)
		{
			//don't cache masks in a resource editor
			if (EngineApp.Instance != null && EngineApp.Instance.IsResourceEditor)
				loadedMasks.Remove(path);

			Mask mask;
			if (!loadedMasks.TryGetValue(path, out mask))
			{
				mask = new Mask();
				// A missing file yields null and nothing is cached, so a later call tries again.
				if (!mask.LoadFromPath(path))
					return null;
				loadedMasks.Add(path, mask);
			}

			return mask;
		}

		////////////////////////////////////

		public partial class Mask
		{
			Vec2i size;
			BitArray bits;

			/////////////////////////////////////

			public bool HitTest(Vec2 factors)
			{
				// Factors are fractions of width and height: size 100x50 with (0.5, 1.0) gives
				// (50, 50), which the clamp turns into (50, 49).
				Vec2i position = new Vec2i((int)(size.X * factors.X), (int)(size.Y * factors.Y));
				position.Clamp(Vec2i.Zero, new Vec2i(size.X - 1, size.Y - 1));
				return bits.Get(position.Y * size.X + position.X);
			}

			public bool LoadFromPath(string path)
			{
				if (!File.Exists(path))
					return false;
				// Bit y * width + x is set where that pixel's alpha is at least 128.
				ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlueAlpha);
				size = new Vec2i(image.Width, image.Height);
				bits = new BitArray(image.Width * image.Height);
				for (int i = 0; i < bits.Length; i++)
					bits[i] = image.Data[i * 4 + 3] >= 128;
				return true;
			}
		}
	}
}
