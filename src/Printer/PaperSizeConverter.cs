using System;
using System.ComponentModel;
namespace SelbeRix.Common.Printer
{
	/// <summary>
	/// Paper Size Converter.
	/// </summary>
	public sealed class PaperSizeConverter:TypeConverter
	{
		/// <summary>
		/// Gets the standard values.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <returns>standard values collection.</returns>
		public override StandardValuesCollection  GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
		{
			return new TypeConverter.StandardValuesCollection(PrintComponent.SafePrinterHandle.PrinterInfoQ.sPaperNames);
		}
		/// <summary>
		/// Gets a value indicating whether dropdown lists are supported.通过此属性指定该属性是包含下拉列表的编辑器。
		/// </summary>
		/// <param name="context">Context.</param>
		/// <returns>If dropdown lists are supported.</returns>
		public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
