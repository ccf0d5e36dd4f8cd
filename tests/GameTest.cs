using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

// The engine stand-in is one per process: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the host's scene as a player would, on a data folder of its own.
public abstract class GameTest : IDisposable
{
    readonly string data = Path.Combine(Path.GetTempPath(), "ball-runner-tests", Guid.NewGuid().ToString());

    protected static GameController game => GameObject.FindWithTag("GameController").GetComponent<GameController>();

    protected static PlayerManager player => GameObject.FindWithTag("Player").GetComponent<PlayerManager>();

    protected static GameObject boost => game.groundRow.GetComponent<GroundManager>().boost;

    protected static GameObject coin => game.groundRow.GetComponent<GroundManager>().coin;

    // Starts the program on what was saved in the data folder.
    protected void Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, int seed = 7)
    {
        Scene.Start(data, platform, seed);
    }

    // Starts again on the preferences set since, as a former run would have left them.
    protected void Restart(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        PlayerPrefs.Save();
        Start(platform);
    }

    protected static string Do(params string[] commands)
    {
        return Output(() => Array.ForEach(commands, command => Assert.Null(Scene.Run(command))));
    }

    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    protected static bool Shown(string name) => Scene.UI(name).activeInHierarchy;

    protected static string Text(string name) => Scene.UI(name).GetComponent<UnityEngine.UI.Text>().text;

    protected static T Get<T>(string name) => Scene.UI(name).GetComponent<T>();

    protected static string Best => Get<TextMeshProUGUI>("bestScoreText").text;

    protected static void Play() => Do("wait 0.6", "click tapToPlayButton");

    // Puts one of the game's own templates on the ball's lane, just ahead.
    protected static GameObject Place(GameObject template, float ahead = 2)
    {
        Vector3 ball = player.transform.position;
        return UnityEngine.Object.Instantiate(template, new Vector3(ball.x, 0.5f, ball.z + ahead), Quaternion.identity);
    }

    protected static string GameOver()
    {
        Play();
        Place(game.obstacle);
        return Do("wait 0.5");
    }

    public void Dispose()
    {
        if (Directory.Exists(data))
        {
            Directory.Delete(data, true);
        }
    }
}
