namespace Document_Viewer.Views
{
    /// <summary>
    /// The one home page, created by ProgramMainWindow and opened again on the way back home.
    /// </summary>
    public static class GetHomeObject
    {
        /// <summary>
        /// Stays null until the first ProgramMainWindow is built, then that instance is reused.
        /// </summary>
        public static HomePagee HomeViewObject { get; set; }
    }
}
