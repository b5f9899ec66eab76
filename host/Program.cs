// The start: a console host that does the part Unity's player does for the game's scripts.
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
