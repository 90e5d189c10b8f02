// The start of the stand-in for the phone: runs the app on the console.
// Usage: dotnet run --project stubs/Host -- [DATA_FOLDER]
using System;
using System.IO;
using System.Threading.Tasks;
using Talnodex.Eta.Host;

var dataFolder = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Talnodex.Eta");
var phone = new Phone(dataFolder);
_ = Task.Run(() =>
{
    phone.Closed.Wait();
    Console.WriteLine("> the app closes");
    Environment.Exit(0);
});
Console.Write(phone.Start());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    Console.Write(phone.Input(line));
