// The host's part (Unity's player, which is not here): sets the data and save folders, loads the
// scene, runs frames, turns typed lines into the touches the game reads, and prints the log.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

static class Program
{
    const float Frame = 0.02f;
    const float HoldSeconds = 1.5f;

    static int Main(string[] args)
    {
        Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
        string save = args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "digdog");
        Directory.CreateDirectory(save);
        Application.persistentDataPath = Path.GetFullPath(save);

        EngineHost.LoadScene(GameScene.Build);
        EngineHost.Step(Frame);
        // A new game's time starts once the map is saved; a game resumed in the air waits on the pause screen.
        for (int i = 0; i < 6000 && (LoadingScreen.IS_LOADING_NOW || Time.timeScale == 0 && !PausePanel.Instance.pauseGO.activeSelf); i++)
            EngineHost.Step(Frame);
        Console.WriteLine(LoadingScreen.IS_LOADING_NOW ? "> still loading" : "> loaded");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            switch (w[0] + (w.Length > 1 ? "" : "!"))
            {
                case "swipe":
                    Swipe(w[1]);
                    break;
                case "tap":
                    if (!EventSystemHost.Tap(w[1])) Console.WriteLine("> nothing named " + w[1]);
                    break;
                case "drag":
                    GameObject from = EventSystemHost.Find(w[1]), onto = w.Length > 2 ? EventSystemHost.Find(w[2]) : null;
                    if (from == null || onto == null) { Console.WriteLine("> nothing to drag: " + line); break; }
                    // A finger on an object that can't be dragged presses what is drawn over it: its
                    // last part that can (a slot's icon).
                    IDragHandler[] parts = from.GetComponentsInChildren<IDragHandler>();
                    if (from.GetComponentInParent<IDragHandler>() == null && parts.Length > 0)
                        from = ((Component)parts[parts.Length - 1]).gameObject;
                    EventSystemHost.Drag(from, EventSystemHost.ScreenPosition(from), EventSystemHost.ScreenPosition(onto), 5, Frame, onto);
                    break;
                case "wait":
                    EngineHost.Run(float.Parse(w[1], CultureInfo.InvariantCulture), Frame);
                    break;
                case "pause!":
                    EngineHost.Pause();
                    break;
                case "resume!":
                    EngineHost.Resume();
                    break;
                case "quit!":
                    Quit();
                    return 0;
                default:
                    Console.WriteLine("> lines: swipe left|right|up|down, tap NAME, drag NAME ONTO, wait SECONDS, pause, resume, quit");
                    break;
            }
        }
        Quit();
        return 0;
    }

    // A phone app that is closed goes to the background first.
    static void Quit()
    {
        EngineHost.Pause();
        EngineHost.Quit();
    }

    // A finger drawn across the touch area from its middle and held there a moment (the dog runs or
    // digs while it is held), then lifted.
    static void Swipe(string way)
    {
        GameObject area = EventSystemHost.Find(GameScene.TouchAreaName);
        Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector2 step = way == "left" ? new Vector2(-1, 0) : way == "right" ? new Vector2(1, 0) : way == "up" ? new Vector2(0, 1) : new Vector2(0, -1);
        EventSystemHost.Down(area, start);
        for (int i = 1; i <= 5; i++)
        {
            EngineHost.Step(Frame);
            EventSystemHost.Move(start + step * (Screen.height / 20f * i));
        }
        EngineHost.Run(HoldSeconds, Frame);
        EventSystemHost.Up();
    }
}
