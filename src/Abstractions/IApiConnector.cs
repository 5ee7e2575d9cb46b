/*
 * Declares path-based API calls returning typed objects or raw bytes, plus an installation id.
 */
namespace eCard.Abstractions
{
    using System.Threading.Tasks;

    public interface IApiConnector
    {
        Task<To> Post<Ti, To>(string path, Ti data) where To : class, new();
        Task<T> Get<T>(string path) where T : class, new();
        Task<byte[]> Post<T>(string path, T data);
        string InstallationId { get; }
    }
}
