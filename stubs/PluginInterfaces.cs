// Stand-in for the host SDK assembly VVVV.PluginInterfaces, which no package registry here serves:
// only the interfaces, classes and enum members that the plug-in calls.
namespace VVVV.PluginInterfaces.V1
{
	public enum TSliceMode { Dynamic }
	public enum TPinVisibility { True }
	/// <summary>
	/// Holds only Debug, while the SDK's TLogType also has Message, Warning and Error.
	/// </summary>
	public enum TLogType { Debug }

	public interface IPluginConfig
	{
	}

	public interface IPluginInfo
	{
		string Name { get; set; }
		string Category { get; set; }
		string Version { get; set; }
		string Author { get; set; }
		string Help { get; set; }
		string Tags { get; set; }
		string Credits { get; set; }
		string Bugs { get; set; }
		string Warnings { get; set; }
		string Namespace { get; set; }
		string Class { get; set; }
	}

	public class PluginInfo : IPluginInfo
	{
		public string Name { get; set; }
		public string Category { get; set; }
		public string Version { get; set; }
		public string Author { get; set; }
		public string Help { get; set; }
		public string Tags { get; set; }
		public string Credits { get; set; }
		public string Bugs { get; set; }
		public string Warnings { get; set; }
		public string Namespace { get; set; }
		public string Class { get; set; }
	}

	public interface IValueIn
	{
		int SliceCount { get; }
		bool PinIsChanged { get; }
		void GetValue(int Slice, out double Value);
		void GetValue2D(int Slice, out double Value1, out double Value2);
		void GetValue3D(int Slice, out double Value1, out double Value2, out double Value3);
		void SetSubType2D(double Min, double Max, double StepSize, double Default1, double Default2, bool IsBang, bool IsToggle, bool IsInteger);
		void SetSubType3D(double Min, double Max, double StepSize, double Default1, double Default2, double Default3, bool IsBang, bool IsToggle, bool IsInteger);
	}

	public interface IValueOut
	{
		int SliceCount { get; set; }
		void SetValue(int Slice, double Value);
		void SetValue2D(int Slice, double Value1, double Value2);
		void SetValue3D(int Slice, double Value1, double Value2, double Value3);
		void SetSubType2D(double Min, double Max, double StepSize, double Default1, double Default2, bool IsBang, bool IsToggle, bool IsInteger);
		void SetSubType3D(double Min, double Max, double StepSize, double Default1, double Default2, double Default3, bool IsBang, bool IsToggle, bool IsInteger);
	}

	public interface IPluginHost
	{
		void CreateValueInput(string Name, int Dimension, string[] DimensionNames, TSliceMode SliceMode, TPinVisibility Visibility, out IValueIn Pin);
		void CreateValueOutput(string Name, int Dimension, string[] DimensionNames, TSliceMode SliceMode, TPinVisibility Visibility, out IValueOut Pin);
		void Log(TLogType Type, string Message);
	}

	public interface IPlugin
	{
		void SetPluginHost(IPluginHost Host);
		void Configurate(IPluginConfig Input);
		void Evaluate(int SpreadMax);
		bool AutoEvaluate { get; }
	}
}
