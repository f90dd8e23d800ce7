namespace RennoRio.Business
{
    /// <summary>
    /// What a player did preflop; the editor names its check boxes after these.
    /// </summary>
    public enum PreflopActions
    {
        PostSmall,
        PostBig,
        PostSmallComplete,
        Check,
        PostDead,
        OpenLimp,
        LimpCall,
        LimpRaise,
        ColdCallMinRaise,
        ColdCallRaise,
        ColdCallOverBet,
        ColdCallThreeBet,
        ColdCallThenFourBet,
        ColdCallColdCall,
        OpenMinRaise,
        OpenShove,
        OpenRaise,
        OpenOverBet,
        OpenRaiseCall,
        ThreeMinBet,
        ThreeBet,
        ThreeOverBet,
        ThreeBetCall,
        OpenRaiseFourBet,
        FourBet,
        NBet,
        CallNBet,
        None
    }

    /// <summary>
    /// What a player did on a postflop street; the editor names its check boxes after these.
    /// </summary>
    public enum PostflopActions
    {
        All,
        None,
        Check,
        CheckCallPotBet,
        CheckCallOverBet,
        CheckCallNBet,
        CheckCallMinBet,
        CheckCallSmallBet,
        CheckCallMediumBet,
        CheckMinRaise,
        CheckPotRaise,
        CheckOverRaise,
        CheckNRaise,
        MinBet,
        SmallBet,
        MediumBet,
        PotBet,
        OverBet,
        PotBetCall,
        PotBetRaise,
        MediumBetCall,
        MediumBetRaise,
        MinBetCall,
        MinBetRaise,
        CallMinBet,
        CallSmallBet,
        CallMediumBet,
        CallPotBet,
        CallOverBet,
        CallNMinBet,
        CallNSmallBet,
        CallNMediumBet,
        CallNPotBet,
        CallNOverBet,
        MinRaiseMinBet,
        MinRaiseSmallBet,
        MinRaiseMediumBet,
        MinRaisePotBet,
        MinRaiseOverBet,
        SmallRaiseMinBet,
        SmallRaiseSmallBet,
        SmallRaiseMediumBet,
        SmallRaisePotBet,
        SmallRaiseOverBet,
        MediumRaiseMinBet,
        MediumRaiseSmallBet,
        MediumRaiseMediumBet,
        MediumRaisePotBet,
        MediumRaiseOverBet,
        PotRaiseMinBet,
        PotRaiseSmallBet,
        PotRaiseMediumBet,
        PotRaisePotBet,
        PotRaiseOverBet,
        OverRaiseMinBet,
        OverRaiseSmallBet,
        OverRaiseMediumBet,
        OverRaisePotBet,
        OverRaiseOverBet,
        RaiseNMinBet,
        RaiseNSmallBet,
        RaiseNMediumBet,
        RaiseNPotBet,
        RaiseNOverBet
    }

    /// <summary>
    /// Made hands and drawing hands on a street.
    /// </summary>
    public enum HandClassifications
    {
        Unknown,
        Nothing,
        ImplicitWeakness,
        BottomPair,
        MiddlePair,
        AA_Overpair,
        KK_Overpair,
        QQ_Overpair,
        JJ_Overpair,
        TT_Overpair,
        KK_Underpair,
        QQ_Underpair,
        JJ_Underpair,
        TT_Underpair,
        Underpair,
        Overpair,
        TopPairTopKicker,
        TopPairHighKicker,
        TopPairMidKicker,
        TopPairLowKicker,
        TwoPair,
        TopTwoPair,
        GoodTwoPair,
        TripsTopKicker,
        TripsFaceKicker,
        TripsMidKicker,
        TripsLowKicker,
        BottomSet,
        MidSet,
        TopSet,
        LowStraight,
        MidStraight,
        NutStraight,
        LowFlush,
        MidFlush,
        HighFlush,
        NutFlush,
        FullHouse,
        NutFullHouse,
        Quads,
        StraightFlush,
        ImplicitStrength,
        AHighOneOver,
        AHighTwoOvers,
        KHighOneOver,
        KHighTwoOvers,
        LowFlushDraw,
        MidFlushDraw,
        HighFlushDraw,
        NutFlushDraw,
        InsideStraightDraw,
        OpenEndedStraightDraw,
        ComboDraw,
        TwoOversAndFlushDraw,
        TwoOversAndStraightDraw,
        TwoOversAndComboDraw,
        TopPairAndFlushDraw,
        TopPairAndInsideStraightDraw,
        TopPairAndOESD,
        TopPairAndComboDraw,
        PairAndFlushDraw,
        PairAndInsideStraightDraw,
        PairAndOESD,
        PairAndComboDraw,
        TwoPairAndFlushDraw,
        TwoPairAndInsideStraightDraw,
        TwoPairAndOESD,
        TwoPairAndComboDraw,
        TripsAndFlushDraw,
        TripsAndInsideStraightDraw,
        TripsAndOESD,
        TripsAndComboDraw,
        StraightAndFlushDraw
    }

    /// <summary>
    /// Stack size classes in big blinds.
    /// </summary>
    public enum StackSizes
    {
        Micro,
        Tiny,
        VeryShort,
        Shorter,
        ShortStack,
        MidStack,
        MediumStack,
        FullStack,
        DeepStack
    }

    /// <summary>
    /// A single action at the table.
    /// </summary>
    public enum TableActions
    {
        StartHand,
        PostSmallBlind,
        PostBigBlind,
        Fold,
        Check,
        Call,
        Bet,
        Raise,
        AllInRaise
    }

    /// <summary>
    /// The betting streets.
    /// </summary>
    public enum ActionStreets
    {
        PreFlop,
        Flop,
        Turn,
        River
    }

    /// <summary>
    /// A seat relative to the button.
    /// </summary>
    public enum ExactPreflopPosition
    {
        SmallBlind,
        BigBlind,
        UnderTheGun,
        UnderTheGunPlusOne,
        UnderTheGunPlusTwo,
        MiddlePosition,
        MiddlePositionTwo,
        MiddlePositionThree,
        Cutoff,
        Button
    }

    /// <summary>
    /// Where a definition stands: active, inactive or waiting for its notes to be made or removed.
    /// </summary>
    public enum ReadDescriptionStates
    {
        Active,
        Inactive,
        Modified,
        Testing,
        ToRead,
        NewInValidated,
        Validated,
        ModifiedInvalidated,
        NotePendingGenerate,
        NotePendingRemove,
        NotePendingBothGenerateAndRemove,
        UpdateNotYetProcessed
    }

    /// <summary>
    /// The highest face card on the board.
    /// </summary>
    public enum HighCard
    {
        None,
        Jack,
        Queen,
        King,
        Ace
    }

    /// <summary>
    /// How the flop is paired.
    /// </summary>
    public enum FlopBoardPairings
    {
        None,
        Paired,
        Trips
    }

    /// <summary>
    /// How the turn or river board is paired.
    /// </summary>
    public enum BoardPairings
    {
        None,
        OnePair,
        TwoPair,
        Trips,
        FullHouse,
        Quads
    }

    /// <summary>
    /// The most cards of one suit on the board.
    /// </summary>
    public enum FlushDraws
    {
        None,
        Two,
        Three,
        Four,
        Five
    }

    /// <summary>
    /// How connected the board is.
    /// </summary>
    public enum StraightDraws
    {
        None,
        Two,
        Three,
        Four,
        Five,
        Gutshot,
        GutshotWithFlush,
        OpenEnd,
        OpenEndWithFlush,
        TwoGutshotsWithFlush
    }
}
