namespace VelvoVel.Shared.Models
{
    /// <summary>
    /// The server's answer: the error flag and the data, with lowercase names as they travel.
    /// </summary>
    public class ReturnDto<T>
    {
        public bool error { get; set; }
        public T data { get; set; } = default!;
    }
}
