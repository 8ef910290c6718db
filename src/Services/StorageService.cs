/*
 * Implements the storage contract by calling the browser's sessionStorage through JS interop.
 * Stored values last only for the tab's session. Each method throws InvalidOperationException when
 * no JS runtime was injected. Every exception is rethrown unchanged to the caller.
 */
using Microsoft.JSInterop;

namespace VelvoVel.Client.Services
{
    public class StorageService : IStorageService
    {
        private readonly IJSRuntime js;

        public StorageService(IJSRuntime js)
        {
            this.js = js;
        }


        public async Task SetItem(string key, string value)
        {
            try
            {
                if (js == null) {
                    throw new InvalidOperationException("JSRuntime error");
                }                

                await js.InvokeAsync<string>("sessionStorage.setItem", key, value);

            }
            catch
            {
                throw;  
            }

        }

        public async Task<string> GetItem(string key)
        {

            try
            {
                if (js == null)
                {
                    throw new InvalidOperationException("JSRuntime error");
                }
                // sessionStorage.getItem yields null for a missing key, so the returned string can
                // be null despite the non-nullable type.
                return await js.InvokeAsync<string>("sessionStorage.getItem", key);

            }
            catch
            {
                throw;
            }
        }

        public async Task<string> RemoveItem(string key)
        {
            try
            {
                if (js == null)
                {
                    throw new InvalidOperationException("JSRuntime error");
                }
                // removeItem returns no value in JavaScript, so the string result carries nothing
                // useful.
                return await js.InvokeAsync<string>("sessionStorage.removeItem", key);

            }
            catch
            {
                throw;
            }
        }
    }
}
