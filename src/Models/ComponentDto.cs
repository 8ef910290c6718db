/*
 * Carries one component between client and server as JSON; the empty-string defaults keep the text
 * fields non-null when a field is absent from the JSON.
 */
namespace VelvoVel.Shared.Models
{
    public class ComponentDto
    {
        public string Id { get; set; } = "";
        public string ComponentNo { get; set; } = "";
        public string Tappunt { get; set; } = "";
        public string Industrie { get; set; } = "";
        public string Temperatuur { get; set; } = "";
        public string ProcessStap { get; set; } = "";
        public string Beluchting { get; set; } = "";
        public DateTime Aangemaakt { get; set; }
        public DateTime Geupdate { get; set; }
    }
}
