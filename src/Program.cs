namespace LD31
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns.
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
