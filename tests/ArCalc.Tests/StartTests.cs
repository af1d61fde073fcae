/*
 * Tests ArCalc's start-up. One test shows ArCalc inside the in-process host form, then runs the
 * host executable under Mono as a child process and drives it through standard input. Other tests
 * check that InitDB with a connection that cannot work returns false and writes to the log, and
 * that UpdateProject creates a project once and then updates it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ArCalcDotNetDll;
using DbInterfaceDotNet.Layer;
using Xunit;

namespace ArCalc.Tests
{
  public class StartTests
  {
    [Fact]
    public void HostStartsWithDockedTranslatedContainers()
    {
      ArCalcMain main = TestEnv.Start();
      using (ArCalcHost.HostForm host = new ArCalcHost.HostForm(main))
      {
        host.Show();
        Application.DoEvents();
        Assert.Same(host, TestEnv.ListContainer.TopLevelControl);
        Assert.Same(host, TestEnv.DetailContainer.TopLevelControl);
        // No visible text, column header or top-level tree node may still match the pattern of
        // capital letters followed by #digits#, so every such key must have been translated.
        Assert.DoesNotContain(TestEnv.Texts(host), t => Regex.IsMatch(t ?? "", @"[A-Z]+#\d+#"));
      }

      string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ArCalcHost.exe");
      // Arguments: connection string, project number and drawing path, each quoted in case it
      // contains spaces.
      ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + TestEnv.ConnStr + "\" P1 \"" + Path.Combine(TestEnv.Root, "example", "Haus.txt") + "\"")
      {
        UseShellExecute = false,
        RedirectStandardInput = true,
        RedirectStandardOutput = true,
        RedirectStandardError = true
      };
      using (Process process = Process.Start(start))
      {
        // The command after Exit checks that the process ends cleanly even with input still
        // pending.
        process.StandardInput.WriteLine("GetNameOfProject P1");
        process.StandardInput.WriteLine("Exit");
        process.StandardInput.WriteLine("GetNameOfProject P1");
        string output = process.StandardOutput.ReadToEnd();
        string errors = process.StandardError.ReadToEnd();
        // Both streams are read to the end first; the process then gets 60 seconds to exit.
        Assert.True(process.WaitForExit(60000));
        Assert.True(process.ExitCode == 0, errors);
        // One trimmed output line must be exactly "P1".
        Assert.Contains("P1", output.Split('\n').Select(l => l.Trim()));
        Assert.DoesNotContain("Exception", errors);
      }
    }

    [Fact]
    public void InitDBAnswersFalseAndLogsForWrongConnection()
    {
      TestEnv.Start();
      string log = Path.Combine(Path.GetTempPath(), "ArCalc.log");
      File.Delete(log);
      DbInterfaceDotNet.DB.Create();
      // Port 1 with a 3-second timeout fails quickly; InitDB must return false and log the
      // exception to ArCalc.log in the temp folder.
      Assert.False(new ArCalcMain().InitDB(DatabaseConnection.DatabaseType.PostgreSql, "Host=localhost;Port=1;Timeout=3", "", "Deutsch", false));
      Assert.Contains("Exception", File.ReadAllText(log));
      // A correct connection right afterwards must work again.
      Assert.True(new ArCalcMain().InitDB(DatabaseConnection.DatabaseType.PostgreSql, TestEnv.ConnStr, TestEnv.ConnStr, "Deutsch", false));
    }

    [Fact]
    public void UpdateProjectCreatesThenUpdates()
    {
      ArCalcMain main = TestEnv.Start();
      int id = main.UpdateProject("4711", "Neubau", "erste Fassung");
      Assert.Equal("Neubau", main.GetNameOfProject("4711"));
      // Calling it again with the same number returns the same id and overwrites the name and the
      // description.
      Assert.Equal(id, main.UpdateProject("4711", "Neubau Ost", "zweite Fassung"));
      Assert.Equal("Neubau Ost", main.GetNameOfProject("4711"));
      Assert.Equal("zweite Fassung", TestEnv.Scalar("SELECT description FROM cad_project WHERE number = '4711'"));
      // An unknown number gives null rather than an empty name.
      Assert.Null(main.GetNameOfProject("0815"));
    }
  }
}
