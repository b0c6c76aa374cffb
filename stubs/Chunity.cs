// A stand-in for Chunity (ChucK in Unity): it hands the work to the real ChucK VM of Debian's `chuck`,
// run once for the whole program, one block of ChucK per call on its standard input, which
// chunity_blocks.ck adds to the VM.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public class ChuckSubInstance : MonoBehaviour
{
    static Process vm;
    static int asked;
    static ConcurrentDictionary<string, string> answers = new();

    static void Send(string code)
    {
        if (vm == null) {
            string block = Path.Combine(Path.GetTempPath(), $"chunity{Environment.ProcessId}.ck");
            vm = Process.Start(new ProcessStartInfo("chuck", $"--silent {Path.Combine(AppContext.BaseDirectory, "chunity_blocks.ck")}:{block}") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
            // ChucK's output is read all the time; the answers to Ask are kept, its errors shown.
            vm.OutputDataReceived += (s, e) => { };
            vm.ErrorDataReceived += (s, e) => {
                if (e.Data?.StartsWith("@@") == true) {
                    int space = e.Data.IndexOf(' ');
                    answers[e.Data[2..space]] = e.Data[(space + 1)..];
                }
                else if (e.Data != null && !e.Data.Contains("sporking")) {
                    Console.Error.WriteLine(e.Data);
                }
            };
            vm.BeginOutputReadLine();
            vm.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => {
                vm.Kill();
                File.Delete(block);
            };
        }
        vm.StandardInput.WriteLine("{ " + code + " }");
        vm.StandardInput.Flush();
    }

    // Asks the VM for a global string; null when it does not answer within a second.
    internal static string Ask(string name)
    {
        string id = Interlocked.Increment(ref asked).ToString(), value = null;
        Send($"global string {name}; cherr <= \"@@{id} \" <= {name} <= IO.newline();");
        SpinWait.SpinUntil(() => answers.TryRemove(id, out value), 1000);
        return value;
    }

    public void RunFile(string file, bool fromStreamingAssets)
    {
        string path = fromStreamingAssets ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets", file) : file;
        Send($"Machine.add(\"{path}\");");
    }

    public void SetInt(string name, long value) => Send($"global int {name}; {value} => {name};");
    public void SetFloat(string name, double value) => Send($"global float {name}; {value.ToString("F6", CultureInfo.InvariantCulture)} => {name};");
    public void BroadcastEvent(string name) => Send($"global Event {name}; {name}.broadcast();");
}

public class ChuckStringSyncer : MonoBehaviour
{
    string variable, value = "";

    public void SyncString(ChuckSubInstance chuck, string variable) => this.variable = variable;
    public string GetCurrentValue() => value;

    // Asks once a frame, after the frame's other calls, and keeps the answer.
    void Update() => value = ChuckSubInstance.Ask(variable) ?? value;
}
