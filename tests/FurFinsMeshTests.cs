using System;
using System.IO;
using System.Linq;
using StandIn;
using VVVV.Nodes;
using VVVV.PluginInterfaces.V1;
using Xunit;

namespace FurFinsMesh.Tests
{
	public class FurFinsMeshTests : IDisposable
	{
		private readonly Host FHost = new Host();
		private readonly PluginMeshTemplate FNode = new PluginMeshTemplate();
		// One triangle A(0,0,0) B(2,0,0) C(0,3,0), with normals that are not unit length.
		private static readonly double[] FTriangle = { 0, 0, 0, 2, 0, 0, 0, 3, 0 };
		/// <summary>
		/// Each normal has length 2, so the unit normals expected below are these scaled down.
		/// </summary>
		private static readonly double[] FTriangleNormals = { 0, 0, 2, 0, 2, 0, 2, 0, 0 };
		private static readonly double[] FTriangleTexCoords = { 0.1, 0.2, 0.3, 0.4, 0.5, 0.6 };

		public FurFinsMeshTests()
		{
			FNode.SetPluginHost(FHost);
		}

		public void Dispose()
		{
			FNode.Dispose();
		}

		/// <summary>
		/// Fill replaces a pin's whole value array and marks it changed, so each call sets the
		/// slice counts anew. The host then evaluates with the largest of them.
		/// </summary>
		private void Evaluate(double[] Vertices, double[] Normals, double[] TexCoords, params double[] Indices)
		{
			FHost.Pins["Model vertices"].Fill(Vertices);
			FHost.Pins["Model normals"].Fill(Normals);
			FHost.Pins["Model TexCoords"].Fill(TexCoords);
			FHost.Pins["Model indices"].Fill(Indices);
			FHost.Evaluate(FNode);
		}

		/// <summary>
		/// Flattens slices FirstSlice to FirstSlice + Slices - 1. A read past the last slice wraps
		/// modulo SliceCount instead of failing.
		/// </summary>
		private double[] Values(string Pin, int FirstSlice, int Slices)
		{
			return Enumerable.Range(FirstSlice, Slices).SelectMany(i => FHost.Pins[Pin][i]).ToArray();
		}

		[Fact]
		public void HostListsTheNodeByItsPluginInfo()
		{
			IPluginInfo info = PluginMeshTemplate.PluginInfo;
			Assert.Equal("FurFinsMesh", info.Name);
			Assert.Equal("Plugins", info.Category);
			Assert.Equal("VVVV.Nodes", info.Namespace);
			Assert.Equal("PluginMeshTemplate", info.Class);
		}

		[Fact]
		public void OneTriangleGivesThreeFins()
		{
			Evaluate(FTriangle, FTriangleNormals, FTriangleTexCoords, 0, 1, 2);

			// Three edges give 3 × 4 = 12 vertices, each edge end written twice: A A B B, then B B
			// C C, then C C A A.
			Assert.Equal(new double[] { 0, 0, 0, 0, 0, 0, 2, 0, 0, 2, 0, 0, 2, 0, 0, 2, 0, 0, 0, 3, 0, 0, 3, 0, 0, 3, 0, 0, 3, 0, 0, 0, 0, 0, 0, 0 },
				Values("Transformed vertices", 0, 12));
			Assert.Equal(new double[] { 0, 0, 1, 0, 0, 1, 0, 1, 0, 0, 1, 0 }, Values("Normal information", 0, 4));
			Assert.Equal(new double[] { 0, 1, 0, 0, 1, 1, 1, 0 }, Values("Texture coords", 0, 4));
			Assert.Equal(new double[] { 0.1, 0.2, 0.1, 0.2, 0.3, 0.4, 0.3, 0.4 }, Values("Original Texture coords", 0, 4));
			// Every fin adds two triangles, with indices shifted by 4 per fin: 1 2 0 1 3 2, then 5
			// 6 4 5 7 6.
			Assert.Equal(new double[] { 1, 2, 0, 1, 3, 2, 5, 6, 4, 5, 7, 6, 9, 10, 8, 9, 11, 10 }, Values("Transformed indices", 0, 18));
			Assert.Equal(12, FHost.Pins["Normal information"].SliceCount);
			Assert.Equal(12, FHost.Pins["Texture coords"].SliceCount);
			Assert.Equal(12, FHost.Pins["Original Texture coords"].SliceCount);
		}

