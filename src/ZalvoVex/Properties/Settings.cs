// The settings class that Visual Studio generates for the web references: the SOAP proxy reads
// its address here. Application-scoped: <app>.exe.config's <applicationSettings> overrides it.
using System.Configuration;

namespace ZalvoVex.Properties
{
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting]
        [SpecialSetting(SpecialSetting.WebServiceUrl)]
        [DefaultSettingValue("http://webservice.torlevik.example/ServiceTorlevik.asmx")]
        public string ZalvoVex_eu_torlevik_webservice_ServiceTorlevik => (string)this[nameof(ZalvoVex_eu_torlevik_webservice_ServiceTorlevik)];
    }
}
