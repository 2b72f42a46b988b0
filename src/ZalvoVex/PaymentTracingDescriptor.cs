/*
 * Holds one payment tracing record for Newtonsoft.Json serialization. TotDv is written through
 * Decimal5JsonConverter as an unquoted number with exactly five decimals. Reading JSON back into
 * TotDv uses the serializer's default handling, because the converter declares it cannot read.
 */
using System;
using System.Globalization;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;

namespace ZalvoVex
{
    public class PaymentTracingDescriptor
    {
        public string Id { get; set; }
        
        public string Journal
        { get; set; }
        public Int64 Piece
        { get; set; }
        public DateTime Date
        { get; set; }
        /// <summary>
        /// The attribute binds the converter to this property only; other double values in the same
        /// payload are serialized normally.
        /// </summary>
        [JsonConverter(typeof(Decimal5JsonConverter))]
        public double TotDv
        { get; set; }
        public string IdDev
        { get; set; }
    }

    internal class Decimal5JsonConverter : JsonConverter
    {
        #region JsonConverter implementation
        /// <summary>
        /// Matches only double exactly; a nullable double would not be picked up if the converter
        /// were registered globally.
        /// </summary>
        public override bool CanConvert(Type objectType)
            => (objectType == typeof(double));

        /// <summary>
        /// Returning false tells the serializer to deserialize with its default logic, so ReadJson
        /// below is reached only by a direct call.
        /// </summary>
        public override bool CanRead
            => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The double is converted to decimal, rounded to five places with the default banker's
        /// rounding, then printed with F5 and written raw. For example 1.234567 becomes 1.23457 and
        /// 2 becomes 2.00000. 0.000015 becomes 0.00002 while 0.000005 becomes 0.00000. NaN,
        /// infinity or magnitudes beyond decimal's range make Convert.ToDecimal throw
        /// OverflowException.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            //Force using 5 decimals
            writer.WriteRawValue(Math.Round(Convert.ToDecimal(value),5).ToString("F5", CultureInfo.InvariantCulture).Replace(",", "."));
        }
        #endregion JsonConverter implementation
    }
}
