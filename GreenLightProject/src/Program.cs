namespace GreenLightProject
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (GLPMain game = new GLPMain())
            {
                game.Run();
            }
        }
    }
#endif
}
