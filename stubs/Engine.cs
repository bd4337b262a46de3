// Stand-in for the game engine that hosts this code (not rebuilt): only the members the code uses.
namespace Engine
{
	class EngineApp
	{
		public static EngineApp Instance;
		public bool IsResourceEditor;
	}
}

namespace Engine.MathEx
{
	struct Vec2
	{
		public float X, Y;
		public Vec2(float x, float y) { X = x; Y = y; }
	}

	struct Vec2i
	{
		public static readonly Vec2i Zero = new Vec2i(0, 0);
		public int X, Y;
		public Vec2i(int x, int y) { X = x; Y = y; }

		public void Clamp(Vec2i min, Vec2i max)
		{
			X = System.Math.Clamp(X, min.X, max.X);
			Y = System.Math.Clamp(Y, min.Y, max.Y);
		}
	}
}
