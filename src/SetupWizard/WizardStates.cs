namespace DorbeRex.Contents.SetupWizard
{
    /// <summary>
    /// The list of states that a setup wizard can be in.
    /// </summary>
    enum WizardStates
    {
        /// <summary>
        /// The members follow the wizard's step order. Keep that order if states are compared or
        /// stepped by value.
        /// </summary>
        Intro,
        DatabaseConnection,
        ChooseDatabases,
        FindColorCodingFiles,
        ChooseGamesPlayed,
        CreateSafePoint,
        DownloadDefinitions
    }
}
