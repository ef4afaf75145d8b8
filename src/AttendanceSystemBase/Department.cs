namespace DPTerminal.AttendanceSystemBase {
    /// <summary>
    /// Entita oddělení
    /// </summary>
    public class Department {
        /// <summary>
        /// Identifikátor oddělení
        /// </summary>
        public int DepartmentId { get; set; }
        /// <summary>
        /// Krátký název oddělení
        /// </summary>
        public string DepartmentCode { get; set; }
        /// <summary>
        /// Celý název oddělení
        /// </summary>
        public string DepartmentName { get; set; }
    }
}
