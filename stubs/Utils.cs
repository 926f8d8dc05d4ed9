// Stand-in for the host SDK assembly VVVV.Utils, which no package registry here serves: the two
// vector types that the plug-in uses, and an empty placeholder for its VColor namespace.
namespace VVVV.Utils.VMath
{
	public struct Vector2D
	{
		public double x;
		public double y;

		public Vector2D(double x, double y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3D
	{
		public double x;
		public double y;
		public double z;

		public Vector3D(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		// Normalization: the vector scaled to unit length.
		public static Vector3D operator ~(Vector3D v)
		{
			double length = System.Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
			return new Vector3D(v.x / length, v.y / length, v.z / length);
		}
	}
}

namespace VVVV.Utils.VColor
{
	// Placeholder only, so that the plug-in's using line resolves.
	public static class VColor
	{
	}
}
