/*
 * Contract for component data: list all components, list active WTB components, and save one with
 * a success flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelvoVel.Shared.Models;

namespace VelvoVel.Client.Services
{
    public interface IComponentService
    {
        Task<List<ComponentDto>> GetAllComponents();
        Task<List<WTBComponentDto>> GetAllActiveWTBComponents();
        Task<bool> AddComponent(ComponentDto dto);
    }
}
