// Stand-in for the Windows program net.exe, which these machines lack. It connects nothing:
// it appends the arguments it was started with as one line to net-use.log in the working
// directory, so a run shows which share, password and user PrintLogin asked it to connect.
using System;
using System.IO;

internal static class Program
{
    private static int Main(string[] args)
    {
        File.AppendAllText("net-use.log", string.Join(" ", args) + Environment.NewLine);
        return 0;
    }
}
