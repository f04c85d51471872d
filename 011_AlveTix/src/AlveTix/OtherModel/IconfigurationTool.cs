/*
 * Writes one key-value setting to a named file and reports the outcome as a bool.
 */
namespace AlveTix.OtherModel
{
    public interface IConfigurationTool
    {
        bool SetConfigValue(string key, string value, string FileName);
    }
}
