using System;
using System.IO;
using Hero;
using Lair;
using Photography;
using UnityEngine;
using Xunit;
using ContextMenu = Hero.ContextMenu;

public class HeroTests
{
	// The start with one hero invited through the phone and landed at the entrance.
	static HeroBase Invite(int seed)
	{
		Play.Start(seed);
		Play.MenuPick(4);
		Engine.RunFrames(60);
		Assert.Single(HeroBase.Listing);
		return HeroBase.Listing[0];
	}

	static PlayerController Player()
	{
		return LairManagementHack.Active.player.GetComponent<PlayerController>();
	}

	static ContextMenu OpenMenu(Vector3 point)
	{
		Play.LookAt(point);
		Play.Press("Shoot=1");
		ContextMenu[] menus = UnityEngine.Object.FindObjectsOfType<ContextMenu>();
		Assert.Single(menus);
		return menus[0];
	}

	static string Options(ContextMenu menu)
	{
		string text = "";
		foreach (Transform child in menu.transform) text += "|" + child.GetComponent<TextMesh>().text;
		return text;
	}

	// Runs frames with Debug.Log caught.
	static string Logged(Action play)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			play();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	[Fact]
	public void HeroWalksOnlyDugTilesAndIsStunnedByTheFlash()
	{
		HeroBase hero = Invite(2);
		Vector3 start = hero.transform.position;
		float moved = 0f;
		for (int frame = 0; frame < 300; frame++)
		{
			Engine.RunFrames(1);
			IVector2 tile = AIMap.Coordinate(hero.transform.position);
			Assert.NotEqual(TileType.Empty, Map.Current.Get(tile.x, tile.y).m_type);
			moved = Mathf.Max(moved, (hero.transform.position - start).magnitude);
		}
		Assert.True(moved > 4f);
		Assert.False(hero.Stunned);
		Play.Hold("Aim=1", 30);
		Play.Press("Shoot=1");
		Assert.True(hero.Stunned);
	}

	[Fact]
	public void ContextMenuOnTheFloorCommandsAPoseOrIsCancelled()
	{
		HeroBase hero = Invite(1);
		ContextMenu menu = OpenMenu(new Vector3(2f, 0f, 2f));
		Assert.Equal("|> Pose here|Safe here|Trap here", Options(menu));
		string log = Logged(() =>
		{
			Play.Press("Shoot=1");
			for (int frame = 0; frame < 300 && !hero.Posing; frame++) Engine.RunFrames(1);
		});
		Assert.True(menu == null);
		Assert.Contains("Told to pose at (2.0, 0.0, 2.0)", log);
		Assert.True(hero.Posing);

		foreach (string cancel in new string[] { "Aim=1", "Menu=1" })
		{
			menu = OpenMenu(new Vector3(2f, 0f, 2f));
			log = Logged(() => Play.Press(cancel));
			Assert.True(menu == null);
			Assert.DoesNotContain("Told", log);
		}
	}

	[Fact]
	public void MonsterHitsZoomsQuickEatsAndIsDefangedByAnInvite()
	{
		HeroBase hero = Invite(1);
		PlayerController player = Player();
		CameraItem phone = LairManagementHack.Active.cameraItem;
		Camera head = player.transform.Find("Camera").GetComponent<Camera>();
		Play.MenuPick(3);
		Assert.Equal(CameraMode.Hidden, phone.Mode);
		Assert.True(player.IsMonster);

		Play.LookAt(hero.transform.position);
		Play.Press("Shoot=1");
		Assert.Equal(60f, hero.Health);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<BloodSplotch>());

		float wide = head.fieldOfView;
		Play.Hold("Aim=1", 30);
		Assert.True(head.fieldOfView < wide - 20f);

		// quick-eat: in monster mode the context menu opens while Aim is held
		Play.LookAt(hero.transform.position);
		Play.Hold("Aim=1", 1);
		Play.Hold("Aim=1 Shoot=1", 1);
		Play.Hold("Aim=1", 1);
		ContextMenu menu = UnityEngine.Object.FindObjectsOfType<ContextMenu>()[0];
		Assert.Equal("|> Eat|Kick", Options(menu));
		Vector3 at = hero.transform.position;
		float health = Game.player_health, gain = hero.m_heroInfo.attribute_tastiness * 180f;
		Play.Hold("Aim=1 Shoot=1", 1);
		Engine.RunFrames(10);
		Assert.True(hero == null);
		Assert.Equal(health + gain, Game.player_health, 0.1f);
		Assert.True((player.transform.position - at).magnitude < 1.2f);

