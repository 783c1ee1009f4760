// The example: does Unity's part and no more. It puts the start on one object, then reads input lines
// ("Axis=value ... [frames]", spaces in axis names written as _, # starts a comment), runs those frames
// with those axes held, and prints what the screen shows. It ends at the end of input or when the game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class Program
{
	static void Main()
	{
		new GameObject("Start").AddComponent<GameStart>();
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
		{
			int comment = line.IndexOf('#');
			if (comment >= 0) line = line.Substring(0, comment);
			int frames = 1;
			Engine.ClearAxes();
			foreach (string word in line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pair = word.Split('=');
				if (pair.Length == 2) Engine.SetAxis(pair[0].Replace('_', ' '), float.Parse(pair[1], CultureInfo.InvariantCulture));
				else frames = int.Parse(word);
			}
			for (int i = 0; i < frames && !Engine.HasQuit; i++) Engine.RunFrames(1);
			Print();
		}
		if (Engine.HasQuit) Console.WriteLine("(the game quit)");
	}

	// What the screen shows: each live camera's place, aim and view, the texts, the menu selector, lights, pictures and labels.
	static void Print()
	{
		Console.WriteLine("== frame " + Engine.Frame);
		foreach (Camera camera in UnityEngine.Object.FindObjectsOfType<Camera>())
		{
			if (!camera.enabled || camera.targetTexture != null) continue;
			RaycastHit hit;
			string seen = Physics.Raycast(new Ray(camera.transform.position, camera.transform.forward), out hit, 40f, (1 << 9) | (1 << 11) | (1 << 13))
				? hit.transform.name + " at " + hit.distance.ToString("0.0", CultureInfo.InvariantCulture) : "nothing";
			Console.WriteLine("view: " + camera.transform.parent.name + " camera at " + camera.transform.position + " looking " + camera.transform.forward + " at " + seen);
			List<Transform> seenThings = new List<Transform>();
			foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
			{
				Transform thing = c.attachedRigidbody ? c.attachedRigidbody.transform : c.transform;
				Vector3 p = camera.WorldToViewportPoint(thing.position);
				if ((c.gameObject.layer == 9 || c.gameObject.layer == 11) && !seenThings.Contains(thing) && p.z > 0f && p.z < 40f && p.x >= 0f && p.x <= 1f && p.y >= 0f && p.y <= 1f)
				{
					seenThings.Add(thing);
					Console.WriteLine("  in view: " + thing.name + " at " + p.z.ToString("0.0", CultureInfo.InvariantCulture) + ", across " + p.x.ToString("0.00", CultureInfo.InvariantCulture) + ", up " + p.y.ToString("0.00", CultureInfo.InvariantCulture));
				}
			}
		}
		// The phone's loader covers its screen (the panels under its Canvas) until it has slid half its way up.
		Transform covered = null;
		foreach (Transform loader in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (loader.name == "panelLoader" && loader.localPosition.y < 5f) covered = loader.parent;
		if (covered != null) Console.WriteLine("phone: covered");
		foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			if (!Under(text.transform, covered)) Console.WriteLine(text.name + ": " + text.text.Replace("\n", " / "));
		foreach (Transform selector in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (selector.name != "selector" || Under(selector, covered)) continue;
			foreach (Transform tile in selector.parent)
				if (tile.name.StartsWith("tile") && (tile.localPosition - selector.localPosition).magnitude < 0.05f) Console.WriteLine("selector: on " + tile.name);
		}
		foreach (Light light in UnityEngine.Object.FindObjectsOfType<Light>())
			if (light.intensity > 0f) Console.WriteLine("light: " + light.name + " shines " + light.transform.forward + " at " + light.intensity.ToString("0.0", CultureInfo.InvariantCulture));
		foreach (Renderer renderer in UnityEngine.Object.FindObjectsOfType<Renderer>())
		{
			if (renderer.material.mainTexture != null && !Under(renderer.transform, covered)) Console.WriteLine(renderer.name + ": shows picture #" + renderer.material.mainTexture.GetInstanceID());
			if (renderer.material.color.a < 1f) Console.WriteLine(renderer.name + ": fading, alpha " + renderer.material.color.a.ToString("0.00", CultureInfo.InvariantCulture));
		}
		foreach (string label in Engine.Labels)
			Console.WriteLine("label: " + label.Replace("\n", " / "));
	}

	static bool Under(Transform thing, Transform canvas)
	{
		for (; thing != null; thing = thing.parent) if (thing == canvas) return true;
		return false;
	}
}
