/*
 * Reads settings by key, as raw strings through the indexer or typed through GetValue.
 */
namespace SyteRia.Interfaces;


public interface IConfigurationManagerAppSettings
{
    string this[string key] { get; }
    T GetValue<T>(string key);
}
