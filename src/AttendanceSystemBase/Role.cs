namespace DPTerminal.AttendanceSystemBase {
    /// <summary>
    /// Entita pozice
    /// </summary>
    public class Role {
        /// <summary>
        /// Identifikátor role
        /// </summary>
        public int RoleId { get; set; }
        /// <summary>
        /// Kratický název role
        /// </summary>
        public string RoleCode { get; set; }
        /// <summary>
        /// Celý název role
        /// </summary>
        public string RoleName { get; set; }
    }
}
