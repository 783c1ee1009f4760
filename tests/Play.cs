using System.Globalization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the example does: the start on one object, axes held for some frames.
static class Play
{
	public static void Start(int seed)
	{
		Engine.Clear();
		UnityEngine.Random.InitState(seed);
		Game.timeofday = 0f;
		Game.player_health = 100f;
		Game.player_money = 0f;
		Game.mode = Mode.game;
		new GameObject("Start").AddComponent<GameStart>();
		Engine.RunFrames(1);
	}

	// One input line of the example: "Axis=value ..." (spaces in names as _), held for the frames given.
	public static void Hold(string axes, int frames)
	{
		Engine.ClearAxes();
		foreach (string word in axes.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			string[] pair = word.Split('=');
			Engine.SetAxis(pair[0].Replace('_', ' '), float.Parse(pair[1], CultureInfo.InvariantCulture));
		}
		Engine.RunFrames(frames);
		Engine.ClearAxes();
	}

	// Axes held for one frame, then let go.
	public static void Press(string axes)
	{
		Hold(axes, 1);
		Engine.RunFrames(1);
	}

	// Opens the phone menu, moves to the first item, then to the one asked for, and picks it.
	public static void MenuPick(int item)
	{
		Press("Menu=1");
		for (int row = 0; row < 3; row++) Press("Motion_Vertical=1");
		Press("Motion_Horizontal=-1");
		for (int row = 0; row < item / 2; row++) Press("Motion_Vertical=-1");
		if (item % 2 == 1) Press("Motion_Horizontal=1");
		Press("Shoot=1");
	}

	// Turns the player's body and head for one frame so that its head camera looks at the point.
	public static void LookAt(Vector3 point)
	{
		Transform head = Lair.LairManagementHack.Active.player.transform.Find("Camera");
		Vector3 to = (point - head.position).normalized, forward = head.forward;
		float yaw = (Mathf.Atan2(to.x, to.z) - Mathf.Atan2(forward.x, forward.z)) * Mathf.Rad2Deg;
		Engine.ClearAxes();
		Engine.SetAxis("Turn X", Mathf.Repeat(yaw + 180f, 360f) - 180f);
		Engine.SetAxis("Turn Y", (float)(System.Math.Asin(to.y) - System.Math.Asin(forward.y)) * Mathf.Rad2Deg);
		Engine.RunFrames(1);
		Engine.ClearAxes();
	}

	public static T Find<T>(string name) where T : Component
	{
		foreach (T c in Object.FindObjectsOfType<T>()) if (c.name == name) return c;
		return null;
	}
}
