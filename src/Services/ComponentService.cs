/*
 * Wraps an HttpClient to save components and read them through JSON endpoints. Each response is a
 * ReturnDto envelope, and its error flag decides whether its data is used. The reads return an
 * empty list instead of throwing when the call fails or the envelope is missing or reports an
 * error. The save reports its outcome as a bool.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Collections.Generic;
using VelvoVel.Shared.Models;
using System.Net.Http.Headers;

namespace VelvoVel.Client.Services
{
    public class ComponentService : IComponentService
    {
        private readonly HttpClient _http;

        public ComponentService(HttpClient http)
        {
            _http = http;
        }

        /// <summary>
        /// Returns true only when the body parses as a ReturnDto&lt;string&gt; whose error flag is
        /// false; the HTTP status code itself is not read, so the outcome rests on the parsed body.
        /// </summary>
        public async Task<bool> AddComponent(ComponentDto dto)
        {
            try
            {
                var response = await _http.PostAsJsonAsync("component", dto);
                if (response != null)
                {
                    ReturnDto<string>? returnDto = await response.Content.ReadFromJsonAsync<ReturnDto<string>>();
                    if (returnDto != null && !returnDto.error)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException or JsonException or TaskCanceledException)
            {
                // A failed request, or a body that isn't the expected JSON, is a failed save.
            }
            // Reached when the body is null, reports an error, or one of the listed exceptions
            // occurs; any other exception type propagates to the caller.
            return false;
        }

        // Haal alle componenten op
        public async Task<List<ComponentDto>> GetAllComponents()
        {
            try
            {
                ReturnDto<List<ComponentDto>> returnDto = await _http.GetFromJsonAsync<ReturnDto<List<ComponentDto>>>("component");
                if(returnDto != null && !returnDto.error)
                {
                    return returnDto.data;  
                }
                return new List<ComponentDto>();

            } catch
            {
                // Any exception, including the one GetFromJsonAsync throws for a non-success
                // status, yields an empty list, so callers see a failure the same way as having no
                // components.
                return new List<ComponentDto>();
            }

        }

        public async Task<List<WTBComponentDto>> GetAllActiveWTBComponents()
        {

            try
            {
                // Only active WTB components come from this endpoint; the envelope check and
                // empty-list fallback match GetAllComponents.
                ReturnDto<List<WTBComponentDto>> returnDto = await _http.GetFromJsonAsync<ReturnDto<List<WTBComponentDto>>>("wtbcomponent/active");
                if (returnDto != null && !returnDto.error)
                {
                    return returnDto.data;
                }
                return new List<WTBComponentDto>();

            }
            catch
            {
                return new List<WTBComponentDto>();
            }
        }
    }
}