		// Triangles A(0,0,0) B(1,0,0) C(0,1,0) and C B D(1,1,0) share the edge B-C, walked the other way,
		// either through the same vertices or through copies (a texture seam) moved by Offset in x.
		[Theory]
		[InlineData(false, 0, 5)]
		[InlineData(true, 0, 5)]
		[InlineData(true, 0.00005, 5)]
		[InlineData(true, 0.001, 6)]
		public void SharedEdgeGivesOneFin(bool Seam, double Offset, int Fins)
		{
			// Indices 0 1 2 2 1 3 give six edges, and B-C and C-B merge into one, so 5 fins. Seam
			// copies offset by 0.00005 still merge, while 0.001 keeps them apart.
			if (Seam)
			{
				Evaluate(new double[] { 0, 0, 0, 1, 0, 0, 0, 1, 0, Offset, 1, 0, 1 + Offset, 0, 0, 1, 1, 0 },
					new double[] { 0, 0, 1, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0, 0, 1, 0, 0 },
					new double[] { 0, 0, 1, 0, 0, 1, 0.5, 0.5, 0.5, 0.5, 1, 1 }, 0, 1, 2, 3, 4, 5);
			}
			else
			{
				Evaluate(new double[] { 0, 0, 0, 1, 0, 0, 0, 1, 0, 1, 1, 0 }, new double[] { 0, 0, 1 },
					new double[] { 0, 0, 1, 0, 0, 1, 1, 1 }, 0, 1, 2, 2, 1, 3);
			}

			Assert.Equal(4 * Fins, FHost.Pins["Transformed vertices"].SliceCount);
			Assert.Equal(6 * Fins, FHost.Pins["Transformed indices"].SliceCount);
			// The fin of B-C comes from the first triangle.
			Assert.Equal(new double[] { 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1 }, Values("Normal information", 4, 4));
			// These are B's (1,0) and C's (0,1) texture coordinates from the first triangle, not
			// the copies' (0.5,0.5).
			Assert.Equal(new double[] { 1, 0, 1, 0, 0, 1, 0, 1 }, Values("Original Texture coords", 4, 4));
		}

		[Theory]
		[InlineData(4, 3)]
		[InlineData(2, 0)]
		public void IndicesBeyondTheLastWholeTriangleAreDropped(int Indices, int Fins)
		{
			// Four indices hold one whole triangle plus one spare, giving 3 fins. Two indices hold
			// none, so every output ends with zero slices.
			Evaluate(FTriangle, FTriangleNormals, FTriangleTexCoords, new double[] { 0, 1, 2, 0 }.Take(Indices).ToArray());

			Assert.Equal(4 * Fins, FHost.Pins["Transformed vertices"].SliceCount);
			Assert.Equal(4 * Fins, FHost.Pins["Normal information"].SliceCount);
			Assert.Equal(4 * Fins, FHost.Pins["Texture coords"].SliceCount);
			Assert.Equal(4 * Fins, FHost.Pins["Original Texture coords"].SliceCount);
			Assert.Equal(6 * Fins, FHost.Pins["Transformed indices"].SliceCount);
		}

		[Fact]
		public void OutputsAreRebuiltOnlyWhenAnInputChanges()
		{
			Evaluate(FTriangle, FTriangleNormals, FTriangleTexCoords, 0, 1, 2);
			// The evaluation above cleared every input's changed flag, so an evaluation with no
			// new Fill should leave this overwritten value alone.
			FHost.Pins["Transformed indices"].SetValue(0, 99);

			FHost.Evaluate(FNode);
			Assert.Equal(99, FHost.Pins["Transformed indices"][0][0]);

			FHost.Pins["Model normals"].Fill(FTriangleNormals);
			FHost.Evaluate(FNode);
			// A Fill of the normals alone marks one input changed, and the rebuilt first index is
			// again 1.
			Assert.Equal(1, FHost.Pins["Transformed indices"][0][0]);
		}

		[Fact]
		public void DisposeLogsTheDeletionOnce()
		{
			StringWriter log = new StringWriter();
			FHost.Output = log;

			FNode.Dispose();
			FNode.Dispose();

			Assert.Equal("Debug: PluginMeshTemplate is being deleted" + Environment.NewLine, log.ToString());
		}
	}
}
