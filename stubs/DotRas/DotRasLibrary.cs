/*
 * Stand-in for the pieces of the DotRas library (not served by NuGet) that the DotRas files in
 * src/ derive from or call: the collection base, the argument helper, the description attribute
 * and the device-type converter. Only the called members.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DotRas.Internal
{
    internal static class ThrowHelper
    {
        internal static void ThrowArgumentNullException(string argumentName)
        {
            throw new ArgumentNullException(argumentName);
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        public SRDescriptionAttribute(string description) : base(description)
        {
        }
    }
}

namespace DotRas.Design
{
    public abstract class RasCollection<TObject> : Collection<TObject>
    {
    }
}

namespace DotRas
{
    internal sealed class RasDeviceTypeConverter : EnumConverter
    {
        public RasDeviceTypeConverter() : base(typeof(RasDeviceType))
        {
        }
    }
}
