// The start: loads the start scene and runs the player loop until Application.Quit, at most 60 seconds.
// While the message box shows, a line on standard input clicks OK. An argument names other package settings.
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

if (args.Length > 0)
{
    Resources.Register("PackageCofig/PackageDefine", new TextAsset(File.ReadAllBytes(args[0])));
}
StartScene.Load();
var lines = new ConcurrentQueue<string>();
new Thread(() =>
{
    for (string line; (line = System.Console.ReadLine()) != null;)
    {
        lines.Enqueue(line);
    }
}) { IsBackground = true }.Start();
Engine.Run(60, () =>
{
    InitFrame frame = Object.FindObjectOfType<InitFrame>();
    if (frame != null && frame.mGo.activeInHierarchy && lines.TryDequeue(out _))
    {
        frame.btn_ok.onClick(frame.btn_ok.gameObject);
    }
    return false;
});
