using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Belrivo.DAL;

namespace Belrivo.Web.Models
{
    /// <summary>
    /// The values that a print template places with {{Key}}: each field under its property name
    /// (and ClientName), dates as dd/MM/yyyy HH:mm.
    /// </summary>
    public static class DataDictionaryExtensions
    {
        /// <summary>
        /// With htmlEncode, every value is HTML-encoded and null values stay null.
        /// </summary>
        public static Dictionary<string, string> GetDataDictionary(this ClientTransfer transfer, bool htmlEncode)
        {
            // The keys use the default case-sensitive comparer, so template placeholders must
            // match their case exactly.
            var data = new Dictionary<string, string>
            {
                { "Code", transfer.Code },
                { "Date", Format(transfer.Date) },
                { "ClientName", transfer.Client == null ? null : transfer.Client.Name },
                { "FromLocation", transfer.FromLocation },
                { "FromRMP", transfer.FromRMP },
                { "ToLocation", transfer.ToLocation },
                { "ToRMP", transfer.ToRMP },
                { "TransportCompany", transfer.TransportCompany },
                { "VehicleRegistration", transfer.VehicleRegistration },
                { "ConditionOfVehicle", transfer.ConditionOfVehicle },
                { "NonConformingProduct", transfer.NonConformingProduct ? "Yes" : "No" },
                { "ContainerNumber", transfer.ContainerNumber },
                { "SealNumber", transfer.SealNumber },
                { "CanNumber", transfer.CanNumber },
                { "AwbNumber", transfer.AwbNumber },
                { "EdIdentification", transfer.EdIdentification },
                { "ExportTo", transfer.ExportTo },
                { "Operator", transfer.Operator },
                { "Notes", transfer.Notes },
            };
            return htmlEncode ? data.ToDictionary(d => d.Key, d => HttpUtility.HtmlEncode(d.Value)) : data;
        }

        /// <summary>
        /// Unlike the transfer overload, these values are never HTML-encoded.
        /// </summary>
        public static Dictionary<string, string> GetDataDictionary(this PackingSlip packingSlip)
        {
            return new Dictionary<string, string>
            {
                { "Reference", packingSlip.Reference },
                { "Date", Format(packingSlip.Date) },
                { "FromLocation", packingSlip.FromLocation },
                { "FromRMP", packingSlip.FromRMP },
                { "ToLocation", packingSlip.ToLocation },
                { "ToRMP", packingSlip.ToRMP },
                { "AwbNumber", packingSlip.AwbNumber },
                { "Operator", packingSlip.Operator },
                { "Completed", packingSlip.Completed.HasValue ? Format(packingSlip.Completed.Value) : null },
            };
        }

        private static string Format(DateTime date)
        {
            // HH is a 24-hour clock, so 2:07 pm becomes 14:07. The '/' is the current culture's
            // date separator.
            return date.ToString("dd/MM/yyyy HH:mm");
        }
    }
}
