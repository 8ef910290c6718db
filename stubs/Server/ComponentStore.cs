// Stand-in for the VelvoVel back end's storage: components in memory, seeded from Data/components.json,
// and the customers' WTB components of Data/wtbcomponents.json.
using System.Text.Json;
using VelvoVel.Shared.Models;

namespace VelvoVel.Server
{
    public class ComponentStore
    {
        private readonly List<ComponentDto> components;
        private readonly List<WTBRecord> wtbComponents;

        public ComponentStore(string dataFolder)
        {
            components = Read<List<ComponentDto>>(Path.Combine(dataFolder, "components.json"));
            wtbComponents = Read<List<WTBRecord>>(Path.Combine(dataFolder, "wtbcomponents.json"));
        }

        public List<ComponentDto> All()
        {
            lock (components)
            {
                return components.ToList();
            }
        }

        /// <summary>
        /// Adds the component when its Id is not known, else replaces that record and keeps its
        /// creation date. False when the component number is empty.
        /// </summary>
        public bool Save(ComponentDto dto)
        {
            if (string.IsNullOrEmpty(dto.ComponentNo))
            {
                return false;
            }
            lock (components)
            {
                int index = components.FindIndex(c => c.Id == dto.Id);
                dto.Geupdate = DateTime.Now;
                if (index < 0)
                {
                    dto.Id = Guid.NewGuid().ToString();
                    dto.Aangemaakt = dto.Geupdate;
                    components.Add(dto);
                }
                else
                {
                    dto.Aangemaakt = components[index].Aangemaakt;
                    components[index] = dto;
                }
            }
            return true;
        }

        public List<WTBComponentDto> ActiveWTBComponents() => wtbComponents.Where(c => c.Active).Cast<WTBComponentDto>().ToList();

        private static T Read<T>(string path) => JsonSerializer.Deserialize<T>(File.ReadAllText(path), JsonSerializerOptions.Web)!;

        private class WTBRecord : WTBComponentDto
        {
            public bool Active { get; set; }
        }
    }
}
