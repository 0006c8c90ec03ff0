// The device's console: starts the app's launcher activity, then reads one command per line from standard input
// and prints the screen after each, until quit or the end of input (commands: see README and Device.Phone).
var phone = new Device.Phone();
Console.Write(phone.Launch());
string line;
while (!phone.Quit && (line = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected)
        Console.WriteLine("> " + line);
    Console.Write(phone.Run(line));
}
