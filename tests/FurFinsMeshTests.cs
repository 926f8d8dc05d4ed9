using VVVV.Nodes;
using VVVV.PluginInterfaces.V1;
using Xunit;

namespace FurFinsMesh.Tests
{
	public class FurFinsMeshTests
	{
		[Fact]
		public void HostListsTheNodeByItsPluginInfo()
		{
			IPluginInfo info = PluginMeshTemplate.PluginInfo;
			Assert.Equal("FurFinsMesh", info.Name);
			Assert.Equal("Plugins", info.Category);
			Assert.Equal("VVVV.Nodes", info.Namespace);
			Assert.Equal("PluginMeshTemplate", info.Class);
		}
	}
}
