/*
 * Runs Program.Run on scripted commands: quit must stop it before "wait 100", leaving about 30
 * frames from "wait 0.5" and a commands listing.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : World
{
    [Fact]
    public void Player_runs_the_input_until_it_ends_or_quits()
    {
        Host.LoadScene();
        var output = new StringWriter();
        Program.Run(new StringReader("wait 0.5\nbogus\nquit\nwait 100\n"), output);
        Assert.True(Host.quitRequested);
        Assert.InRange(Time.frameCount, 29, 31);
        Assert.Contains("commands:", output.ToString());
    }
}
