using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Application = UnityEngine.Application;
using MeldeRia;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Env
{
	public static readonly string Root = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/../../../../");

	static string NewDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "meldetest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	static void Run(string file, string args, string dir)
	{
		Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false }).WaitForExit();
	}

	/// <summary>
	/// A folder with the patch's data in Data/patch, pointed at this machine, and replays/ beside it;
	/// the engine's paths point at it and the patch starts anew. Returns the data folder.
	/// </summary>
	public static string NewGame()
	{
		string dir = NewDir();
		Directory.CreateDirectory(dir + "/Data");
		Run("cp", "-r \"" + Root + "MeldeRia/SenResource/patch\" Data/", dir);
		File.WriteAllText(dir + "/Data/patch/debug.sv", "");
		Directory.CreateDirectory(dir + "/replays");
		Application.dataPath = dir + "/Data";
		Application.persistentDataPath = dir;
		foreach (Type type in typeof(SenResMgr).Assembly.GetTypes()) {
			FieldInfo instance = type.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
			if (instance != null) instance.SetValue(null, null);
		}
		return Application.dataPath;
	}

	/// <summary>
	/// Starts the stand-in game as the patched GameMgr.Start does.
	/// </summary>
	public static void Boot()
	{
		new GameObject("GameMgr").AddComponent<GameMgr>().Start();
		SenSavMgr.GetInstance().loadSav();
		SenResMgr.GetInstance().RegisterAssets();
		SenResMgr.GetInstance().LoadJsonText();
	}

	static readonly Lazy<string> template = new Lazy<string>(() => {
		string dir = NewDir();
		Run(Root + "stubs/make-game", dir, Root);
		return dir;
	});

	/// <summary>
	/// A new stand-in game folder laid out by make-game, made the current folder as the patcher wants.
	/// </summary>
	public static string GameFolder()
	{
		string dir = NewDir();
		Run("cp", "-r " + template.Value + "/. " + dir, dir);
		Environment.CurrentDirectory = dir;
		return dir;
	}

	/// <summary>
	/// Runs the action, closing each message box it shows; returns their texts.
	/// </summary>
	public static List<string> Answer(Action action)
	{
		List<string> texts = new List<string>();
		using (Timer timer = new Timer { Interval = 100 }) {
			timer.Tick += (sender, e) => {
				foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList()) {
					texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
					box.Close();
				}
			};
			timer.Start();
			action();
		}
		return texts;
	}

	/// <summary>
	/// Runs a program of the build with mono; returns what it printed before it ended or was stopped.
	/// </summary>
	public static string Mono(string exe, string args, string dir, string input, Action running = null)
	{
		Process process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + args) {
			WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
		var output = new System.Text.StringBuilder();
		process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
		process.BeginOutputReadLine();
		process.StandardInput.Write(input);
		process.StandardInput.Close();
		if (running != null) {
			while (output.Length == 0 && !process.HasExited) System.Threading.Thread.Sleep(50);
			running();
			process.Kill();
		}
		process.WaitForExit();
		return output.ToString();
	}

	public static string Server(string dir, Action running)
	{
		return Mono(Root + "stubs/Server/bin/Debug/net48/Server.exe", dir, dir, "", running);
	}

	public static T Find<T>(Transform transform, string name) where T : Component
	{
		if (transform.name == name && transform.GetComponent<T>() != null) return transform.GetComponent<T>();
		for (int i = 0; i < transform.childCount; i++) {
			T found = Find<T>(transform.GetChild(i), name);
			if (found != null) return found;
		}
		return null;
	}
}
