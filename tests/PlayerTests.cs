using Hero;
using Lair;
using Photography;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	static CameraItem Phone { get { return LairManagementHack.Active.cameraItem; } }
	static TextMesh Status { get { return Play.Find<TextMesh>("textmeshStatus0"); } }

	static HeroBase InviteHero()
	{
		Play.MenuPick(4);
		Engine.RunFrames(60);
		return HeroBase.Listing[0];
	}

	static void TakePhoto()
	{
		Play.Hold("Aim=1", 30);
		Play.Hold("Aim=1 Shoot=1", 1);
		Play.Hold("Aim=1", 1);
	}

	[Fact]
	public void ClockRunsSkyTurnsAndHungerDrainsTillThePlayerIsGone()
	{
		Play.Start(1);
		Vector3 sky = Play.Find<Light>("SkyLight").transform.forward;
		Engine.RunFrames(614);
		Assert.Equal("01:01", Play.Find<TextMesh>("time").text);
		Assert.NotEqual(sky, Play.Find<Light>("SkyLight").transform.forward);
		Assert.Equal("STARVATION IN\n325", Play.Find<TextMesh>("StarvationCounter").text);
		Game.timeofday = 719.9f;
		Engine.RunFrames(1);
		Assert.True((Vector3.down - Play.Find<Light>("SkyLight").transform.forward).magnitude < 0.01f);
		Game.player_health = 0.001f;
		Engine.RunFrames(1);
		Assert.False(LairManagementHack.Active.player.activeSelf);
	}

	[Fact]
	public void MotionWalksTurnTurnsJumpLiftsFootstepsPlayAndTheLairBoundsHold()
	{
		Play.Start(1);
		Transform player = LairManagementHack.Active.player.transform;
		Play.Hold("Motion_Vertical=1", 25);
		Assert.Equal(2.5f, player.position.x, 1);
		Assert.True(player.position.z > 5f);
		Assert.NotEmpty(Object.FindObjectsOfType<AudioSource>());
		Play.Hold("Motion_Vertical=1", 40);
		Assert.Equal(8.5f, player.position.z, 1);
		Play.Hold("Turn_X=9", 10);
		Assert.Equal(1f, player.forward.x, 2);
		Play.Press("Jump=1");
		Engine.RunFrames(5);
		Assert.True(player.position.y > 1.8f);
		Play.Press("Jump=1");
		Engine.RunFrames(5);
		Assert.True(player.position.z < 8f);
		Play.Hold("Motion_Horizontal=1", 150);
		Assert.InRange(player.position.z, -0.2f, 0f);
		Assert.Equal(1f, player.position.y, 1);
	}

	[Fact]
	public void MenuOpensMovesItsSelectorPicksAndClosesBackToTheModeBefore()
	{
		Play.Start(1);
		Transform menu = Play.Find<Transform>("panelMenu");
		Play.Press("Menu=1");
		Assert.Equal(CameraMode.Menu, Phone.Mode);
		Play.Press("Motion_Horizontal=1");
		Play.Press("Motion_Vertical=-1");
		Assert.Equal(menu.Find("tile3").localPosition.y, menu.Find("selector").localPosition.y, 3);
		Assert.Equal(menu.Find("tile3").localPosition.x, menu.Find("selector").localPosition.x, 3);
		Play.Press("Menu=1");
		Assert.Equal(CameraMode.Default, Phone.Mode);
		Play.Press("Menu=1");
		Play.Press("Motion_Vertical=1");
		Play.Press("Shoot=1");
		Assert.Equal(CameraMode.Default, Phone.Mode);
		Assert.False(LairManagementHack.Active.player.GetComponent<PlayerController>().IsMonster);
	}

	[Fact]
	public void MenuReturnsToTheModeBeforeButNotToTheGalleryOrTheEditor()
	{
		Play.Start(1);
		foreach (CameraMode before in new CameraMode[] { CameraMode.Hidden, CameraMode.PhotoBrowser, CameraMode.Lair })
		{
			Phone.SetMode(before);
			Phone.SetMode(CameraMode.Menu);
			Assert.Equal(CameraMode.Menu, Phone.Mode);
			Phone.SetMode(CameraMode.Menu);
			Assert.Equal(before == CameraMode.Hidden ? CameraMode.Hidden : CameraMode.Default, Phone.Mode);
		}
	}

	[Fact]
	public void InviteBringsHeroesInAtTheEntranceDefangsAndClearsPhotosButNotWhileOneLives()
	{
		Play.Start(1);
		Play.MenuPick(3);
		Phone.m_photos.Add(new CameraItem.PhotoInfo());
		Play.MenuPick(4);
		int heroes = HeroBase.Listing.Count;
		Assert.InRange(heroes, 1, 3);
		Assert.Equal(new IVector2(0, 0), AIMap.Coordinate(HeroBase.Listing[0].transform.position));
		Vector3 player = LairManagementHack.Active.player.transform.position;
		Assert.True(player.x == 2.5f && player.y > 2.9f && player.z == 2.5f);
		Assert.False(LairManagementHack.Active.player.GetComponent<PlayerController>().IsMonster);
		Assert.Equal(CameraMode.Default, Phone.Mode);
		Assert.Empty(Phone.m_photos);
		Engine.RunFrames(60);
		Play.MenuPick(4);
		Assert.Equal(heroes, HeroBase.Listing.Count);
	}

	[Fact]
	public void AimedShotTakesAScoredPhotoPaysForItAndStunsTheHero()
	{
		Play.Start(1);
		HeroBase hero = InviteHero();
		Play.LookAt(hero.transform.position);
		Play.Hold("Aim=1", 30);
		Assert.Equal("30 Photos Left", Status.text);
		Play.Hold("Aim=1 Shoot=1", 1);
		Play.Hold("Aim=1", 1);
		Assert.Equal("29 Photos Left", Status.text);
		Assert.True(Phone.m_photos[0].scoresheet.has_hero);
		Assert.True(Game.player_money > 0f);
		Assert.Contains("That photo earned $" + Game.player_money, Engine.Labels);
		Assert.True(hero.Stunned);
	}

	[Fact]
	public void APhotoOfNothingEarnsNothingAndThirtyFillTheMemory()
	{
		Play.Start(1);
		for (int i = 0; i < 29; i++) Phone.m_photos.Add(new CameraItem.PhotoInfo());
		TakePhoto();
		Assert.Contains("Nobody liked that photo.", Engine.Labels);
		Assert.Equal("No memory", Status.text);
		Engine.RunFrames(200);
		Play.Hold("Aim=1 Shoot=1", 1);
		Play.Hold("Aim=1", 1);
		Assert.Equal(30, Phone.m_photos.Count);
		Assert.Empty(Engine.Labels);
		Assert.Equal(0f, Game.player_money);
	}

	[Fact]
	public void GalleryShowsBlackWithNoPhotoThenTheChosenOne()
	{
		Play.Start(1);
		Renderer basic = Play.Find<Renderer>("basic");
		Play.MenuPick(0);
		Assert.Equal(CameraMode.PhotoBrowser, Phone.Mode);
		Assert.Same(Texture2D.blackTexture, basic.material.mainTexture);
		Play.Press("Menu=1");
		Play.Press("Menu=1");
		TakePhoto();
		TakePhoto();
		Play.MenuPick(0);
		Assert.Same(Phone.m_photos[0].photo, basic.material.mainTexture);
		Play.Press("Motion_Horizontal=1");
		Assert.Same(Phone.m_photos[1].photo, basic.material.mainTexture);
	}

	[Fact]
	public void LookingAtAHeroShowsItsCardAndKeepsItTwoSeconds()
	{
		Play.Start(1);
		HeroBase hero = InviteHero();
		Play.LookAt(hero.transform.position);
		Engine.RunFrames(1);
		Assert.Equal(CameraMode.Spyglass, Phone.Mode);
		string card = Play.Find<TextMesh>("label0").text;
		Assert.StartsWith("NAME: Sir " + hero.m_heroInfo.name + "\nGENDER: ", card);
		Assert.Contains("\nPHONE: " + hero.m_heroInfo.pref_phone + "\nTASTINESS: ", card);
		Play.LookAt(LairManagementHack.Active.player.transform.position + Vector3.up * 100f);
		Engine.RunFrames(90);
		Assert.Equal(CameraMode.Spyglass, Phone.Mode);
		Engine.RunFrames(20);
		Assert.Equal(CameraMode.Default, Phone.Mode);
	}

	[Fact]
	public void PopupsSlideAwayAndGoAndTheCreditsFadeAndGo()
	{
		Play.Start(1);
		Assert.NotNull(Play.Find<CreditFadeoutDestroy>("Credits"));
		TakePhoto();
		Assert.Single(Object.FindObjectsOfType<MoneyPopup>());
		Engine.RunFrames(120);
		Assert.Single(Object.FindObjectsOfType<MoneyPopup>());
		Engine.RunFrames(30);
		Assert.Empty(Object.FindObjectsOfType<MoneyPopup>());
		Engine.RunFrames(100);
		Assert.Null(Play.Find<CreditFadeoutDestroy>("Credits"));
	}

	[Fact]
	public void QuitFromTheMenuQuitsTheGame()
	{
		Play.Start(1);
		Play.MenuPick(5);
		Assert.True(Engine.HasQuit);
	}
}
