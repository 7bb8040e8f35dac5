// The start: a console program doing the engine's host part for the game.
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
