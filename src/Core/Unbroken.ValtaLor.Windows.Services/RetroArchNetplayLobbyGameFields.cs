namespace Unbroken.ValtaLor.Windows.Services
{
    /// <summary>A hosted netplay session as the lobby server lists it (the server's own field names, shown by the lobby browser's grid).</summary>
    public class RetroArchNetplayLobbyGameFields
    {
        public string username { get; set; }

        public string game_name { get; set; }

        public string core_name { get; set; }

        public string core_version { get; set; }

        public string retroarch_version { get; set; }

        public string frontend { get; set; }

        public string created { get; set; }

        public bool has_password { get; set; }

        public bool has_spectate_password { get; set; }

        public string ip { get; set; }

        public int port { get; set; }

        /// <summary>3 when the session runs through a relay server (mitm_ip, mitm_port, mitm_session).</summary>
        public int host_method { get; set; }

        public string mitm_ip { get; set; }

        public int mitm_port { get; set; }

        public string mitm_session { get; set; }
    }
}
