/*
 * One installed component of a customer, with the customer's address and its place by location,
 * room and tap point. Only ComponentNo and Tappunt also appear on ComponentDto.
 */
namespace VelvoVel.Shared.Models
{
    public class WTBComponentDto
    {
        public string Id { get; set; } = "";
        public string ComponentNo { get; set; } = "";
        public string Locatienummer { get; set; } = "";
        public string KlantNummer { get; set; } = "";
        public string Klant { get; set; } = "";
        public string Address { get; set; } = "";
        public string PostCode { get; set; } = "";
        public string City { get; set; } = "";
        public string Locatie { get; set; } = "";
        public string Ruimte { get; set; } = "";
        public string Ruimtenummer { get; set; } = "";
        public string Tappunt { get; set; } = "";
    }
}
