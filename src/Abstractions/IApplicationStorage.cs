/*
 * Declares reading and writing named settings, with a separate Save step.
 */
namespace eCard.Abstractions
{
    public interface IApplicationStorage
    {
        bool TryReadSetting(string name, out object value);
        void WriteSetting(string name, object value);
        void Save();
    }
}
