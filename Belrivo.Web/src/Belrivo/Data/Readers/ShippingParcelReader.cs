/*
 * Turns imported data rows into ShippingParcel objects. Each field is read by passing several
 * candidate column names to the row's Get extension, and HTML is stripped from text fields.
 */
using Belrivo.DAL;
using Obtanix.Data.Readers;
using System;
using System.Data;

namespace Belrivo.Data.Readers
{
	public static class DataReaderHelper
	{
		/// <summary>
		/// Null or empty values come back unchanged. Anything else is parsed as HTML and only its
		/// text is kept, so "&lt;b&gt;A1&lt;/b&gt;" yields "A1", and a parse failure yields null.
		/// </summary>
		public static string GetText(this DataRow row, params string[] keys)
		{
			string value = row.Get(keys);
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			try
			{
				var doc = new HtmlAgilityPack.HtmlDocument();
				doc.LoadHtml(value);
				return doc.DocumentNode.InnerText;
			}
			catch
			{
				return null;
			}
		}
	}

	public class ShippingParcelReader : ReaderBase<ShippingParcel>
	{
		public ShippingParcelReader(Obtanix.Data.Readers.IDataReader dataReader) : base(dataReader)
		{
		}

		public override ShippingParcel RowToElement(DataRow row)
		{
			// A row with no barcode gives null instead of a parcel. Created falls back to
			// DateTime.MinValue when no date column has a value, while Shipped is assigned without
			// a fallback.
			string barcode = (DataReaderHelper.GetText(row, "Barcode", "程光单号", "单号") ?? "").Trim();
			if (string.IsNullOrEmpty(barcode))
			{
				return null;
			}

			return new ShippingParcel
			{
				OperatorId = row.Get<Guid>("OperatorId"),
				Barcode = barcode,
				Created = row.Get<DateTime>("Created", "入仓日期", "入库日期") ?? DateTime.MinValue,
				Comment = DataReaderHelper.GetText(row, "Comment", "发货港口/备注", "发货港口", "备注"),
				Shipped = row.Get<DateTime>("Shipped", "出仓日期", "出库日期", "发货日期", "出货日期")
			};
		}
	}
}
