/*
 * Contract for string key/value storage with asynchronous set, get and remove.
 */
namespace VelvoVel.Client.Services
{
    public interface IStorageService
    {
        public Task SetItem(string key, string value);

        public Task<string> GetItem(string key);

        public Task<string> RemoveItem(string key);
    }
}
