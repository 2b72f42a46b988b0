/*
 * Base for types that carry a list of single-value extended properties, and keeps one entry in
 * that list, found by a fixed id string, in step with a given MercatorId value. CheckParams throws
 * unless OutlookStatic.Office365GraphParams is set, and ManageMercatorId calls it before touching
 * the list.
 */
using System.Collections.Generic;
using System.Linq; 

namespace ZenvaVia
{
    public abstract class BaseClass365
    {
        public List<SingleValueExtendedProperty> singleValueExtendedProperties { get; set; }

        public string LastError;

        protected const string idPropMercatorId = @"String {66f5a359-4659-4830-9070-00040ec6ac6e} Name MercatorId";

        internal static void CheckParams()
        {
            if (OutlookStatic.Office365GraphParams == null)
                throw new System.NullReferenceException(@"ZenvaVia.OutlookStatic.Office365GraphParams is null!");
        }

        /// <summary>
        /// Three cases: an empty value removes an existing entry, a value updates an existing
        /// entry, and a value with no entry adds one. An empty value with no entry leaves the list
        /// as it is. Stored values have trailing whitespace trimmed.
        /// </summary>
        protected void ManageMercatorId(string mercatorId)
        {
            CheckParams(); 

            LastError = null;

            SingleValueExtendedProperty prop = singleValueExtendedProperties?.FirstOrDefault(p => p.id == idPropMercatorId);

            if (string.IsNullOrEmpty(mercatorId) && prop != null)
            {
                singleValueExtendedProperties.Remove(prop);
                // An emptied list is set back to null, so the object never keeps an empty list.
                if (singleValueExtendedProperties.Count == 0) singleValueExtendedProperties = null;
            }
            else if (!string.IsNullOrEmpty(mercatorId) && prop != null)
            {
                prop.value = mercatorId.TrimEnd();
            }
            else if (!string.IsNullOrEmpty(mercatorId) && prop == null)
            {
                if (singleValueExtendedProperties == null) singleValueExtendedProperties = new List<SingleValueExtendedProperty>()
                { new SingleValueExtendedProperty() { id = idPropMercatorId, value = mercatorId.TrimEnd() } };
                else singleValueExtendedProperties.Add(new SingleValueExtendedProperty() { id = idPropMercatorId, value = mercatorId.TrimEnd() });
            }
        }
    }
}
