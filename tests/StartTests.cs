using Lair;
using Photography;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstFramesDigTheLairAndShowThePhoneAndTheCounter()
	{
		Play.Start(1);
		Engine.RunFrames(1);
		int dug = 0, rock = 0;
		for (int x = 0; x < Map.Current.Width; x++)
		{
			for (int y = 0; y < Map.Current.Height; y++)
			{
				bool empty = Map.Current.Get(x, y).m_type == TileType.Empty;
				Assert.Equal(empty, Map.Current.GetObj(x, y).transform.Find("Rock").gameObject.activeSelf);
				if (empty) rock++; else dug++;
			}
		}
		Assert.True(dug > 4 && rock > 4);
		Assert.Equal(TileType.GroundNormal, Map.Current.Get(1, 1).m_type);
		Vector3 player = LairManagementHack.Active.player.transform.position;
		Assert.Equal(TileType.GroundNormal, Map.Current.Get(Hero.AIMap.Coordinate(player).x, Hero.AIMap.Coordinate(player).y).m_type);
		Assert.Equal(1f, player.y, 1);
		Assert.Equal("00:00", Play.Find<TextMesh>("time").text);
		Assert.Equal("$0", Play.Find<TextMesh>("money").text);
		Assert.StartsWith("STARVATION IN\n33", Play.Find<TextMesh>("StarvationCounter").text);
	}
}
