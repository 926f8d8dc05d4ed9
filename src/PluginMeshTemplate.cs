#region using

using System;
using System.Collections.Generic;
using System.Diagnostics; //StackTrace
using System.Reflection;  //MethodBase
using VVVV.PluginInterfaces.V1;
using VVVV.Utils.VColor;
using VVVV.Utils.VMath;
using SlimDX.Direct3D9;
using SlimDX;

#endregion using

namespace VVVV.Nodes
{
	/// <summary>
	/// An edge is keyed by endpoint positions, not by index, so vertices duplicated at one position
	/// (for example along a texture seam) still yield a single fin, taking normals and texture
	/// coordinates from the first triangle that reaches that edge.
	/// </summary>
	class Edge
	{
		public Vector3D v1;
		public Vector3D v2;
		
		public Edge(Vector3D v1, Vector3D v2)
		{
			this.v1 = v1;
			this.v2 = v2;
		}

		/// <summary>
		/// Two edges are equal when every coordinate matches within 0.0001, in either direction, so
		/// A-&gt;B and B-&gt;A count as one edge whatever the winding of the triangle.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj.GetType() != typeof(Edge))
			{
				throw (new FormatException());
			}
			Edge other = (Edge)obj;
			return ((Math.Abs(v1.x - other.v1.x) < 0.0001)
				&& (Math.Abs(v1.y - other.v1.y) < 0.0001)
				&& (Math.Abs(v1.z - other.v1.z) < 0.0001)
				&& (Math.Abs(v2.x - other.v2.x) < 0.0001)
				&& (Math.Abs(v2.y - other.v2.y) < 0.0001)
				&& (Math.Abs(v2.z - other.v2.z) < 0.0001)
			   ) || (
				(Math.Abs(v2.x - other.v1.x) < 0.0001)
				&& (Math.Abs(v2.y - other.v1.y) < 0.0001)
				&& (Math.Abs(v2.z - other.v1.z) < 0.0001)
				&& (Math.Abs(v1.x - other.v2.x) < 0.0001)
				&& (Math.Abs(v1.y - other.v2.y) < 0.0001)
				&& (Math.Abs(v1.z - other.v2.z) < 0.0001)
				);
		}
	}

	/// <summary>
	/// Node that emits one fin quad per distinct mesh edge, with positions, normals, fin
	/// coordinates, original coordinates and indices.
	/// </summary>
	public class PluginMeshTemplate : IPlugin, IDisposable
	{
		#region fields & pins

		private IPluginHost FHost;
		private IValueIn FInputVertices;
		private IValueIn FInputNormals;
		private IValueIn FInputIndices;
		private IValueIn FInputTexCoords;
		private IValueOut FOutputVertices;
		private IValueOut FOutputNormals;
		private IValueOut FOutputOriginalTexCoords;
		private IValueOut FOutputIndices;
		private IValueOut FOutputTexCoords;
		
		private static IPluginInfo FPluginInfo;
		
		#endregion fields & pins
		
		#region constructor/destructor
		
		private bool FDisposed = false;
		private Dictionary<int, Mesh> FDeviceMeshes = new Dictionary<int, Mesh>();
		
		public PluginMeshTemplate()
		{
		}
		

        public void Dispose()
		{
        	Dispose(true);
        	// This object will be cleaned up by the Dispose method.
        	// Therefore, you should call GC.SupressFinalize to
        	// take this object off the finalization queue 
        	// and prevent finalization code for this object
        	// from executing a second time.
        	GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        	// Check to see if Dispose has already been called. 
	        if(!this.FDisposed)
	        {
	            // If disposing equals true, dispose all managed 
	            // and unmanaged resources. 
	            if(disposing)
	            {
	                // Dispose managed resources.
	            }

	            // Release unmanaged resources. If disposing is false, 
	            // only the following code is executed.
	            
	            FHost.Log(TLogType.Debug, "PluginMeshTemplate is being deleted");
	        }
        	this.FDisposed = true;
        }
        
        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method 
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~PluginMeshTemplate() 
        {      
	        // Do not re-create Dispose clean-up code here.
	        // Calling Dispose(false) is optimal for readability and maintainability.
	        Dispose(false);
        }
		#endregion constructor/destructor

        #region PluginInfo
		
        public static IPluginInfo PluginInfo
        {
            get
            {
                // Built once and shared by all instances, since the field is static.
                if (FPluginInfo==null)
                {
                    //fill out nodes info
                    //see: http://www.vvvv.org/tiki-index.php?page=SDK.Documentation.NodeInfo
                    FPluginInfo = new PluginInfo();
                    FPluginInfo.Name = "FurFinsMesh";
                    FPluginInfo.Category = "Plugins";
                    FPluginInfo.Version = "";
                    FPluginInfo.Author = "Jane Example";
                    FPluginInfo.Help = "Creates a mesh for rendering fur fins.";
                    FPluginInfo.Tags = "";
                    FPluginInfo.Credits = "";
                    FPluginInfo.Bugs = "";
                    FPluginInfo.Warnings = "";

                    //leave below as is
                    System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(true);
                    // Frame 0 is this getter, so its declaring type supplies namespace and class
                    // name and stays correct if the class is renamed.
                    System.Diagnostics.StackFrame stackFrame = stackTrace.GetFrame(0);
                    System.Reflection.MethodBase methodBase = stackFrame.GetMethod();
                    FPluginInfo.Namespace = methodBase.DeclaringType.Namespace;
                    FPluginInfo.Class = methodBase.DeclaringType.Name;
                }
                return FPluginInfo;
            }
        }

        #endregion PluginInfo
	
		#region evaluate
		// This method is called when the node is to be evaluated
		public void Evaluate(int SpreadMax)
		{
			// Outputs are rebuilt only when an input pin changes; otherwise they keep the previous
			// result.
			if (FInputVertices.PinIsChanged || FInputIndices.PinIsChanged || FInputNormals.PinIsChanged || FInputTexCoords.PinIsChanged)
			{
				LinkedList<Edge> edges = new LinkedList<Edge>();
				LinkedList<Vector3D> outputPoints = new LinkedList<Vector3D>();
				LinkedList<Vector3D> outputNormals = new LinkedList<Vector3D>();
				LinkedList<Vector2D> outputTexCoords = new LinkedList<Vector2D>();
				LinkedList<Vector2D> outputOriginalTexCoords = new LinkedList<Vector2D>();
				LinkedList<int> outputIndices = new LinkedList<int>();
				double v1index, v2index, v3index;
				Vector3D v1, v2, v3, n1, n2, n3;
				Vector2D t1, t2, t3;
				Edge edge;

				// Integer division drops a trailing one or two indices that do not form a full
				// triangle; with fewer than three indices no fins are produced and all outputs get
				// zero slices.
				for (int i = 0; i < FInputIndices.SliceCount / 3; i++)
				{
					v1 = new Vector3D();
					v2 = new Vector3D();
					v3 = new Vector3D();
					n1 = new Vector3D();
					n2 = new Vector3D();
					n3 = new Vector3D();
					t1 = new Vector2D();
					t2 = new Vector2D();
					t3 = new Vector2D();
					// Indices arrive as doubles and are truncated by the int cast before they
					// address the vertex, normal and texture coordinate pins, so those three pins
					// are expected to be indexed alike.
					FInputIndices.GetValue(i * 3, out v1index);
					FInputVertices.GetValue3D((int)v1index, out v1.x, out v1.y, out v1.z);
					FInputNormals.GetValue3D((int)v1index, out n1.x, out n1.y, out n1.z);
					FInputTexCoords.GetValue2D((int)v1index, out t1.x, out t1.y);
					FInputIndices.GetValue(i * 3 + 1, out v2index);
					FInputVertices.GetValue3D((int)v2index, out v2.x, out v2.y, out v2.z);
					FInputNormals.GetValue3D((int)v2index, out n2.x, out n2.y, out n2.z);
					FInputTexCoords.GetValue2D((int)v2index, out t2.x, out t2.y);
					FInputIndices.GetValue(i * 3 + 2, out v3index);
					FInputVertices.GetValue3D((int)v3index, out v3.x, out v3.y, out v3.z);
					FInputNormals.GetValue3D((int)v3index, out n3.x, out n3.y, out n3.z);
					FInputTexCoords.GetValue2D((int)v3index, out t3.x, out t3.y);

					// The ~ operator normalizes, so output normals are unit length whatever the
					// length of the input normals.
					n1 = ~n1;
					n2 = ~n2;
					n3 = ~n3;

					//edge 1 ->2
					edge = new Edge(v1, v2);
					// LinkedList.Find compares against every stored edge through Edge.Equals, so
					// each lookup is linear in the edges found so far and the whole pass grows
					// roughly with the square of the edge count.
					if (edges.Find(edge) == null)
					{
						edges.AddLast(edge);
						// ov1 is taken before the adds, so the four vertices of this fin sit at
						// ov1..ov1+3 and ov2 is always ov1+2. For the first edge ov1=0 and ov2=2,
						// giving triangles (1,2,0) and (1,3,2).
						int ov1 = outputPoints.Count;
						outputPoints.AddLast(v1);
						outputNormals.AddLast(n1);
						outputTexCoords.AddLast(new Vector2D(0.0, 1.0));
						outputOriginalTexCoords.AddLast(t1);

						// This copy has the same position and normal as the one above and differs
						// only in fin v (0 instead of 1), so the quad has zero area as emitted.
						outputPoints.AddLast(v1);
						outputNormals.AddLast(n1);
						outputTexCoords.AddLast(new Vector2D(0.0, 0.0));
						outputOriginalTexCoords.AddLast(t1);

						int ov2 = outputPoints.Count;
						outputPoints.AddLast(v2);
						outputNormals.AddLast(n2);
						outputTexCoords.AddLast(new Vector2D(1.0, 1.0));
						outputOriginalTexCoords.AddLast(t2);

						outputPoints.AddLast(v2);
						outputNormals.AddLast(n2);
						outputTexCoords.AddLast(new Vector2D(1.0, 0.0));
						outputOriginalTexCoords.AddLast(t2);

						// Both triangles use the same vertex order relative to the edge, so they
						// share one winding.
						outputIndices.AddLast(ov1 + 1);
						outputIndices.AddLast(ov2);
						outputIndices.AddLast(ov1);
						outputIndices.AddLast(ov1 + 1);
						outputIndices.AddLast(ov2 + 1);
						outputIndices.AddLast(ov2);
					}
					//edge 2->3
					edge = new Edge(v2, v3);
					if (edges.Find(edge) == null)
					{
						edges.AddLast(edge);
						int ov2 = outputPoints.Count;
						outputPoints.AddLast(v2);
						outputNormals.AddLast(n2);
						outputTexCoords.AddLast(new Vector2D(0.0, 1.0));
						outputOriginalTexCoords.AddLast(t2);

						outputPoints.AddLast(v2);
						outputNormals.AddLast(n2);
						outputTexCoords.AddLast(new Vector2D(0.0, 0.0));
						outputOriginalTexCoords.AddLast(t2);

						int ov3 = outputPoints.Count;

						outputPoints.AddLast(v3);
						outputNormals.AddLast(n3);
						outputTexCoords.AddLast(new Vector2D(1.0, 1.0));
						outputOriginalTexCoords.AddLast(t3);

						outputPoints.AddLast(v3);
						outputNormals.AddLast(n3);
						outputTexCoords.AddLast(new Vector2D(1.0, 0.0));
						outputOriginalTexCoords.AddLast(t3);

						outputIndices.AddLast(ov2 + 1);
						outputIndices.AddLast(ov3);
						outputIndices.AddLast(ov2);
						outputIndices.AddLast(ov2 + 1);
						outputIndices.AddLast(ov3 + 1);
						outputIndices.AddLast(ov3);
					}
					//edge 3->1
					edge = new Edge(v3, v1);
					if (edges.Find(edge) == null)
					{
						edges.AddLast(edge);
						int ov3 = outputPoints.Count;
						outputPoints.AddLast(v3);
						outputNormals.AddLast(n3);
						outputTexCoords.AddLast(new Vector2D(0.0, 1.0));
						outputOriginalTexCoords.AddLast(t3);

						outputPoints.AddLast(v3);
						outputNormals.AddLast(n3);
						outputTexCoords.AddLast(new Vector2D(0.0, 0.0));
						outputOriginalTexCoords.AddLast(t3);

						int ov1 = outputPoints.Count;

						outputPoints.AddLast(v1);
						outputNormals.AddLast(n1);
						outputTexCoords.AddLast(new Vector2D(1.0, 1.0));
						outputOriginalTexCoords.AddLast(t1);

						outputPoints.AddLast(v1);
						outputNormals.AddLast(n1);
						outputTexCoords.AddLast(new Vector2D(1.0, 0.0));
						outputOriginalTexCoords.AddLast(t1);

						outputIndices.AddLast(ov3 + 1);
						outputIndices.AddLast(ov1);
						outputIndices.AddLast(ov3);
						outputIndices.AddLast(ov3 + 1);
						outputIndices.AddLast(ov1 + 1);
						outputIndices.AddLast(ov1);
					}
				}

				// Every branch above appends to all four per-vertex lists together, so they always
				// have equal length; the loop below also stops at the shortest.
				FOutputVertices.SliceCount = outputPoints.Count;
				FOutputNormals.SliceCount = outputNormals.Count;
				FOutputTexCoords.SliceCount = outputTexCoords.Count;
				FOutputOriginalTexCoords.SliceCount = outputOriginalTexCoords.Count;
				IEnumerator<Vector3D> pointEnumerator = outputPoints.GetEnumerator();
				IEnumerator<Vector3D> normalEnumerator = outputNormals.GetEnumerator();
				IEnumerator<Vector2D> texCoordEnumerator = outputTexCoords.GetEnumerator();
				IEnumerator<Vector2D> originalTexCoordEnumerator = outputOriginalTexCoords.GetEnumerator();
                int count = 0;
                while (pointEnumerator.MoveNext() && texCoordEnumerator.MoveNext() && originalTexCoordEnumerator.MoveNext() && normalEnumerator.MoveNext())
                {
                    FOutputVertices.SetValue3D(count, pointEnumerator.Current.x, pointEnumerator.Current.y, pointEnumerator.Current.z);
                    FOutputNormals.SetValue3D(count, normalEnumerator.Current.x, normalEnumerator.Current.y, normalEnumerator.Current.z);
                    FOutputTexCoords.SetValue2D(count, texCoordEnumerator.Current.x, texCoordEnumerator.Current.y);
                    FOutputOriginalTexCoords.SetValue2D(count, originalTexCoordEnumerator.Current.x, originalTexCoordEnumerator.Current.y);
                    count++;
                } 


				// Each distinct edge adds six indices, two triangles over its four vertices.
				FOutputIndices.SliceCount = outputIndices.Count;
				IEnumerator<int> indicesEnumerator = outputIndices.GetEnumerator();
                count = 0;
                while (indicesEnumerator.MoveNext())
                {
                    FOutputIndices.SetValue(count, indicesEnumerator.Current);
                    count++;
                } 
			}
		}
		#endregion evaluate
		
		#region configurate
		
		public void Configurate(IPluginConfig Input)
		{
			//nothing to configure in this plugin
			//only used in conjunction with inputs of type cmpdConfigurate
		}
		#endregion configurate

        #region PluginHost
		
        public void SetPluginHost(IPluginHost Host)
        {
            //assign host
            this.FHost = Host;

            //create inputs
            FHost.CreateValueInput("Model vertices", 3, null, TSliceMode.Dynamic, TPinVisibility.True, out FInputVertices);
			FInputVertices.SetSubType3D(double.MinValue, double.MaxValue, 0.1, 0, 0, 0, false, false, false);

			FHost.CreateValueInput("Model normals", 3, null, TSliceMode.Dynamic, TPinVisibility.True, out FInputNormals);
			FInputNormals.SetSubType3D(double.MinValue, double.MaxValue, 0.1, 0, 0, 0, false, false, false);

			FHost.CreateValueInput("Model TexCoords", 2, null, TSliceMode.Dynamic, TPinVisibility.True, out FInputTexCoords);
			FInputTexCoords.SetSubType2D(double.MinValue, double.MaxValue, 0.1, 0, 0, false, false, false);

			// Flat list of vertex indices, read in groups of three per triangle.
			FHost.CreateValueInput("Model indices", 1, null, TSliceMode.Dynamic, TPinVisibility.True, out FInputIndices);

 			FHost.CreateValueOutput("Transformed vertices", 3, null, TSliceMode.Dynamic, TPinVisibility.True, out FOutputVertices);
			FOutputVertices.SetSubType3D(double.MinValue, double.MaxValue, 0.1, 0, 0, 0, false, false, false);

			FHost.CreateValueOutput("Normal information", 3, null, TSliceMode.Dynamic, TPinVisibility.True, out FOutputNormals);
			FOutputNormals.SetSubType3D(double.MinValue, double.MaxValue, 0.1, 0, 0, 0, false, false, false);

			FHost.CreateValueOutput("Texture coords", 2, null, TSliceMode.Dynamic, TPinVisibility.True, out FOutputTexCoords);
			FOutputTexCoords.SetSubType2D(double.MinValue, double.MaxValue, 0.1, 0, 0, false, false, false);

			FHost.CreateValueOutput("Original Texture coords", 2, null, TSliceMode.Dynamic, TPinVisibility.True, out FOutputOriginalTexCoords);
			FOutputOriginalTexCoords.SetSubType2D(double.MinValue, double.MaxValue, 0.1, 0, 0, false, false, false);

			FHost.CreateValueOutput("Transformed indices", 1, null, TSliceMode.Dynamic, TPinVisibility.True, out FOutputIndices);
		}
		
		public bool AutoEvaluate
		{
			// Returning false lets the host skip Evaluate when no output is read downstream.
			get {return false;}
		}
		#endregion PluginHost
	}
}
