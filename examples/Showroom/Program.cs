using System;
using System.IO;
using QualeVo.RCCP.Tuner;
using UnityEngine;

namespace Showroom
{
    /// <summary>
    /// The start: plays the engine's part over the stand-ins. Builds the demo scene, runs frames and
    /// reads typed commands (see ShowroomConsole.Help). With --probe it runs the in-product probe,
    /// prints its report and exits. With --json-save the settings pick the JSON file save backend.
    /// Saves live under Application.persistentDataPath, so a second start shows the first one's purchases.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool probe = Array.IndexOf(args, "--probe") >= 0;
            Player.EnterPlayMode();
            DemoScene scene = DemoScene.Build(jsonFileBackend: Array.IndexOf(args, "--json-save") >= 0);
            Player.Run(0.5f);

            int exitCode = probe ? RunProbe() : RunConsole(scene);
            Player.Quit();
            return exitCode;
        }

        private static int RunProbe()
        {
            string report = Path.Combine(Application.persistentDataPath, "RCCPT_TunerProbe", "report_latest.json");
            if (File.Exists(report)) File.Delete(report);
            RCCPT_TunerProbe probe = new GameObject("RCCPT_TunerProbe").AddComponent<RCCPT_TunerProbe>();
            probe.RunAll();
            if (!Player.RunUntil(() => File.Exists(report), 600f))
            {
                Console.WriteLine("probe did not finish");
                return 1;
            }
            string json = File.ReadAllText(report);
            Console.WriteLine(json);
            RCCPT_TunerProbe.Report result = JsonUtility.FromJson<RCCPT_TunerProbe.Report>(json);
            return result.failed == 0 ? 0 : 1;
        }

        private static int RunConsole(DemoScene scene)
        {
            ShowroomConsole console = new ShowroomConsole(scene);
            Console.WriteLine("RCCP Tuner showroom — saves in " + Application.persistentDataPath);
            Console.WriteLine(ShowroomConsole.Help);
            Console.WriteLine(console.Execute("screen"));
            string line;
            while (true)
            {
                Console.Write("> ");
                if ((line = Console.ReadLine()) == null || line.Trim() == "quit") break;
                Console.WriteLine(console.Execute(line));
            }
            return 0;
        }
    }
}
