/*
 * Drives the update scene against the fake server. A normal start sends the "/login 10005" version
 * request and fetches the patch info. It then downloads one bundle per data folder, loads the
 * tables and moves on to Login. Other tests check the message boxes for a maintenance window, a
 * newer required version and a server that is down. BoxShown is the shared signal that one of
 * these boxes is up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UpdateSceneTests
{
	private static bool BoxShown()
	{
		GameObject box = GameObject.Find("UIUpdateMessageBox");
		return box != null && box.activeInHierarchy;
	}

	[Fact]
	public void FreshStartChecksTheVersionDownloadsEachBundleLoadsTheTablesAndLoadsLogin()
	{
		using (Harness h = new Harness())
		{
			Shell.Start(h.Settings);
			HashSet<string> progress = new HashSet<string>();
			Assert.True(Harness.RunUntil(() =>
			{
				// The progress label is sampled on every step, so that percentages between the
				// start and the end are caught.
				GameObject value = GameObject.Find("TotalProgressBar/Value");
				if (value != null)
					progress.Add(value.GetComponent<UILabel>().text);
				return Application.loadedLevelName == Scenes.Login;
			}, 30f));

			// Requests ending in 10006 are left out, so the order check looks only at the version
			// and patch requests.
			List<string> log = h.Server.Log.FindAll(l => !l.EndsWith("10006"));
			Assert.Equal(new[] { "/login 10005", "GET /patchRevisionInfo.txt" }, log.GetRange(0, 2));
			// Each folder under the data path must have been fetched as a bundle under "/1/".
			foreach (string folder in System.IO.Directory.GetDirectories(h.Settings.Data))
				Assert.Contains("GET /1/" + System.IO.Path.GetFileName(folder) + ".assetbundle", log);
			Assert.Contains(progress, p => p != "0%" && p != "100%");
			Assert.Contains("100%", progress);
			CharacterTableManager.CTable hero;
			// Finding character 101 shows that the tables were loaded before Login.
			Assert.True(CharacterTableManager.Instance.FindTable(101, out hero));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void MaintenanceShowsTheWindowAndDownloadsNothingWhileTheClockIsInsideIt()
	{
		using (Harness h = new Harness())
		{
			h.Server.MaintenanceStart = new DateTime(2026, 12, 14, 2, 0, 0);
			h.Server.MaintenanceEnd = new DateTime(2026, 12, 14, 6, 30, 0);
			// Before the window the game goes on to the login.
			DateTime now = new DateTime(2026, 12, 14, 1, 59, 0);
			h.Server.Now = () => now;
			Shell.Start(h.Settings);
			Assert.True(Harness.RunUntil(() => Application.loadedLevelName == Scenes.Login, 30f));
			// Marks the log length so that only the second start's requests are compared.
			int requests = h.Server.Log.Count;

			// 02:00 exactly, the window's first minute, already counts as inside the window.
			now = now.AddMinutes(1);
			Shell shell = Harness.Start(h);
			Assert.True(Harness.RunUntil(BoxShown, 20f));
			Engine.Run(3f);
			Assert.Contains("\"The server is under maintenance from 2026/12/14 02:00 to 2026/12/14 06:30.\"", shell.Execute("show"));
			// Inside the window only the version request is made: no patch info and no bundle
			// downloads.
			Assert.Equal(new[] { "/login 10005" }, h.Server.Log.GetRange(requests, h.Server.Log.Count - requests));
		}
	}

	[Fact]
	public void ANewerRequiredVersionShowsTheNewVersionBox()
	{
		using (Harness h = new Harness())
		{
			h.Server.ClientVersion = "2.0.0";
			Shell shell = Shell.Start(h.Settings);
			Assert.True(Harness.RunUntil(BoxShown, 20f));

			Assert.Contains("\"A new version has been released. Please update the game.\"", shell.Execute("show"));
			// With a newer version required, the game stays on the Update scene.
			Assert.Equal(Scenes.Update, Application.loadedLevelName);
		}
	}

	[Fact]
	public void WithTheServerDownTheRetryBoxShowsAndOkRetriesOnceItIsUp()
	{
		// The server is not started here; h.Server.Start below brings it up before OK is tapped.
		using (Harness h = new Harness(false))
		{
			Shell shell = Shell.Start(h.Settings);
			Assert.True(Harness.RunUntil(BoxShown, 20f));
			Assert.Contains("\"Cannot connect to the server. Try again?\"", shell.Execute("show"));

			h.Server.Start();
			shell.Execute("tap OkCancel/OK");
			Assert.True(Harness.RunUntil(() => Application.loadedLevelName == Scenes.Login, 30f));
		}
	}
}
