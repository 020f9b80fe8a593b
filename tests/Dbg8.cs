using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class Dbg8 : PlayerTest
{
	[Fact]
	public void Go()
	{
		var w = new StringWriter();
		Room();
		var m = Only<DogMovement>(); var input = Only<InputSystem>(); var game = Only<GameSystem>();
		Run("drag Window -1.6 2.3 2.45 1", "wait 1");
		Run("tap ShelfToggle", "wait 2.5");
		var ball = Only<ShelfSystem>().shelfItemList[4].GetComponent<ItemBouncingBall>();
		var p = Player.ToScreen(ball.GetComponent<Collider>().bounds.center);
		Run("touch " + p.x + " " + p.y);
		for (int i = 0; i < 10; i++) { Run("move -1.6 0.45 0 0.05"); w.WriteLine("ball " + ball.transform.position + " grab " + input.grabbedRigidbody); }
		Run("wait 1.5");
		for (int i = 0; i < 3; i++) { Run("move -1.6 1.5 2.2 0.02"); w.WriteLine("ball " + ball.transform.position + " grab " + input.grabbedRigidbody+ " v " + ball.GetComponent<Rigidbody>().velocity); }
		Run("release");
		for (int i = 0; i < 20; i++) { Run("wait 0.05"); w.WriteLine("ball " + (ball == null ? "gone" : ball.transform.position + " v " + ball.GetComponent<Rigidbody>().velocity) + " jump " + m.isJumpingOutWindow + " fol " + m.isFollowing + " act " + game.currentActivity); }
		File.WriteAllText("/tmp/dbg8.txt", w.ToString());
	}
}
