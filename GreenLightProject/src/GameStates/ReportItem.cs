namespace GreenLightProject.GameStates
{
    /// <summary>
    /// This class stores info to be displayed as a record on the player details page.
    /// </summary>
    class ReportItem
    {
        /// <summary>
        /// The display name of the record.
        /// </summary>
        public string Name;

        /// <summary>
        /// The record value.
        /// </summary>
        public float Value;

        /// <summary>
        /// How many line heights the next record drops below this one.
        /// </summary>
        public float Advance;

        /// <summary>
        /// Initializes a new instance of the ReportItem class.
        /// </summary>
        /// <param name="N">The name of the record.</param>
        /// <param name="V">The record value.</param>
        public ReportItem(string N, int V)
        {
            this.Name = N;
            this.Value = V;
            // Advance starts at 1: the next record follows on the next line.
            this.Advance = 1.0f;
        }
    }
}