		Play.MenuPick(4);
		Assert.False(player.IsMonster);
		Assert.Equal(CameraMode.Default, phone.Mode);
	}

	[Fact]
	public void EditLairFliesUpPansInsideAndBackAndIsRefusedWithAHeroIn()
	{
		Play.Start(1);
		LairManagementHack lair = LairManagementHack.Active;
		Transform view = lair.buildingCamera.transform;
		Play.MenuPick(2);
		Assert.True(lair.building.activeSelf);
		Assert.False(lair.player.activeSelf);
		Engine.RunFrames(60);
		Assert.Equal(Mode.editor, Game.mode);
		Assert.Equal(22f, view.position.y, 1);
		Assert.True(view.forward.y < -0.99f);

		float x = view.position.x;
		Play.Hold("Motion_Horizontal=1", 50);
		Assert.True(view.position.x > x + 5f);
		Play.Hold("Motion_Horizontal=1", 300);
		Assert.Equal(Map.Current.Width * 2f, view.position.x, 1);

		Play.Press("Menu=1");
		Engine.RunFrames(80);
		Assert.True(lair.player.activeSelf);
		Assert.False(lair.building.activeSelf);
		Assert.Equal(Mode.game, Game.mode);
		Assert.Equal(CameraMode.Default, lair.cameraItem.Mode);

		Play.MenuPick(4);
		Engine.RunFrames(60);
		Play.MenuPick(2);
		Assert.Equal(CameraMode.Menu, lair.cameraItem.Mode);
		Assert.Contains("Boo! Cannot edit lair\nwhen someone is in it!", Engine.Labels);
		Assert.False(lair.building.activeSelf);
	}

	[Fact]
	public void SmasherFallsAndRisesFromTheMenuAndSpikesRise()
	{
		Play.Start(1);
		Engine.RunFrames(5);
		Transform smasher = Play.Find<TrapSmasher>("TrapSmasher").transform;
		ContextMenu menu = OpenMenu(smasher.position);
		Assert.Equal("|> Trigger", Options(menu));
		Play.Press("Shoot=1");
		float lowest = smasher.position.y;
		for (int frame = 0; frame < 30; frame++)
		{
			Engine.RunFrames(1);
			lowest = Mathf.Min(lowest, smasher.position.y);
		}
		Assert.True(lowest <= 0f);
		Engine.RunFrames(100);
		Assert.Equal(4.3f, smasher.position.y, 2);

		TrapSpikes spikes = Play.Find<TrapSpikes>("TrapSpikes");
		Transform block = spikes.transform.Find("blockSpikes");
		Assert.Equal(-0.7f, block.position.y, 2);
		spikes.Trigger();
		Engine.RunFrames(10);
		Assert.True(block.position.y > -0.1f);
	}

	[Fact]
	public void HurtHeroFleesByTheEntranceWithoutGutsAndAttacksWithThem()
	{
		foreach (float guts in new float[] { 0.2f, 0.8f })
		{
			HeroBase hero = Invite(2);
			hero.m_heroInfo.attribute_guts = guts;
			hero.OnDamaged(20f, hero.transform.position + Vector3.forward);
			Engine.RunFrames(2);
			Assert.Equal(guts < 0.5f ? HeroBase.MainMode.Flee : HeroBase.MainMode.Attack, hero.AIMode);
			if (guts < 0.5f)
			{
				Vector3 last = hero.transform.position;
				for (int frame = 0; frame < 300 && hero; frame++)
				{
					last = hero.transform.position;
					Engine.RunFrames(1);
				}
				Assert.True(hero == null);
				Assert.Empty(HeroBase.Listing);
				Assert.Equal(new IVector2(0, 0), AIMap.Coordinate(last));
			}
		}
	}

	[Fact]
	public void HeroDiesAtZeroHealthAndItsDeathAndBloodCountInAPhoto()
	{
		HeroBase hero = Invite(2);
		Vector3 source = LairManagementHack.Active.player.transform.position;
		for (int hit = 0; hit < 3; hit++) hero.OnDamaged(20f, source);
		Assert.False(hero.Dead);
		hero.OnDamaged(20f, source);
		Assert.True(hero.Dead);
		Assert.False(HeroBase.HaveLiveHero);
		Play.LookAt(hero.transform.position);
		Play.Hold("Aim=1", 30);
		Play.Hold("Aim=1 Shoot=1", 1);
		CameraItem.PhotoInfo photo = LairManagementHack.Active.cameraItem.m_photos[0];
		Assert.True(photo.scoresheet.has_blood);
		Assert.True(photo.scoresheet.hero_dying);
	}

	[Fact]
	public void ContextMenuListsAHerosOptionsAndMarksTheOneInSight()
	{
		HeroBase hero = Invite(1);
		ContextMenu menu = OpenMenu(hero.transform.position);
		Assert.Equal("|> Eat|Kick", Options(menu));
		Play.Hold("Turn_Y=10", 20);
		Assert.Equal("|Eat|> Kick", Options(menu));
	}

	[Fact]
	public void MonsterHitsEatAHeroBelowMinusHundredForHealthByTastiness()
	{
		HeroBase hero = Invite(1);
		Play.MenuPick(3);
		float gain = hero.m_heroInfo.attribute_tastiness * 180f, health = 0f;
		for (int hit = 0; hit < 20 && hero; hit++)
		{
			Play.LookAt(hero.transform.position);
			health = Game.player_health;
			Play.Press("Shoot=1");
		}
		Assert.True(hero == null);
		Assert.Equal(health + gain, Game.player_health, 0.1f);
	}

	[Fact]
	public void TrapsHurtAHeroOnlyOnceTriggered()
	{
		for (int i = 0; i < 2; i++)
		{
			HeroBase hero = Invite(1);
			CTrapBase trap = i == 0 ? (CTrapBase)Play.Find<TrapSmasher>("TrapSmasher") : Play.Find<TrapSpikes>("TrapSpikes");
			Vector3 spot = i == 0 ? new Vector3(2f, 1f, 0f) : new Vector3(0f, 1f, 2f);
			hero.transform.position = spot;
			hero.ActionFlashStun(spot); // keeps it standing there
			Engine.RunFrames(40);
			Assert.Equal(80f, hero.Health);
			trap.Trigger();
			Engine.RunFrames(40);
			Assert.True(hero.Health < 0f);
		}
	}
}
