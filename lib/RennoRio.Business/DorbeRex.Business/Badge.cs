namespace DorbeRex.Business
{
    /// <summary>
    /// A badge that a note or colour code can show: an image, a text, or both.
    /// </summary>
    public class Badge
    {
        public string ImageSource { get; set; }
        public bool ShowImage { get; set; }
        public bool ShowText { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// A statistic that Holdem Manager 2 offers when it hosts DorbeRex.
    /// </summary>
    public class HM2Stat
    {
        public string DisplayName { get; set; }
    }
}
