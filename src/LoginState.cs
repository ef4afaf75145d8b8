namespace DPTerminal
{
    /// <summary>
    /// Stav přihlášení
    /// </summary>
    enum LoginState
    {
        /// <summary>
        /// Inicializace stránky
        /// </summary>
        INITIALIZATION,
        /// <summary>
        /// Chyba databáze
        /// </summary>
        DATABASE_ERROR,
        /// <summary>
        /// Čekání na přiložení karty
        /// </summary>
        AWAIT_CARD,
        /// <summary>
        /// Čekání na otisk prstu
        /// </summary>
        AWAIT_PRINT,
        /// <summary>
        /// Chyba při práci s čipem
        /// </summary>
        CARD_ERROR,
        /// <summary>
        /// Chyba sníměače otisku prstu
        /// </summary>
        PRINT_ERROR,
    }
}
