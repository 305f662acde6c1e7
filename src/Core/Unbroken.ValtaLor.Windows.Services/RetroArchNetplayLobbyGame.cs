namespace Unbroken.ValtaLor.Windows.Services
{
    /// <summary>One entry of the lobby server's JSON list: {"fields": {...}}.</summary>
    public class RetroArchNetplayLobbyGame
    {
        public RetroArchNetplayLobbyGameFields fields { get; set; }
    }
}
