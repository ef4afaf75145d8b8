namespace DPTerminal
{
    /// <summary>
    /// Stav aplikace
    /// </summary>
    enum AppState
    {
        /// <summary>
        /// Aplikace je uzamknuta, není k dispozici přihlášený uživatel
        /// </summary>
        LOCKED,
        /// <summary>
        /// Zaměstnanec ověřen
        /// </summary>
        EMPLOYEE_AUTHENTICATED,
        /// <summary>
        /// Zaměstnanec provede příchod jeho zaznamenání do systému
        /// </summary>
        ARRIVAL,
        /// <summary>
        /// Zaměstnanec zaznamená odchod na pauzu
        /// </summary>
        BREAK_DEPARTURE,
        /// <summary>
        /// Zaměstnanec zaznamená příchod z pauzy
        /// </summary>
        BREAK_ARRIVAL,
        /// <summary>
        /// Zaměstnanec zaznamená svůj konečný odchold z pracoviště
        /// </summary>
        DEPARTURE,
        /// <summary>
        /// Záznam o zaměstnanci uložen a ukončen
        /// </summary>
        FINISHED
    }
}
