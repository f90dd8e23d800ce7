namespace RennoRio.Business
{
    /// <summary>
    /// Poker sites. Names that the program uses for the same site are aliases of one value, so
    /// that a task queued under one name is handled under the other.
    /// </summary>
    public enum Sites
    {
        Default = 0,
        Stars = 1,
        PokerStars = Stars,
        StarsOfPoker = Stars,
        FullTilt = 2,
        FullTiltPoker = FullTilt,
        OnGame = 3,
        Ongame = OnGame,
        PTRage = OnGame,
        PartyPoker = 4,
        StarsZoom = 5,
        FullTiltZoom = 6,
        Microgaming = 7,
        JungleGames = 8,
        BetOnline = 9,
        TitanPoker = 10,
        Bodog = 11,
        D2C = 12,
        PokerStrategy = 13,
        BoardGameGeek = 14,
        iPoker = 15,
        Merge = 16,
        Boss = 17,
        Everest = 18
    }

    /// <summary>
    /// The work a pending task asks for. The names under which tasks are queued are aliases of the
    /// ones the task processor handles.
    /// </summary>
    public enum ProcessTaskTypes
    {
        CreateNotes = 0,
        Activate = CreateNotes,
        ReCalcInstances = CreateNotes,
        GenerateNote = CreateNotes,
        RemoveNotesByDefinition = 1,
        Deactivate = RemoveNotesByDefinition,
        Delete = RemoveNotesByDefinition,
        RemoveNote = RemoveNotesByDefinition,
        RemoveNoteColors = 2,
        ClearColor = RemoveNoteColors,
        CreateNoteColors = 3,
        UpdateColor = CreateNoteColors,
        UpdateNumberCodingNotes = CreateNoteColors,
        UpdateLetterNotesNotes = CreateNoteColors,
        ExportToTextFile = 4,
        Export = ExportToTextFile,
        ApplyGroupings = 5,
        NeedsSeparatorProcessing = ApplyGroupings,
        SynchronizeNotes = 6,
        Backup = SynchronizeNotes,
        CreateHandNotes = 7,
        ImportFiles = CreateHandNotes
    }

    /// <summary>
    /// Number of seats at a table: HeadsUp, Short, Medium and Full for definitions, HU, SH and FR
    /// (SixMax and FullRing) for player statistics.
    /// </summary>
    public enum GameSizes
    {
        None = 0,
        HeadsUp,
        Short,
        Medium,
        Full,
        HU,
        SH,
        SixMax = SH,
        FR,
        FullRing = FR
    }

    /// <summary>
    /// Kinds of game; the editor names its check boxes after these.
    /// </summary>
    public enum TableTypes
    {
        Ring = 0,
        Tournament,
        ChipAssault,
        CashGame,
        StandardTournament,
        StepsTournament,
        BountyTournament,
        HeadsUpTournament,
        RebuyTournament,
        ShootoutTournament,
        DoubleOrNothing
    }

    public enum GameTypes
    {
        Holdem = 0,
        Omaha = 1,
        Cash = 2,
        Tournament = 3
    }

    public enum LimitTypes
    {
        NoLimit = 0,
        FixedLimit = 1
    }

    /// <summary>
    /// The edition the program runs as; it decides which screens and tabs are shown.
    /// </summary>
    public enum ApplicationMode
    {
        DorbeRex = 0,
        Default,
        Default4Bet,
        DorbeRexpo,
        Coach,
        Cashier,
        PT3Windows,
        REPORTING
    }
}
