using Hero;
using Photography;
using Xunit;

public class PhotoRuleTests
{
	static float Score(bool blood, bool hero, bool dying, bool posing, float bonus, float popularity)
	{
		CameraItem.PhotoInfo photo = new CameraItem.PhotoInfo();
		photo.scoresheet.has_blood = blood;
		photo.scoresheet.has_hero = hero;
		photo.scoresheet.hero_dying = dying;
		photo.scoresheet.hero_posing = posing;
		photo.scoresheet.bonus = bonus;
		HeroBase.heroinfo_t info = new HeroBase.heroinfo_t();
		info.attribute_popularity = popularity;
		return PhotoScorer.ScoreOf(photo, info);
	}

	[Fact]
	public void BloodAndBonusScoreWhateverTheHero()
	{
		Assert.Equal(2f, Score(true, false, false, false, 0f, 0.5f), 3);
		Assert.Equal(2.8f, Score(false, false, false, false, 10f, 0.5f), 3);
	}

	[Fact]
	public void HeroScoresByPopularityAndADyingOneByItsLack()
	{
		Assert.Equal(6f, Score(false, true, false, false, 0f, 0.75f), 3);
		Assert.Equal(9f, Score(false, true, true, false, 0f, 0.25f), 3);
		Assert.Equal(5f, Score(false, false, false, true, 0f, 0.25f), 3);
	}
}
