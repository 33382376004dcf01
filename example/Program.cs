// Host example: plays SolidWorks for the add-in. It makes the stand-in SolidWorks, connects
// SwAddin, opens the part and assembly files it is given, prints each registered command with its
// state, clicks the commands named after --click and disconnects.
//
//   Host.exe part.sldprt [more files] [--click BrivodexAnalysis [--click About ...]]
using System;
using System.Collections.Generic;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorksAddIn;

var files = new List<string>();
var clicks = new List<string>();
for (var i = 0; i < args.Length; i++)
{
    if (args[i] == "--click" && i + 1 < args.Length)
    {
        clicks.Add(args[++i]);
    }
    else
    {
        files.Add(args[i]);
    }
}

var sw = new SldWorks();
// The user has switched on 3D Interconnect, which the add-in asks for before an analysis.
sw.SetUserPreferenceToggle(691, true);

var addIn = new SwAddin();
addIn.ConnectToSW(sw, 0);
Console.WriteLine("Connected SwAddin");

foreach (var file in files)
{
    var doc = sw.Open(file);
    Console.WriteLine($"Opened {doc.GetTitle()}");
}

void PrintMessages()
{
    foreach (var message in sw.Messages)
    {
        Console.WriteLine($"SolidWorks message: {message}");
    }
    sw.Messages.Clear();
}

PrintMessages();
foreach (var group in addIn.CommandManager.Groups)
{
    foreach (Enum command in Enum.GetValues(group.CommandsType))
    {
        var kind = group.IsContextMenu ? "context menu" : "command";
        Console.WriteLine($"{kind} {command}: {(group.ResolveState(command).Enabled ? "enabled" : "disabled")}");
    }
}

foreach (var click in clicks)
{
    var group = addIn.CommandManager.Groups.FirstOrDefault(g => Enum.GetNames(g.CommandsType).Contains(click));
    if (group == null)
    {
        Console.WriteLine($"No command {click}");
        continue;
    }

    Console.WriteLine($"Click {click}");
    try
    {
        group.Click((Enum)Enum.Parse(group.CommandsType, click));
    }
    catch (Exception e)
    {
        Console.WriteLine($"{click} failed: {e.GetType().Name}: {e.Message}");
    }
    PrintMessages();
}

addIn.DisconnectFromSW();
Console.WriteLine("Disconnected SwAddin");
