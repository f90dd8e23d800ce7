namespace RennoRio.Business
{
    /// <summary>
    /// Tells the workers that wait for licence authentication when it has ended.
    /// </summary>
    public static class GameCoordinator
    {
        public static bool IsAuthenticationComplete { get; set; }
    }
}
