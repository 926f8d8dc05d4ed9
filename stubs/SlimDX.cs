// Stand-in for SlimDX, a Direct3D renderer binding that is not rebuilt here: an empty placeholder
// for the one type the plug-in names (the Mesh of its unused FDeviceMeshes field).
namespace SlimDX.Direct3D9
{
	public class Mesh
	{
	}
}
