// Stand-in for the host program that loads the plug-in: it creates the pins the node asks for and
// keeps them by name, runs Evaluate, and writes log lines to a text writer (the console unless set).
using System;
using System.Collections.Generic;
using System.IO;
using VVVV.PluginInterfaces.V1;

namespace StandIn
{
	/// <summary>
	/// A value pin of Dimension doubles a slice; a read of slice i takes slice i modulo SliceCount.
	/// </summary>
	public class ValuePin : IValueIn, IValueOut
	{
		public readonly int Dimension;
		private double[] FValues;

		public ValuePin(int Dimension)
		{
			this.Dimension = Dimension;
			FValues = new double[Dimension];
		}

		// True from creation, and after the host fills the pin, until the host has run Evaluate.
		public bool PinIsChanged { get; set; } = true;

		public int SliceCount
		{
			get { return FValues.Length / Dimension; }
			set { Array.Resize(ref FValues, value * Dimension); }
		}

		public double[] this[int Slice]
		{
			get { return new ArraySegment<double>(FValues, (Slice % SliceCount) * Dimension, Dimension).ToArray(); }
		}

		// Host side: Values holds the slices one after another.
		public void Fill(params double[] Values)
		{
			FValues = Values;
			PinIsChanged = true;
		}

		public void GetValue(int Slice, out double Value)
		{
			Value = this[Slice][0];
		}

		public void GetValue2D(int Slice, out double Value1, out double Value2)
		{
			double[] slice = this[Slice];
			Value1 = slice[0];
			Value2 = slice[1];
		}

		public void GetValue3D(int Slice, out double Value1, out double Value2, out double Value3)
		{
			double[] slice = this[Slice];
			Value1 = slice[0];
			Value2 = slice[1];
			Value3 = slice[2];
		}

		public void SetValue(int Slice, double Value)
		{
			FValues[Slice * Dimension] = Value;
		}

		public void SetValue2D(int Slice, double Value1, double Value2)
		{
			SetValue(Slice, Value1);
			FValues[Slice * Dimension + 1] = Value2;
		}

		public void SetValue3D(int Slice, double Value1, double Value2, double Value3)
		{
			SetValue2D(Slice, Value1, Value2);
			FValues[Slice * Dimension + 2] = Value3;
		}

		public void SetSubType2D(double Min, double Max, double StepSize, double Default1, double Default2, bool IsBang, bool IsToggle, bool IsInteger)
		{
			FValues = new double[] { Default1, Default2 };
		}

		public void SetSubType3D(double Min, double Max, double StepSize, double Default1, double Default2, double Default3, bool IsBang, bool IsToggle, bool IsInteger)
		{
			FValues = new double[] { Default1, Default2, Default3 };
		}
	}

	public class Host : IPluginHost
	{
		public readonly Dictionary<string, ValuePin> Pins = new Dictionary<string, ValuePin>();
		public TextWriter Output = Console.Out;
		private List<ValuePin> FInputs = new List<ValuePin>();

		public void CreateValueInput(string Name, int Dimension, string[] DimensionNames, TSliceMode SliceMode, TPinVisibility Visibility, out IValueIn Pin)
		{
			FInputs.Add(Pins[Name] = new ValuePin(Dimension));
			Pin = Pins[Name];
		}

		public void CreateValueOutput(string Name, int Dimension, string[] DimensionNames, TSliceMode SliceMode, TPinVisibility Visibility, out IValueOut Pin)
		{
			Pin = Pins[Name] = new ValuePin(Dimension);
		}

		public void Log(TLogType Type, string Message)
		{
			Output.WriteLine(Type + ": " + Message);
		}

		// Evaluates the node with the largest input slice count, then clears the inputs' changed flags.
		public void Evaluate(IPlugin Plugin)
		{
			int spreadMax = 0;
			foreach (ValuePin pin in FInputs)
			{
				spreadMax = Math.Max(spreadMax, pin.SliceCount);
			}
			Plugin.Evaluate(spreadMax);
			foreach (ValuePin pin in FInputs)
			{
				pin.PinIsChanged = false;
			}
		}
	}
}
