// Stand-in for the news-board plug-in (outside service client) that the main menu's news button opens: it prints that the board was asked for.
using System;

public class GameNewsfeed
{
    private static GameNewsfeed _instance;

    public static GameNewsfeed Instance
    {
        get { return _instance ?? (_instance = new GameNewsfeed()); }
    }

    public void ShowBoard()
    {
        Console.WriteLine("[GameNewsfeed] ShowBoard (no news service here: the board is empty)");
    }
}
